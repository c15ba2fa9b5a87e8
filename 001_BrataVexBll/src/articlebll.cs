/*
 * CRUD access to the article table over a caller-owned SqlConnection. add and update bind every
 * editable column, delete removes a row by id, getarticledetail maps one row into a new article
 * model, and getarticletable lists articles with the latest addtime first. add, update and delete
 * run ExecuteNonQuery and so need an open connection. The read methods use SqlDataAdapter.Fill,
 * which opens a closed connection for the call. hits is read back by these methods but never
 * written.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using BrataVex.Model;

namespace BrataVex.Bll
{
    /** 文章部分 **/
    public class articlebll
    {
        /// <summary>
        /// Null text fields become empty strings, and addtime is bound as a string. The two class
        /// ids go in as given. Neither id nor hits is part of the insert. Returns the affected-row
        /// count.
        /// </summary>
        public static int add(SqlConnection conn, article model)
        {
            SqlCommand cmd = new SqlCommand("insert into article(title,keyword,content,bigclassid,smallclassid,origin,author,addtime)values(@title,@keyword,@content,@bigclassid,@smallclassid,@origin,@author,@addtime)", conn);
            cmd.Parameters.AddWithValue("@title", model.title ?? "");
            cmd.Parameters.AddWithValue("@keyword", model.keyword ?? "");
            cmd.Parameters.AddWithValue("@content", model.content ?? "");
            cmd.Parameters.AddWithValue("@bigclassid", model.bigclassid);
            cmd.Parameters.AddWithValue("@smallclassid", model.smallclassid);
            cmd.Parameters.AddWithValue("@origin", model.origin ?? "");
            cmd.Parameters.AddWithValue("@author", model.author ?? "");
            cmd.Parameters.AddWithValue("@addtime", model.addtime ?? "");
            Object obj = cmd.ExecuteNonQuery();
            if (obj == null) { return 1; }
            else { return Convert.ToInt32(obj); }
        }
        /// <summary>
        /// Rewrites every editable column of the row with model.id, so any field the caller left
        /// null is blanked to an empty string rather than kept. Returns the number of rows
        /// affected, 0 when the id is not found.
        /// </summary>
        public static int update(SqlConnection conn, article model)
        {
            SqlCommand cmd = new SqlCommand("update article set title=@title,keyword =@keyword,content=@content,bigclassid=@bigclassid,smallclassid=@smallclassid,origin=@origin,author=@author,addtime=@addtime where id=@id",conn);
            cmd.Parameters.AddWithValue("@title", model.title ?? "");
            cmd.Parameters.AddWithValue("@keyword", model.keyword ?? "");
            cmd.Parameters.AddWithValue("@content", model.content ?? "");
            cmd.Parameters.AddWithValue("@bigclassid", model.bigclassid);
            cmd.Parameters.AddWithValue("@smallclassid", model.smallclassid);
            cmd.Parameters.AddWithValue("@origin", model.origin ?? "");
            cmd.Parameters.AddWithValue("@author", model.author ?? "");
            cmd.Parameters.AddWithValue("@addtime", model.addtime ?? "");
            cmd.Parameters.AddWithValue("@id", model.id);
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns the number of rows deleted, 0 for an unknown id.
        /// </summary>
        public static int delete(SqlConnection conn, string id)
        {
            SqlCommand cmd = new SqlCommand("delete article where id=@id", conn);
            cmd.Parameters.AddWithValue("@id", id ?? "");
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns null when no row has this id; otherwise returns a new article filled column by
        /// column.
        /// </summary>
        public static article getarticledetail(SqlConnection conn, string id)
        {
            SqlDataAdapter a = new SqlDataAdapter("select [title],[keyword],[content],[bigclassid],[smallclassid],[origin],[author],[addtime],[hits]  from article where id=@id", conn);
            a.SelectCommand.Parameters.AddWithValue("@id", id ?? "");
            DataTable tmp = new DataTable();
            article model = new BrataVex.Model.article();
            // Convert.ToInt32 runs before the query. A null id gives 0, while a non-numeric id
            // such as "abc" throws FormatException and the query never runs.
            model.id = Convert.ToInt32(id);
            a.Fill(tmp);
            if(tmp != null && tmp.Rows.Count > 0)
            {
                // A NULL column reads as "" through ToString, so each check leaves the field at
                // its default for both NULL and empty values. Numeric columns are then parsed with
                // Convert.ToInt32.
                if(tmp.Rows[0]["title"].ToString() != "")
                {
                    model.title = tmp.Rows[0]["title"].ToString();
                }
                if (tmp.Rows[0]["keyword"].ToString() != "")
                {
                    model.keyword = tmp.Rows[0]["keyword"].ToString();
                }
                if (tmp.Rows[0]["content"].ToString() != "")
                {
                    model.content = tmp.Rows[0]["content"].ToString();
                }
                if (tmp.Rows[0]["bigclassid"].ToString() != "")
                {
                    model.bigclassid = Convert.ToInt32(tmp.Rows[0]["bigclassid"].ToString());
                }
                if (tmp.Rows[0]["smallclassid"].ToString() != "")
                {
                    model.smallclassid = Convert.ToInt32(tmp.Rows[0]["smallclassid"].ToString());
                }
                if (tmp.Rows[0]["origin"].ToString() != "")
                {
                    model.origin = tmp.Rows[0]["origin"].ToString();
                }
                if (tmp.Rows[0]["author"].ToString() != "")
                {
                    model.author = tmp.Rows[0]["author"].ToString();
                }
                if (tmp.Rows[0]["addtime"].ToString() != "")
                {
                    model.addtime = tmp.Rows[0]["addtime"].ToString();
                }
                if (tmp.Rows[0]["hits"].ToString() != "")
                {
                    model.hits = Convert.ToInt32(tmp.Rows[0]["hits"].ToString());
                }
                return model;
            }
            return null;
        }
        public static DataTable getarticletable(SqlConnection conn)
        {
            // keyword is not in this column list, so the full record has to be loaded through
            // getarticledetail to get it.
            SqlDataAdapter a = new SqlDataAdapter("select [id],[title],[content],[bigclassid],[smallclassid],[origin],[author],[addtime],[hits] from article order by addtime DESC", conn);
            DataTable tmp = new DataTable();
            a.Fill(tmp);
            return tmp;
        }
    }
}
