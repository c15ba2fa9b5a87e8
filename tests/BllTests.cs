/*
 * Runs each of the four BLL classes against the SQL Server stub through System.Data.SqlClient,
 * checking the counts that add, update and delete return and reading back what was stored. xUnit
 * builds the Database fixture once for the class, so all tests share one database file and
 * listener, but it builds a new BllTests per test, whose constructor opens a connection and whose
 * Dispose closes it. Rows from other tests stay in the shared tables, so each test marks its rows
 * with a new Guid or ids no other test uses and finds them by that value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using BrataVex.Bll;
using BrataVex.Model;
using SqlServerStub;
using Xunit;

namespace BrataVex.Tests
{
    // Starts the SQL Server stand-in in this process on a free loopback port, with a new database file.
    public class Database
    {
        public readonly string ConnectionString;

        public Database()
        {
            // A new file name means the file is missing, so Start creates it from schema.sql in
            // the test output directory.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            var listener = TdsServer.Start(0, file, Path.Combine(AppContext.BaseDirectory, "schema.sql"));
            // Port 0 lets the system pick a free port, and the real one is read back from
            // LocalEndpoint. The stub accepts any login, so this user and password are never
            // checked.
            ConnectionString = $"Server=127.0.0.1,{((IPEndPoint)listener.LocalEndpoint).Port};User Id=sa;Password=any";
        }
    }

    public class BllTests : IClassFixture<Database>, IDisposable
    {
        readonly SqlConnection conn;

        public BllTests(Database database)
        {
            conn = new SqlConnection(database.ConnectionString);
            conn.Open();
        }

        public void Dispose() => conn.Dispose();

        /// <summary>
        /// Single throws unless exactly one row matches, so callers must filter on a value unique
        /// across the shared tables, such as a Guid name or a fresh key.
        /// </summary>
        static DataRow Row(DataTable table, string column, object value) => table.Select($"{column} = '{value}'").Single();

        [Fact]
        public void AdminAccounts()
        {
            string name = Guid.NewGuid().ToString();
            // With this extra account present, Row has to pick the new account out of several rows
            // by its name.
            adminbll.add(conn, new admin { username = "other", password = "p0", usertype = "editor" });
            // add returns the rows-affected count, which the stub reports only for an insert,
            // update or delete that returns no result set.
            Assert.Equal(1, adminbll.add(conn, new admin { username = name, password = "p1", usertype = "editor" }));
            int userid = (int)Row(adminbll.getadmintable(conn), "username", name)["userid"];
            Assert.Equal(1, adminbll.update(conn, new admin { userid = userid, username = name, password = "p2", usertype = "chief" }));
            DataRow row = Row(adminbll.getadmintable(conn), "userid", userid);
            Assert.Equal(("p2", "chief"), ((string)row["password"], (string)row["usertype"]));
            // getadmindetail takes a model with only userid set, unlike the other detail methods,
            // which take the key as a string.
            admin detail = adminbll.getadmindetail(conn, new admin { userid = userid });
            Assert.Equal((userid, name, "p2", "chief"), (detail.userid, detail.username, detail.password, detail.usertype));
            Assert.Equal(1, adminbll.delete(conn, userid.ToString()));
            Assert.Empty(adminbll.getadmintable(conn).Select($"userid = {userid}"));
        }

        [Fact]
        public void SignInCheckGivesStoredPassword()
        {
            string name = Guid.NewGuid().ToString();
            adminbll.add(conn, new admin { username = name, password = "密码", usertype = "editor" });
            Assert.Equal("密码", Assert.Single(adminbll.checkadminpassword(conn, name).Rows.Cast<DataRow>())["password"]);
        }

        [Fact]
        public void Articles()
        {
            // 5000 characters of 文 are 10000 bytes in UTF-16, more than the 7992 data bytes of one
            // reply packet, so reading the detail back also covers a row split across packets.
            var model = new article
            {
                title = "标题 " + Guid.NewGuid(), keyword = "k", content = new string('文', 5000), bigclassid = 3,
                smallclassid = 4, origin = "o", author = "作者", addtime = "2026-01-01 08:00:00"
            };
            Assert.Equal(1, articlebll.add(conn, model));
            model.id = (int)Row(articlebll.getarticletable(conn), "title", model.title)["id"];
            article detail = articlebll.getarticledetail(conn, model.id.ToString());
            Assert.Equal((model.title, model.content, model.author, model.addtime, 3, 4, 0),
                (detail.title, detail.content, detail.author, detail.addtime, detail.bigclassid, detail.smallclassid, detail.hits));
            model.keyword = "新";
            Assert.Equal(1, articlebll.update(conn, model));
            Assert.Equal("新", articlebll.getarticledetail(conn, model.id.ToString()).keyword);
            Assert.Equal(1, articlebll.delete(conn, model.id.ToString()));
            Assert.Empty(articlebll.getarticletable(conn).Select($"id = {model.id}"));
        }

        [Fact]
        public void MainCategories()
        {
            string name = Guid.NewGuid().ToString();
            Assert.Equal(1, bigclassbll.add(conn, new bigclass { bigclassname = name }));
            int id = (int)Row(bigclassbll.getbigclasstable(conn), "bigclassname", name)["bigclassid"];
            Assert.Equal(1, bigclassbll.update(conn, new bigclass { bigclassid = id, bigclassname = "新闻" }));
            Assert.Equal("新闻", bigclassbll.getbigclassdetail(conn, id.ToString()).bigclassname);
            Assert.Equal(1, bigclassbll.delete(conn, id.ToString()));
            Assert.Empty(bigclassbll.getbigclasstable(conn).Select($"bigclassid = {id}"));
        }

        [Fact]
        public void SubCategories()
        {
            string name = Guid.NewGuid().ToString();
            Assert.Equal(1, smallclassbll.add(conn, new smallclass { bigclassid = 5, smallclassname = name }));
            int id = (int)Row(smallclassbll.getsmallclasstable(conn), "smallclassname", name)["smallclassid"];
            Assert.Equal(1, smallclassbll.update(conn, new smallclass { smallclassid = id, bigclassid = 6, smallclassname = "国内" }));
            smallclass detail = smallclassbll.getsmallclassdetail(conn, id.ToString());
            Assert.Equal((6, "国内"), (detail.bigclassid, detail.smallclassname));
            Assert.Equal(1, smallclassbll.delete(conn, id.ToString()));
            Assert.Empty(smallclassbll.getsmallclasstable(conn).Select($"smallclassid = {id}"));
        }

        [Fact]
        public void UnknownKeysFindNothing()
        {
            // A key that matches nothing must give null from the detail methods and an empty
            // table, not an exception, from checkadminpassword.
            Assert.Null(articlebll.getarticledetail(conn, "-1"));
            Assert.Null(bigclassbll.getbigclassdetail(conn, "-1"));
            Assert.Null(smallclassbll.getsmallclassdetail(conn, "-1"));
            Assert.Empty(adminbll.checkadminpassword(conn, Guid.NewGuid().ToString()).Rows);
        }

        [Fact]
        public void NullTextIsStoredAsEmptyText()
        {
            string title = Guid.NewGuid().ToString();
            // Only the title is set and content is left null; it must read back as an empty string
            // rather than DBNull.
            articlebll.add(conn, new article { title = title });
            Assert.Equal("", Row(articlebll.getarticletable(conn), "title", title)["content"]);
        }

        [Fact]
        public void SubCategoriesOfOneMainCategoryOnly()
        {
            // Only this test uses these two main category ids, so in the shared database exactly
            // one sub category belongs to the first.
            smallclassbll.add(conn, new smallclass { bigclassid = 901, smallclassname = "in" });
            smallclassbll.add(conn, new smallclass { bigclassid = 902, smallclassname = "out" });
            Assert.Equal("in", Assert.Single(smallclassbll.getsmallbybig(conn, 901).Rows.Cast<DataRow>())["smallclassname"]);
        }

        [Fact]
        public void ArticleListIsNewestFirst()
        {
            string marker = Guid.NewGuid().ToString();
            // The three rows go in neither ascending nor descending; the list must come back by
            // addtime, latest first, and the marker title leaves out other tests' articles.
            foreach (string addtime in new[] { "2026-02-01", "2026-03-01", "2026-01-01" })
                articlebll.add(conn, new article { title = marker, addtime = addtime });
            var order = articlebll.getarticletable(conn).Rows.Cast<DataRow>().Where(r => (string)r["title"] == marker).Select(r => (string)r["addtime"]);
            Assert.Equal(new[] { "2026-03-01", "2026-02-01", "2026-01-01" }, order);
        }
    }
}
