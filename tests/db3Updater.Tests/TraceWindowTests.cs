using System.IO;
using Xunit;

namespace db3Updater.Tests
{
    /// <summary>The -g trace window (needs an X display: the tests run under xvfb-run).</summary>
    public class TraceWindowTests
    {
        [Fact]
        public void DashG_UpdatesTheDatabaseAndKeepsTheTraceWindowOpen()
        {
            var dir = Updater.NewFolder();
            try
            {
                var db = Path.Combine(dir, "emessage.db3");
                using (var p = Updater.Start("-g", "-b", db))
                {
                    try
                    {
                        var waited = 0;
                        while (!p.HasExited && waited < 60000 && !(File.Exists(db) && Updated(db)))
                        {
                            System.Threading.Thread.Sleep(200);
                            waited += 200;
                        }
                        System.Threading.Thread.Sleep(1000);

                        Assert.False(p.HasExited, "the window closed by itself: " + (p.HasExited ? p.StandardError.ReadToEnd() : ""));
                        Assert.Equal("10", Updater.SchemaVersion(db));
                    }
                    finally
                    {
                        if (!p.HasExited)
                        {
                            p.Kill();
                            p.WaitForExit();
                        }
                    }
                }
            }
            finally
            {
                Updater.DeleteFolder(dir);
            }
        }

        private static bool Updated(string db)
        {
            try
            {
                return Updater.SchemaVersion(db) == "10";
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
