/*
 * Maintains the bigclass table, where each row is just an id and a name, through static methods
 * that take an existing SqlConnection. Writes go through SqlCommand and need the connection open.
 * Reads fill a DataTable through SqlDataAdapter, which opens and closes a closed connection
 * itself.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using BrataVex.Model;

namespace BrataVex.Bll
{
    public class bigclassbll
    {
        /** 大类部分 **/
        public static int add(SqlConnection conn, bigclass model)
        {
            SqlCommand cmd = new SqlCommand("insert into bigclass(bigclassname)values(@bigclassname)", conn);
            cmd.Parameters.AddWithValue("@bigclassname", model.bigclassname ?? "");
            Object obj = cmd.ExecuteNonQuery();
            if (obj == null) { return 1; }
            else { return Convert.ToInt32(obj); }
        }
        /// <summary>
        /// Renames the row with model.bigclassid. Returns 0 if no row matched.
        /// </summary>
        public static int update(SqlConnection conn, bigclass model)
        {
            SqlCommand cmd = new SqlCommand("update bigclass set bigclassname =@bigclassname where bigclassid=@bigclassid",conn);
            cmd.Parameters.AddWithValue("@bigclassname", model.bigclassname ?? "");
            cmd.Parameters.AddWithValue("@bigclassid", model.bigclassid);
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Removes only the bigclass row; nothing here touches smallclass or article rows that
        /// carry this bigclassid.
        /// </summary>
        public static int delete(SqlConnection conn, string bigclassid)
        {
            SqlCommand cmd = new SqlCommand("delete bigclass where bigclassid=@bigclassid", conn);
            cmd.Parameters.AddWithValue("@bigclassid", bigclassid ?? "");
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns null for an unknown id. Otherwise returns a new model holding only the name,
        /// because bigclassid is neither selected nor copied from the argument.
        /// </summary>
        public static bigclass getbigclassdetail(SqlConnection conn, string bigclassid)
        {
            SqlDataAdapter a = new SqlDataAdapter("select [bigclassname] from bigclass where bigclassid=@bigclassid", conn);
            a.SelectCommand.Parameters.AddWithValue("@bigclassid", bigclassid ?? "");
            DataTable tmp = new DataTable();
            bigclass model = new BrataVex.Model.bigclass();
            a.Fill(tmp);
            if (tmp != null && tmp.Rows.Count > 0)
            {
                // NULL and empty names both read as "" and leave bigclassname at its default.
                if (tmp.Rows[0]["bigclassname"].ToString() != "")
                {
                    model.bigclassname = tmp.Rows[0]["bigclassname"].ToString();
                }
                return model;
            }
            return null;
        }
        public static DataTable getbigclasstable(SqlConnection conn)
        {
            SqlDataAdapter a = new SqlDataAdapter("select [bigclassid],[bigclassname] from bigclass", conn);
            DataTable tmp = new DataTable();
            a.Fill(tmp);
            return tmp;
        }
    }
}
