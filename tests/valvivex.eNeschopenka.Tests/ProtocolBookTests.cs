using System.Text;
using Newtonsoft.Json.Linq;
using valvivex.Tools;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// The protocol book on the company server. Every WsServices call sits behind the licence check, which the
    /// initialize XML does not pass: the calls are made from behind it (WsConnectFaktory with the JSON the module
    /// sends), and the check itself is shown to hold.
    /// </summary>
    [Collection("module")]
    public class ProtocolBookTests
    {
        static JObject Call(string service, JObject data)
        {
            using (var client = new WsConnectFaktory())
                return client.CallWebServiceValvivexServer(service, data, 20000, false);
        }

        static int Zaloz(string rc)
        {
            // as WsServices.ZalozProtokol writes the protocol (ProtokolBook)
            var json = new JObject(new JProperty("typpodani", "RDPN1"), new JProperty("cislodpn", "E12345678"), new JProperty("icpe", "12345678"),
                new JProperty("rc", rc), new JProperty("frontovat", "A"),
                new JProperty("xmlais", Base64.Encode(SubmissionTests.Podani("PodaniRdpn1", rc))));
            Assert.True(JsonTool.SelectValue(Call("ZalozProtokol", json), "idprotokol", out int id));
            return id;
        }

        [Fact]
        public void ProtocolIsCreatedAnsweredAndListed()
        {
            Module.Sender();
            int id = Zaloz("7001019999");
            int unsent = int.Parse((string)Call("PocetNeodeslanych", new JObject())["pocetneodeslanych"]);
            Assert.True(unsent >= 1);

            // as WsServices.ZapisOdpoved writes the answer (ProtokolBookUpdate) after the authority accepted the submission
            Call("OdpovedOK", new JObject(new JProperty("idprotokol", id), new JProperty("csszevidcislo", "JEC1"), new JProperty("status", "P")));
            var podani = new Protokol();
            podani.AddXml(Call("DejPodani", new JObject(new JProperty("idprotokol", id), new JProperty("isviewonly", "true"))));
            Assert.Equal("P", podani.Stav);
            Assert.Contains("7001019999", podani.AisXml);

            var seznam = new SeznamProtokolu();
            Assert.True(seznam.ReadFromJson(Call("DejSeznam", new JObject(new JProperty("rc", "7001019999")))));
            Assert.Equal(1, seznam.Count());
            Assert.Equal(unsent - 1, int.Parse((string)Call("PocetNeodeslanych", new JObject())["pocetneodeslanych"]));
        }

        [Fact]
        public void ProtocolCallsStayBehindTheLicenceCheck()
        {
            var sender = Module.Sender();
            int id = Zaloz("7102028888");

            Assert.Equal(0, new WsServices().PocetNeodeslanych(ComStarter.Core.GetUrl()));
            sender.VALVIVEX.ZablokujPodani(id);
            var podani = new Protokol();
            podani.AddXml(Call("DejPodani", new JObject(new JProperty("idprotokol", id))));
            Assert.Equal("S", podani.Stav);
            // a submission sent directly opens no protocol either
            int before = int.Parse((string)Call("PocetNeodeslanych", new JObject())["pocetneodeslanych"]);
            Assert.Equal(0, sender.PripravPodaniPtdpnStr(SubmissionTests.Podani("PodaniPtdpn"), Module.User(), out _));
            Assert.Equal(before, int.Parse((string)Call("PocetNeodeslanych", new JObject())["pocetneodeslanych"]));
        }
    }
}
