/*
 * Static data-access methods for the admin table, all working on a SqlConnection passed in by the
 * caller: add, update and delete run through SqlCommand, and reads go through SqlDataAdapter into
 * a DataTable or back into an admin model. add, update and delete call ExecuteNonQuery, so the
 * connection must already be open. The adapter's Fill opens a closed connection for the call and
 * closes it again. No method here closes or disposes the connection.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using BrataVex.Model;

namespace BrataVex.Bll
{
    public class adminbll
    {
        /** 管理员部分 **/
        public static int add(SqlConnection conn,admin model)
        {
            SqlCommand cmd = new SqlCommand("insert into admin(username,password,usertype)values(@username,@password,@usertype)", conn);
            cmd.Parameters.AddWithValue("@username", model.username ?? "");
            cmd.Parameters.AddWithValue("@password", model.password ?? "");
            cmd.Parameters.AddWithValue("@usertype", model.usertype ?? "");
            Object obj = cmd.ExecuteNonQuery();
            if (obj == null) { return 1; }
            else { return Convert.ToInt32(obj); }
        }
        /// <summary>
        /// Overwrites all three text columns of the row matching model.userid. Returns the number
        /// of rows affected, so 0 means there is no such userid.
        /// </summary>
        public static int update(SqlConnection conn,admin model)
        {
            SqlCommand cmd = new SqlCommand("update admin set username =@username,password=@password,usertype=@usertype where userid=@userid",conn);
            cmd.Parameters.AddWithValue("@username", model.username ?? "");
            cmd.Parameters.AddWithValue("@password", model.password ?? "");
            cmd.Parameters.AddWithValue("@usertype", model.usertype ?? "");
            cmd.Parameters.AddWithValue("@userid", model.userid);
            return cmd.ExecuteNonQuery();
        }
        public static int delete(SqlConnection conn,string userid)
        {
            SqlCommand cmd = new SqlCommand("delete admin where userid=@userid", conn);
            cmd.Parameters.AddWithValue("@userid", userid ?? "");
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Fills the passed-in model in place from the first matching row and returns that same
        /// object. A NULL or empty column reads as "" through ToString and leaves the model's field
        /// unchanged. If no row matches, the model comes back unchanged, so the return value alone
        /// does not tell a hit from a miss.
        /// </summary>
        public static admin getadmindetail(SqlConnection conn,admin model)
        {
            SqlDataAdapter a = new SqlDataAdapter("select [userid],[username],[password],[usertype] from admin where userid=@userid", conn);
            a.SelectCommand.Parameters.AddWithValue("@userid", model.userid);
            DataTable tmp = new DataTable();
            a.Fill(tmp);
            if (tmp.Rows.Count > 0)
            {
                if (tmp.Rows[0]["userid"].ToString() != "")
                {
                    model.userid = Convert.ToInt32(tmp.Rows[0]["userid"].ToString());
                }
                if (tmp.Rows[0]["username"].ToString() != "")
                {
                    model.username = tmp.Rows[0]["username"].ToString();
                }
                if (tmp.Rows[0]["password"].ToString() != "")
                {
                    model.password = tmp.Rows[0]["password"].ToString();
                }
                if (tmp.Rows[0]["usertype"].ToString() != "")
                {
                    model.usertype = tmp.Rows[0]["usertype"].ToString();
                }

            }
            return model;
        }
        /// <summary>
        /// Returns every admin row, password column included, in no set order.
        /// </summary>
        public static DataTable getadmintable(SqlConnection conn)
        {
            SqlDataAdapter a = new SqlDataAdapter("select [userid],[username],[password],[usertype] from admin", conn);
            DataTable tmp = new DataTable();
            a.Fill(tmp);
            return tmp;
        }
        /// <summary>
        /// Returns the password column of each row whose username matches. The table is empty for
        /// an unknown name and has more than one row if names repeat. Comparing the value is left
        /// to the caller.
        /// </summary>
        public static DataTable checkadminpassword(SqlConnection conn, string username)
        {
            SqlDataAdapter a = new SqlDataAdapter("select password from admin where username=@username", conn);
            a.SelectCommand.Parameters.AddWithValue("@username", username ?? "");
            DataTable tmp = new DataTable();
            a.Fill(tmp);
            return tmp;
        }
    }
}
