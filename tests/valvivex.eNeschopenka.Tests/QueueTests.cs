using Newtonsoft.Json.Linq;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.Tools;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// The background resend queue. StartQueue builds it only once the licence check has passed (and for the server ids
    /// 1/-1); the tests run its loop from behind the check, with the user XML's server id -3 (the stand-ins). Each call of
    /// the loop to the company server checks the licence again, so what runs there is the offline-mode recovery through
    /// the authority's service; the protocols wait.
    /// </summary>
    [Collection("module")]
    public class QueueTests
    {
        [Fact]
        public void QueueStartsOnlyBehindTheLicenceCheck()
        {
            var sender = Module.Sender();
            sender.VALVIVEX.StartQueueStr(5, Module.User(1));
            sender.VALVIVEX.StartQueueStr(5, Module.User(-3));

            Assert.Null(sender.VALVIVEX.QueueTimer);
        }

        [Fact]
        public void QueueLoopEndsTheOfflineModeThroughTheServiceAndLeavesTheProtocolsUnsent()
        {
            Module.Sender();
            int id = Zaloz("7203037777");
            var userXml = new UserXml(Module.User());
            ComStarter.Core.CsszOffline = true;
            try
            {
                using (var fronta = new Fronta(userXml, new User(userXml, ConsumerManager.AllocationSoap(CsszFunctionID.IkreDpnTestService), ComStarter.Core.InitializeXml), false))
                {
                    fronta.Loop(null);

                    // the test call went through the authority's stand-in: the offline mode is off
                    Assert.False(ComStarter.Core.CsszOffline);
                    Assert.True(ComStarter.Core.QueueRunning);
                    // the company server is reached only once the licence check passes: it counts as offline, and the
                    // unsent protocol is not resent
                    Assert.True(ComStarter.Core.ValvivexOffline);
                }
                var podani = new Protokol();
                podani.AddXml(Call("DejPodani", new JObject(new JProperty("idprotokol", id))));
                Assert.Equal("S", podani.Stav);
                Assert.True(string.IsNullOrEmpty(podani.CsszEvidCislo));
            }
            finally
            {
                ComStarter.Core.CsszOffline = false;
                ComStarter.Core.ValvivexOffline = false;
            }
        }

        static JObject Call(string service, JObject data)
        {
            using (var client = new WsConnectFaktory())
                return client.CallWebServiceValvivexServer(service, data, 20000, false);
        }

        /// <summary>An unsent protocol, as WsServices.ZalozProtokol writes it for a queued submission.</summary>
        static int Zaloz(string rc)
        {
            var json = new JObject(new JProperty("typpodani", "RDPN1"), new JProperty("cislodpn", "E12345678"), new JProperty("icpe", "12345678"),
                new JProperty("rc", rc), new JProperty("frontovat", "A"),
                new JProperty("xmlais", Base64.Encode(SubmissionTests.Podani("PodaniRdpn1", rc))));
            Assert.True(JsonTool.SelectValue(Call("ZalozProtokol", json), "idprotokol", out int id));
            return id;
        }
    }
}
