using System;
using System.IO;
using DORRILIN;
using Xunit;

namespace msqlclio.Tests
{
    // Jobs of DORRILIN.SqlClient on a file:// server (the msqlsrvo engine loaded by name).
    public class FileEngineTests
    {
        static readonly string[] Files = { "fileKey", "data", "note" };

        [Fact]
        public void RecordOperations()
        {
            using (var dbs = new Databases())
            using (var client = dbs.Create("advert.db3"))
            {
                client.CreateTable("advert.db3", "files", "fileKey TEXT PRIMARY KEY, data BLOB, note TEXT");
                client.Insert("advert.db3", "files", Files, new object[] { "a.xml", new byte[] { 1, 2 }, "one" });
                client.Set("advert.db3", "files", new[] { "fileKey", "note" }, new object[] { "a.xml", "uno" });
                client.Set("advert.db3", "files", Files, new object[] { "b.xml", null, "two" });
                client.Update("advert.db3", "files", new[] { "fileKey", "note" }, new object[] { "b.xml", "dos" });

                object[] values = { "a.xml", null, null };
                Assert.True(client.Get("advert.db3", "files", Files, ref values));
                Assert.Equal(new object[] { "a.xml", new byte[] { 1, 2 }, "uno" }, values);
                values = new object[] { "b.xml", null, null };
                Assert.True(client.Get("advert.db3", "files", Files, ref values));
                Assert.Equal("dos", values[2]);
                values = new object[] { "c.xml", null, null };
                Assert.False(client.Get("advert.db3", "files", Files, ref values));

                Assert.True(client.Exist("advert.db3", "files", new[] { "fileKey" }, new object[] { "a.xml" }));
                Assert.True(client.ExistAny("advert.db3", "files", new[] { "fileKey", "note" }, new object[] { null, "dos" }));
                Assert.False(client.ExistAny("advert.db3", "files", new[] { "fileKey", "note" }, new object[] { null, "tres" }));
                Assert.ThrowsAny<Exception>(() => client.Insert("advert.db3", "files", Files, new object[] { "a.xml", null, "dup" }));

                client.Delete("advert.db3", "files", new[] { "fileKey" }, new object[] { "a.xml" });
                Assert.False(client.Exist("advert.db3", "files", new[] { "fileKey" }, new object[] { "a.xml" }));
                client.DeleteAll("advert.db3", "files", new[] { "note" }, new object[] { "dos" });
                Assert.False(client.ExistAny("advert.db3", "files", new[] { "fileKey" }, new object[] { null }));

                client.Detach("advert.db3");
                Assert.Throws<InvalidOperationException>(() => client.Exist("advert.db3", "files", new[] { "fileKey" }, new object[] { "a.xml" }));
            }
        }

        static SqlClient Numbers(Databases dbs)
        {
            var client = dbs.Create("n.db3");
            client.CreateTable("n.db3", "t", "a INTEGER, b TEXT, v TEXT, PRIMARY KEY (a, b)");
            foreach (var row in new[] { new object[] { 2L, "x", "p" }, new object[] { 1L, "y", "q" }, new object[] { 3L, "a", "m" }, new object[] { 1L, "x", "z" } })
                client.Insert("n.db3", "t", new[] { "a", "b", "v" }, row);
            return client;
        }

        [Fact]
        public void KeyNavigationOrder()
        {
            var cols = new[] { "a", "b" };
            using (var dbs = new Databases())
            using (var client = Numbers(dbs))
            {
                object[] values = { null, null };
                Assert.True(client.NextFirst("n.db3", "t", cols, ref values));
                Assert.Equal(new object[] { 1L, "x" }, values);
                var order = "";
                do order += values[0] + (string)values[1] + " ";
                while (client.Next("n.db3", "t", cols, ref values));
                Assert.Equal("1x 1y 2x 3a ", order);
                Assert.Equal(new object[] { 3L, "a" }, values); // unchanged when nothing follows

                Assert.True(client.PrevFirst("n.db3", "t", cols, ref values));
                Assert.Equal(new object[] { 3L, "a" }, values);
                Assert.True(client.Prev("n.db3", "t", cols, ref values));
                Assert.Equal(new object[] { 2L, "x" }, values);

                // A partial key: First includes the group, the plain step goes past it.
                values = new object[] { 1L, null };
                Assert.True(client.NextFirst("n.db3", "t", cols, ref values));
                Assert.Equal(new object[] { 1L, "x" }, values);
                values = new object[] { 1L, null };
                Assert.True(client.Next("n.db3", "t", cols, ref values));
                Assert.Equal(new object[] { 2L, "x" }, values);
                values = new object[] { 1L, null };
                Assert.True(client.PrevFirst("n.db3", "t", cols, ref values));
                Assert.Equal(new object[] { 1L, "y" }, values);
                values = new object[] { 1L, null };
                Assert.False(client.Prev("n.db3", "t", cols, ref values));
            }
        }

        [Fact]
        public void BatchReads()
        {
            var cols = new[] { "a", "b", "v" };
            using (var dbs = new Databases())
            using (var client = Numbers(dbs))
            {
                object[,] rows = client.NextVFirst("n.db3", "t", cols, new object[] { 1L, "y", null }, 2);
                Assert.Equal(new object[,] { { 1L, "y", "q" }, { 2L, "x", "p" } }, rows);
                rows = client.NextV("n.db3", "t", cols, new object[] { 1L, "y", null }, 10);
                Assert.Equal(new object[,] { { 2L, "x", "p" }, { 3L, "a", "m" } }, rows);
                rows = client.PrevVFirst("n.db3", "t", cols, new object[] { 2L, "x", null }, 2);
                Assert.Equal(new object[,] { { 2L, "x", "p" }, { 1L, "y", "q" } }, rows);
                rows = client.PrevV("n.db3", "t", cols, new object[] { 2L, "x", null }, 10);
                Assert.Equal(new object[,] { { 1L, "y", "q" }, { 1L, "x", "z" } }, rows);

                // Along an index: the order of column v.
                var byV = new[] { "v" };
                rows = client.NextVFirst("n.db3", "t", cols, new object[] { null, null, "p" }, 10, byV);
                Assert.Equal(new object[,] { { 2L, "x", "p" }, { 1L, "y", "q" }, { 1L, "x", "z" } }, rows);
                rows = client.NextV("n.db3", "t", cols, new object[] { null, null, "p" }, 1, byV);
                Assert.Equal(new object[,] { { 1L, "y", "q" } }, rows);
                rows = client.PrevVFirst("n.db3", "t", cols, new object[] { null, null, "p" }, 10, byV);
                Assert.Equal(new object[,] { { 2L, "x", "p" }, { 3L, "a", "m" } }, rows);
                rows = client.PrevV("n.db3", "t", cols, new object[] { null, null, "m" }, 10, byV);
                Assert.Equal(0, rows.GetLength(0));
            }
        }

        [Fact]
        public void SchemaOperations()
        {
            using (var dbs = new Databases())
            using (var client = dbs.Create("s.db3", "user_version=7"))
            {
                Assert.Equal(7L, client.GetUserVersion("s.db3"));
                Assert.ThrowsAny<Exception>(() => client.CreateDatabase("s.db3", dbs.Url, ""));

                client.CreateTable("s.db3", "parent", "id INTEGER PRIMARY KEY");
                client.CreateTable("s.db3", "child", "id INTEGER PRIMARY KEY, parent INTEGER REFERENCES parent(id)");
                client.AlterTable("s.db3", "child", "ADD COLUMN name TEXT");
                client.Set("s.db3", "parent", new[] { "id" }, new object[] { 1L });
                client.Set("s.db3", "child", new[] { "id", "parent", "name" }, new object[] { 1L, 1L, "kid" });

                // Raw data may break a reference until the constraints are enforced.
                Assert.ThrowsAny<Exception>(() => client.Insert("s.db3", "child", new[] { "id", "parent" }, new object[] { 2L, 9L }));
                client.InsertRaw("s.db3", "child", new[] { "id", "parent" }, new object[] { 2L, 9L });
                Assert.Throws<InvalidOperationException>(() => client.EnforceConstraints("s.db3", "child"));
                client.Delete("s.db3", "child", new[] { "id" }, new object[] { 2L });
                client.EnforceConstraints("s.db3", "child");

                client.DropTable("s.db3", "child");
                Assert.ThrowsAny<Exception>(() => client.Exist("s.db3", "child", new[] { "id" }, new object[] { 1L }));

                client.Detach("s.db3");
                client.DropDatabase("s.db3", dbs.Url);
                Assert.False(File.Exists(Path.Combine(dbs.Folder, "s.db3")));
            }
        }

        [Fact]
        public void QueryWithParameters()
        {
            using (var dbs = new Databases())
            using (var client = Numbers(dbs))
            {
                object[,] rows = client.Query("n.db3", "SELECT b, v FROM t WHERE a = @a AND v <> :v ORDER BY b", new[] { "a", ":v" }, new object[] { 1L, "z" });
                Assert.Equal(new object[,] { { "y", "q" } }, rows);
                rows = client.Query("n.db3", "SELECT COUNT(*) FROM t", new string[0], new object[0]);
                Assert.Equal(4L, rows[0, 0]);
            }
        }

        [Fact]
        public void UnknownTransportIsRefused()
        {
            using (var client = new SqlClient())
                Assert.Throws<ArgumentException>(() => client.Attach("x.db3", "ftp://localhost/"));
        }
    }
}
