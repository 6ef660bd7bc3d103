using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Xml;
using Xunit;

namespace raldezo.Tests
{
    /// <summary> Session initialisation: the background pipeline and the AIS and server information it leaves. </summary>
    public class SessionTests
    {
        [Fact]
        public void Init2XmlRunsThePipelineToItsEnd()
        {
            var seen = new List<string>();
            using (var client = Server.Session(Server.InitXml("cache://session/A", "interaction", "etrzby")))
            {
                client.ProgressObserver.Subscribe(p => seen.Add(p.Key.Key + "=" + p.State));
                Assert.True(client.BackgroutInitComplete);
                Assert.NotEqual("", client.AisDbId);
                Assert.Contains("AisSubscribe=Finished", seen);
                Assert.Contains("AisInitModule|interaction|1=Finished", seen);
                Assert.Contains("PingWarmup=Finished", seen);
                Assert.Equal(client.AisDbId, client.Manifest.SelectSingleNode("dbid").InnerText);
                // the server initialised the modules for this database
                var database = client.GetAisList().ListDatabases.Single(a => a.DbId == client.AisDbId);
                var manifest = new XmlDocument();
                manifest.LoadXml(database.Manifest);
                Assert.NotNull(manifest.SelectSingleNode("aisDb/installedModules/module[@name='etrzby']"));
            }
        }

        [Fact]
        public void Init2XmlEndsTheObservableItGives()
        {
            Server.Start();
            using (var client = new Client(new valvivex.lib.ValvivexContainer()))
                Assert.True(client.Init2Xml(Server.InitXml("cache://session/F")).ToTask().Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void AisInformationComesFromTheServer()
        {
            using (var client = Server.Session(Server.InitXml("cache://session/B")))
            {
                Assert.True(client.AisGetInfoByUrl(out XmlElement manifest, out string serverName, out string serverPort, out Guid dbId));
                Assert.Equal("127.0.0.1", serverName);
                Assert.Equal(Server.Port.ToString(), serverPort);
                Assert.Equal(client.AisDbId, dbId.ToString("N"));
                Assert.Equal($"https://127.0.0.1:{Server.Port}/|{client.AisDbId}", client.GetCgmserverUrl(null, null));
                // a server module newer than the version asked for gives the URL, an older one none
                Assert.NotEqual("", client.GetCgmserverUrl("{3850A53F-8A0E-45E1-9F11-D801237D3694}", "2.0"));
                Assert.Equal("", client.GetCgmserverUrl("{3850A53F-8A0E-45E1-9F11-D801237D3694}", "3.0"));
                Assert.Equal("/srv/appserver/transfer/servercore", client.GetCgmserverDir());
                Assert.Contains(client.GetAisList().ListDatabases, a => a.DbId == client.AisDbId && a.AisUrl == "cache://session/B");
            }
        }

        [Fact]
        public void InitAisMovesTheSessionToTheOtherDatabase()
        {
            // the host changes the AIS while the pipeline runs: the session ends on the other database
            using (var client = Server.Session(Server.InitXml("cache://session/C"), c => c.InitAis("PCDOKTOR", "cache://session/D")))
            {
                Assert.Equal("cache://session/D", client.AisUrl);
                Assert.Equal("cache://session/D", client.Manifest.SelectSingleNode("aisUrl").InnerText);
                Assert.Contains(client.GetAisList().ListDatabases, a => a.DbId == client.AisDbId && a.AisUrl == "cache://session/D");
            }
        }

        [Fact]
        public void RestartedServicesAreWaitedFor()
        {
            using (var client = Server.Session(Server.InitXml("cache://session/E")))
            {
                Assert.True(client.RestartServices(0));
                // the server starts its services one by one: the wait ends when it reports none unstarted (no form)
                Assert.Equal("", client.CgmserverServices.WaitServicesStatus(0, 20000));
                var status = new Warmup2.ServicesStartupInfoCgmserverRetriever(new Core(client), 0).RetrieveMessage();
                Assert.Equal(0, status.UnstartedServiceCount);
                Assert.All(status.ServiceStatuses, s => Assert.Equal("Running", s.Status));
            }
        }
    }
}
