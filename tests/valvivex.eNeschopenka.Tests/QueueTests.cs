using System;
using System.Reflection;
using System.Xml;
using Newtonsoft.Json.Linq;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.Tools;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// The background resend queue. StartQueue builds it only once the licence check has passed, and only for the
    /// server ids 1/-1 (the authority's fixed address); the initialize XML does not pass the check. The loop is run as
    /// the queue's timer runs it, from behind the check (with the answer the module keeps once it has passed) and with
    /// the user XML's server id -3: the stand-ins of the authority and of the company server.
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
        public void QueueLoopEndsTheOfflineModeAndResendsTheUnsentProtocols()
        {
            var sender = Module.Sender();
            BehindTheLicenceCheck(() =>
            {
                int id = Unsent(sender, "7203037777");
                int accepted = Module.Cssz.AcceptedCount;
                var userXml = new UserXml(Module.User());
                ComStarter.Core.CsszOffline = true;
                try
                {
                    using (var fronta = new Fronta(userXml, new User(userXml, ConsumerManager.AllocationSoap(CsszFunctionID.IkreDpnTestService), ComStarter.Core.InitializeXml), false))
                        fronta.Loop(null);

                    // the test call through the authority's service ended the offline mode; the company server answered
                    Assert.False(ComStarter.Core.CsszOffline);
                    Assert.False(ComStarter.Core.ValvivexOffline);
                    // the unsent protocol (its signed envelope) was sent, accepted and its answer written into the protocol book
                    var podani = new Protokol();
                    podani.AddXml(Call("DejPodani", new JObject(new JProperty("idprotokol", id))));
                    Assert.Equal("O", podani.Stav);
                    Assert.Equal(accepted + 1, Module.Cssz.AcceptedCount);
                }
                finally
                {
                    ComStarter.Core.CsszOffline = false;
                    ComStarter.Core.ValvivexOffline = false;
                }
            });
        }

        [Fact]
        public void QueueLoopPassesOverAProtocolWithoutItsDocument()
        {
            var sender = Module.Sender();
            BehindTheLicenceCheck(() =>
            {
                // an unsent protocol whose original document is empty, then a sound one
                JsonTool.SelectValue(Call("ZalozProtokol", new JObject(new JProperty("typpodani", "RDPN1"), new JProperty("cislodpn", "E1"),
                    new JProperty("icpe", "12345678"), new JProperty("frontovat", "N"), new JProperty("xmlais", ""))), "idprotokol", out int broken);
                int id = Unsent(sender, "7304048888");
                var userXml = new UserXml(Module.User());
                using (var fronta = new Fronta(userXml, new User(userXml, ConsumerManager.AllocationSoap(CsszFunctionID.IkreDpnTestService), ComStarter.Core.InitializeXml), false))
                    fronta.Loop(null);

                var podani = new Protokol();
                podani.AddXml(Call("DejPodani", new JObject(new JProperty("idprotokol", id))));
                Assert.Equal("O", podani.Stav);
                Call("ZablokujPodani", new JObject(new JProperty("idprotokol", broken)));
            });
        }

        /// <summary>Runs the action with the licence check's kept answer set as once it has passed, then puts it back.</summary>
        static void BehindTheLicenceCheck(Action action)
        {
            var kept = typeof(InitializeDocW).GetField("tryGetEneschopenkaEnable", BindingFlags.Instance | BindingFlags.NonPublic);
            var before = kept.GetValue(ComStarter.Core.InitializeXml);
            kept.SetValue(ComStarter.Core.InitializeXml, (bool?)true);
            try
            {
                action();
            }
            finally
            {
                kept.SetValue(ComStarter.Core.InitializeXml, before);
            }
        }

        static JObject Call(string service, JObject data)
        {
            using (var client = new WsConnectFaktory())
                return client.CallWebServiceValvivexServer(service, data, 20000, false);
        }

        /// <summary>
        /// An unsent protocol as the module writes it when it sends a submission to the authority directly (server ids 1/-1):
        /// WsServices.ZalozProtokol with the signed envelope, not queued on the company server. The envelope is the one the
        /// module built and signed for the submission (its answer carries it under Input/CsszMessageFactory).
        /// </summary>
        static int Unsent(eNeschopenkaSender sender, string rc)
        {
            // the protocol book wants the submission's number (cislodpn, from CisloRozhodnuti)
            Assert.Equal(0, sender.PripravPodaniRdpn1Str(SubmissionTests.Podani("PodaniRdpn1", rc, "<CisloRozhodnuti>E72030377</CisloRozhodnuti>"), Module.User(), out string answer));
            var envelope = new XmlDocument { PreserveWhitespace = true };
            envelope.LoadXml(Module.Xml(answer).SelectSingleNode("Result/Input/CsszMessageFactory/*").OuterXml);
            using (var consumer = ConsumerManager.AllocationSoap(CsszFunctionID.IkreDpnPripravPodaniRdpn1, true))
            using (var ws = new WsServices())
                return ws.ZalozProtokol(CsszFunctionID.IkreDpnPripravPodaniRdpn1, consumer, envelope, false, true);
        }
    }
}
