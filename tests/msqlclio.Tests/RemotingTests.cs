using System;
using System.IO;
using System.Reflection;
using DORRILIN;
using Xunit;

namespace msqlclio.Tests
{
    // The remote server stand-in, served once in this process on loopback: a current server and an older one
    // (which knows ISqlServer.Touch instead of ISqlServer.Mount) over the same folder.
    public sealed class RemoteServers : IDisposable
    {
        public const int TcpPort = 18413, HttpPort = 18414, OlderTcpPort = 18415;
        public readonly Databases Databases = new Databases();
        public string Tcp { get { return "tcp://127.0.0.1:" + TcpPort + "/dorrilin.rem"; } }
        public string Http { get { return "http://127.0.0.1:" + HttpPort + "/dialogup/dorrilin.rem"; } }
        public string OlderTcp { get { return "tcp://127.0.0.1:" + OlderTcpPort + "/older/dorrilin.rem"; } }

        public RemoteServers()
        {
            DorrilinRemoting.Program.Start(Databases.Folder, TcpPort, HttpPort, false);
            var older = new DorrilinRemoting.DorrilinServer(Databases.Folder, true);
            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(new System.Runtime.Remoting.Channels.Tcp.TcpChannel(OlderTcpPort), false);
            System.Runtime.Remoting.RemotingServices.Marshal(older, "older/dorrilin.rem");
        }

        public void Dispose() { Databases.Dispose(); }
    }

    public class RemotingTests : IClassFixture<RemoteServers>
    {
        readonly RemoteServers servers;
        public RemotingTests(RemoteServers servers) { this.servers = servers; }

        [Fact]
        public void AttachToRemoteServer()
        {
            using (var client = new SqlClient())
            {
                client.CreateDatabase("r.db3", servers.Tcp, "user_version=3");
                client.Attach("r.db3", servers.Tcp); // the server opens the database itself
                client.CreateTable("r.db3", "files", "fileKey TEXT PRIMARY KEY, data BLOB");
                client.Set("r.db3", "files", new[] { "fileKey", "data" }, new object[] { "b.xml", new byte[] { 7 } });
                client.Set("r.db3", "files", new[] { "fileKey", "data" }, new object[] { "a.xml", null });
                Assert.Equal(3L, client.GetUserVersion("r.db3"));

                // The same database through the http transport, as 018 addresses a central server.
                using (var web = new SqlClient())
                {
                    web.Attach("r.db3", servers.Http);
                    object[] found = { "a.xml", null };
                    Assert.True(web.Exist("r.db3", "files", new[] { "fileKey" }, found));
                    Assert.Equal(new object[,] { { "b.xml" } }, web.PrevVFirst("r.db3", "files", new[] { "fileKey" }, new object[0], 1));
                }
                object[] values = { "", null };
                Assert.True(client.Next("r.db3", "files", new[] { "fileKey", "data" }, ref values));
                Assert.Equal("a.xml", values[0]);
                values = new object[] { "b.xml", null };
                Assert.True(client.Get("r.db3", "files", new[] { "fileKey", "data" }, ref values));
                Assert.Equal(new byte[] { 7 }, values[1]);
                object[,] rows = client.NextVFirst("r.db3", "files", new[] { "fileKey" }, new object[] { null }, 10);
                Assert.Equal(new object[,] { { "a.xml" }, { "b.xml" } }, rows);
                rows = client.Query("r.db3", "SELECT COUNT(*) FROM files WHERE fileKey > @k", new[] { "k" }, new object[] { "a" });
                Assert.Equal(2L, rows[0, 0]);
                client.DropTable("r.db3", "files");
                client.Detach("r.db3");
                client.DropDatabase("r.db3", servers.Tcp);
                Assert.False(File.Exists(Path.Combine(servers.Databases.Folder, "r.db3")));
            }
        }

        [Fact]
        public void MountFallsBackToTouchOnOlderServer()
        {
            using (var client = new SqlClient())
            {
                client.CreateDatabase("old.db3", servers.OlderTcp, "");
                client.Attach("old.db3", servers.OlderTcp);
                client.Mount("old.db3");
                client.CreateTable("old.db3", "t", "k TEXT PRIMARY KEY");
                Assert.False(client.Exist("old.db3", "t", new[] { "k" }, new object[] { "x" }));
                client.Detach("old.db3");

                // Other faults of Mount are not swallowed.
                client.Attach("missing.db3", servers.OlderTcp);
                var e = Assert.Throws<TargetInvocationException>(() => client.Mount("missing.db3"));
                Assert.IsType<FileNotFoundException>(e.InnerException);
            }
        }
    }
}
