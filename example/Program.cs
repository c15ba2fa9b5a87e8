// The library's example: dotnet run --project example -- "CONNECTION-STRING"
// Calls each part of the library once on sample data of its own and prints what comes back.
using System;
using System.Data;
using System.Data.SqlClient;
using BrataVex.Bll;
using BrataVex.Model;

// args[0] must hold a SQL Server connection string; without one, the index throws before anything
// runs.
using var conn = new SqlConnection(args[0]);
conn.Open();

bigclassbll.add(conn, new bigclass { bigclassname = "新闻" });
// Compute over the whole table gives the largest bigclassid, which is taken as the row just added;
// the cast to int holds while that column is an integer.
int bigclassid = (int)bigclassbll.getbigclasstable(conn).Compute("max(bigclassid)", "");
Console.WriteLine($"main category {bigclassid}: {bigclassbll.getbigclassdetail(conn, bigclassid.ToString()).bigclassname}");

smallclassbll.add(conn, new smallclass { bigclassid = bigclassid, smallclassname = "国内" });
int smallclassid = 0;
// After the loop, smallclassid holds the id of the last row listed, and the article below is filed
// under it.
foreach (DataRow row in smallclassbll.getsmallbybig(conn, bigclassid).Rows)
{
    smallclassid = (int)row["smallclassid"];
    Console.WriteLine($"  sub category {smallclassid}: {row["smallclassname"]}");
}

articlebll.add(conn, new article
{
    title = "Hello", keyword = "example", content = "The first article.", bigclassid = bigclassid,
    smallclassid = smallclassid, origin = "example", author = "admin", addtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
});
int id = 0;
// Keeps the highest id seen, so the detail call below reads the newest article rather than
// whichever row comes last.
foreach (DataRow row in articlebll.getarticletable(conn).Rows)
{
    id = Math.Max(id, (int)row["id"]);
    Console.WriteLine($"article {row["id"]}: {row["title"]} ({row["addtime"]})");
}
article detail = articlebll.getarticledetail(conn, id.ToString());
Console.WriteLine($"article {id} in detail: {detail.title}, \"{detail.content}\" by {detail.author}, {detail.hits} hits");

adminbll.add(conn, new admin { username = "editor", password = "secret", usertype = "editor" });
foreach (DataRow row in adminbll.checkadminpassword(conn, "editor").Rows)
    Console.WriteLine($"stored password for editor: {row["password"]}");
