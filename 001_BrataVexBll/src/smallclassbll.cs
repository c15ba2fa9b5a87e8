/*
 * Handles the smallclass table, where each row ties a name to a parent bigclassid, through static
 * methods on a SqlConnection passed in by the caller. add, update and delete execute a SqlCommand
 * and need an open connection. The three read methods fill DataTables through SqlDataAdapter.
 * getsmallbybig narrows the list to one parent class and returns only the id and name columns.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using BrataVex.Model;

namespace BrataVex.Bll
{
    public class smallclassbll
    {
        /**  小类部分 **/
        public static int add(SqlConnection conn, smallclass model)
        {
            SqlCommand cmd = new SqlCommand("insert into smallclass(bigclassid,smallclassname)values(@bigclassid,@smallclassname)", conn);
            cmd.Parameters.AddWithValue("@bigclassid", model.bigclassid);
            cmd.Parameters.AddWithValue("@smallclassname", model.smallclassname ?? "");
            Object obj = cmd.ExecuteNonQuery();
            if (obj == null) { return 1; }
            else { return Convert.ToInt32(obj); }
        }
        /// <summary>
        /// Can move a small class to another parent as well as rename it. Returns the number of
        /// rows affected, 0 for an unknown smallclassid.
        /// </summary>
        public static int update(SqlConnection conn, smallclass model)
        {
            SqlCommand cmd = new SqlCommand("update smallclass set bigclassid=@bigclassid,smallclassname =@smallclassname where smallclassid=@smallclassid",conn);
            cmd.Parameters.AddWithValue("@bigclassid", model.bigclassid);
            cmd.Parameters.AddWithValue("@smallclassname", model.smallclassname ?? "");
            cmd.Parameters.AddWithValue("@smallclassid", model.smallclassid);
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns the number of rows deleted. Article rows that use this smallclassid are left as
        /// they are.
        /// </summary>
        public static int delete(SqlConnection conn, string smallclassid)
        {
            SqlCommand cmd = new SqlCommand("delete smallclass where smallclassid=@smallclassid", conn);
            cmd.Parameters.AddWithValue("@smallclassid", smallclassid ?? "");
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns null when no row matches. The result carries bigclassid and the name but not
        /// smallclassid, which is not copied from the argument.
        /// </summary>
        public static smallclass getsmallclassdetail(SqlConnection conn, string smallclassid)
        {
            SqlDataAdapter a = new SqlDataAdapter("select [bigclassid],[smallclassname] from smallclass where smallclassid=@smallclassid", conn);
            a.SelectCommand.Parameters.AddWithValue("@smallclassid", smallclassid ?? "");
            DataTable tmp = new DataTable();
            smallclass model = new BrataVex.Model.smallclass();
            a.Fill(tmp);
            if (tmp != null && tmp.Rows.Count > 0)
            {
                // NULL columns read as "" and are skipped; a non-empty bigclassid is parsed to an
                // int.
                if (tmp.Rows[0]["bigclassid"].ToString() != "")
                {
                    model.bigclassid = Convert.ToInt32(tmp.Rows[0]["bigclassid"].ToString());
                }
                if (tmp.Rows[0]["smallclassname"].ToString() != "")
                {
                    model.smallclassname = tmp.Rows[0]["smallclassname"].ToString();
                }
                return model;
            }
            return null;
        }
        public static DataTable getsmallclasstable(SqlConnection conn)
        {
            SqlDataAdapter a = new SqlDataAdapter("select [smallclassid],[bigclassid],[smallclassname] from smallclass", conn);
            DataTable tmp = new DataTable();
            a.Fill(tmp);
            return tmp;
        }
        /// <summary>
        /// The int is written into the SQL text inside quotes, so bigclassid 3 gives where
        /// bigclassid='3'. If nothing matches, the result is an empty table, not null.
        /// </summary>
        public static DataTable getsmallbybig(SqlConnection conn, int bigclassid)
        {
            SqlDataAdapter a = new SqlDataAdapter("select [smallclassid],[smallclassname] from smallclass where bigclassid='" + bigclassid+"'", conn);
            DataTable tmp = new DataTable();
            a.Fill(tmp);
            return tmp;
        }

    }
}
