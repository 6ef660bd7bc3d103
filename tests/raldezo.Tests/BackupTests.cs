using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Xunit;

namespace raldezo.Tests
{
    /// <summary> Backup and restore: the server job polled to its end, the archive downloaded, its manifest read, uploaded back. </summary>
    public class BackupTests
    {
        static List<string> Run(IObservable<IProgress> progress, out Exception error, Action<string> onEntry = null)
        {
            var log = new List<string>();
            Exception failed = null;
            try { progress.Do(p => { log.Add(p.Text); onEntry?.Invoke(p.Text); }).Timeout(TimeSpan.FromSeconds(60)).Wait(); }
            catch (Exception e) { failed = e; }
            error = failed;
            return log;
        }

        [Fact]
        public void BackupDownloadsTheArchiveAndRestoreUploadsIt()
        {
            string file = Path.Combine(Path.GetTempPath(), "raldezo-backup-" + Guid.NewGuid().ToString("N") + ".7z");
            try
            {
                using (var client = Server.Session(Server.InitXml("cache://backup/A")))
                {
                    var log = Run(client.Backup(file, "Database", null, out Guid backupId), out Exception error);
                    Assert.Null(error);
                    // the job log of the server comes line by line, each line once, and the polling ends with the job
                    Assert.Single(log, l => l.StartsWith("Úloha backup (Database) přijata."));
                    Assert.Single(log, l => l.StartsWith("Archiv backup/" + backupId.ToString("N") + ".7z vytvořen"));
                    Assert.Equal("*** completed ***", log.Last());

                    var manifest = client.LoadManifestFromArchive(file);
                    Assert.Equal("Database", manifest.DocumentElement.GetAttribute("backupType"));
                    Assert.Equal(client.AisDbId, Guid.Parse(manifest.DocumentElement.GetAttribute("dbid")).ToString("N"));
                    Assert.Equal("cache://backup/A", manifest.SelectSingleNode("manifest/database/@aisUrl").Value);

                    // restore: type and database from the archive's manifest
                    log = Run(client.Restore(file, null, null, null, out Guid restoreId), out error);
                    Assert.Null(error);
                    Assert.Contains(log, l => l.StartsWith("Obnova db") && l.Contains("restore/" + restoreId.ToString("N") + ".7z"));
                }
                // an archive of another practice is refused before anything is sent
                using (var other = Server.Session(Server.InitXml("cache://backup/B")))
                {
                    var e = Assert.Throws<ArgumentException>(() => other.Restore(file, "Database", null, null, out Guid _));
                    Assert.Contains("cache://backup/A", e.Message);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary> The application server answering AisGetInfoByUrl slowly; it counts the calls in flight at once. </summary>
        class SlowInfoServer : LoopbackServers.ApplicationServerService
        {
            int inFlight;
            public int Calls, MostInFlight;

            protected override Response Handle(Request request)
            {
                if (!request.Body.Contains("AisGetInfoByUrl"))
                    return base.Handle(request);
                Interlocked.Increment(ref Calls);
                int now = Interlocked.Increment(ref inFlight);
                lock (this)
                    MostInFlight = Math.Max(MostInFlight, now);
                Thread.Sleep(300);
                Interlocked.Decrement(ref inFlight);
                return base.Handle(request);
            }
        }

        [Fact]
        public void BackupAndRestoreStraightAfterInit2Xml()
        {
            // the host starts the backup while the session pipeline still asks the server for the database (AisGetInfoByUrl):
            // under Mono two first calls on one client that overlap break each other, so the client sends them one by one
            Server.Start();
            var server = new SlowInfoServer();
            server.Start(Server.Port + 1);
            string file = Path.Combine(Path.GetTempPath(), "raldezo-early-" + Guid.NewGuid().ToString("N") + ".7z");
            try
            {
                var init = Server.InitXml("cache://backup/E");
                init["ServerPort"].InnerText = server.Port.ToString();
                // the server knows the database from an earlier session (of another process: not in this one's cache)
                init["ServerName"].InnerText = "localhost";
                Server.Session(init).Dispose();
                init["ServerName"].InnerText = "127.0.0.1";
                server.Calls = server.MostInFlight = 0;

                IObservable<IProgress> backup = null;
                using (var client = Server.Session(init, c => backup = c.Backup(file, "Database", null, out Guid _)))
                {
                    var log = Run(backup, out Exception error);
                    Assert.True(error == null, string.Join("\n", log));
                    Assert.Equal("cache://backup/E", client.LoadManifestFromArchive(file).SelectSingleNode("manifest/database/@aisUrl").Value);
                    log = Run(client.Restore(file, null, null, null, out Guid _), out error);
                    Assert.True(error == null, string.Join("\n", log));
                }
                Assert.True(server.Calls >= 2);
                Assert.Equal(1, server.MostInFlight);
            }
            finally
            {
                server.Stop();
                File.Delete(file);
            }
        }

        [Fact]
        public void ABackupTheServerFailsEndsInError()
        {
            using (var client = Server.Session(Server.InitXml("cache://backup/C")))
            {
                // a database the server does not hold: the job ends false, nothing is downloaded
                var log = Run(client.Backup(Path.Combine(Path.GetTempPath(), "raldezo-none.7z"), "Database", Guid.NewGuid(), out Guid _), out Exception error);
                Assert.IsType<InvalidOperationException>(error);
                Assert.Contains(log, l => l.EndsWith("neexistuje."));
                Assert.Contains("Zálohování ukončeno s výsledkem: False", log);
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "raldezo-none.7z")));

                // cancelled once the server has the job: the server ends it, the polling ends with it, nothing is downloaded
                string file = Path.Combine(Path.GetTempPath(), "raldezo-cancelled.7z");
                Guid jobId = Guid.Empty;
                log = Run(client.Backup(file, "Database", null, out jobId), out error, entry =>
                {
                    if (entry == "Backup zahájen")
                        client.Cancel(jobId.ToString("N"));
                });
                Assert.IsType<InvalidOperationException>(error);
                Assert.Contains("Úloha zrušena.", log);
                Assert.DoesNotContain(log, l => l.StartsWith("Archiv"));
                Assert.False(File.Exists(file));
            }
        }
    }
}
