using System;
using System.Diagnostics;
using System.IO;
using DORRILIN;
using Xunit;

namespace msqlcnet.Tests
{
    // DORRILIN.SqlClientSharp as 016 creates it: msqlclio loaded by name, the file engine behind it.
    public class FacadeTests
    {
        [Fact]
        public void FacadeForwardsAndTraces()
        {
            string folder = Path.Combine(Path.GetTempPath(), "msqlcnet-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                using (ISqlClient sql = new SqlClientSharp())
                {
                    string url = "file://" + folder + "/";
                    sql.CreateDatabase("advert.db3", url, "");
                    sql.Attach("advert.db3", url);
                    sql.CreateTable("advert.db3", "files", "fileKey TEXT PRIMARY KEY, data BLOB");
                    sql.Set("advert.db3", "files", new[] { "fileKey", "data" }, new object[] { "acme_a.xml", new byte[] { 1 } });
                    object[] values = { "acme_a.xml", null };
                    Assert.True(sql.Get("advert.db3", "files", new[] { "fileKey", "data" }, ref values));
                    Assert.Equal(new byte[] { 1 }, values[1]);
                }
                Trace.Flush();
                string text = trace.ToString();
                Assert.Contains("[sqlclientsharp]|", text);
                Assert.Contains("|+Attach|advert.db3|file://" + folder + "/", text);
                Assert.Contains("|+Set|advert.db3|files|fileKey^data|acme_a.xml^System.Byte[]", text);
                Assert.Contains("|-Get|acme_a.xml^System.Byte[]|True", text);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ClientDatabaseKeepsItsMoniker()
        {
            string folder = Path.Combine(Path.GetTempPath(), "msqlcnet-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string url = "file://" + folder + "/";
                var sql = new SqlClientSharp();
                sql.CreateDatabase("c.db3", url, "user_version=2");
                using (ISqlClientDb db = new ClientDatabase("c.db3", url, sql))
                {
                    Assert.Equal(2L, db.GetUserVersion());
                    db.CreateTable("t", "k TEXT PRIMARY KEY, v TEXT");
                    db.Set("t", new[] { "k", "v" }, new object[] { "a", "1" });
                    Assert.Equal(new object[,] { { "a", "1" } }, db.Query("ignored", "SELECT k, v FROM t WHERE k = @k", new[] { "k" }, new object[] { "a" }));
                }
                // Disposing the handle detached the database.
                Assert.Throws<InvalidOperationException>(() => sql.GetUserVersion("c.db3"));
                sql.Dispose();
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
