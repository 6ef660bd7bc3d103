using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.Tools;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// The overview of unsent submissions (SeznamFrm hosting CtnSeznam with its filter and summary). The list comes from
    /// the protocol book behind the licence check: the overview is opened as the host opens it (and stays closed), its
    /// screen is made from behind the check, and the filter and summary are fed with what the company server gives.
    /// </summary>
    [Collection("module")]
    public class OverviewTests
    {
        static JObject Call(string service, JObject data)
        {
            using (var client = new WsConnectFaktory())
                return client.CallWebServiceValvivexServer(service, data, 20000, false);
        }

        [Fact]
        public void OverviewStaysBehindTheLicenceCheck()
        {
            var starter = Module.Sender().VALVIVEX;
            // the company server's version is only asked for when the licence check passes
            int version = ComStarter.Core.CurrentWarVersion;
            ComStarter.Core.CurrentWarVersion = 0;
            try
            {
                var seen = Screens.Dismissing(() => starter.ZobrazNeodeslaneStr("<filtr><stav>S</stav></filtr>", Module.User()));

                Assert.Equal("Upozornění: Na VALVIVEX Serveru není instalovaný modul eNeschopenka\nPřehled nelze zobrazit.", seen.Single().Split(new[] { " | " }, StringSplitOptions.None)[0]);
            }
            finally
            {
                ComStarter.AutoShowExceptions = false;
                ComStarter.Core.CurrentWarVersion = version;
            }
        }

        [Fact]
        public void OverviewShowsTheAuthoritysStateAndTheOfflineButtonsForBis()
        {
            Module.Sender();
            using (var frm = new SeznamFrm(Module.User()))
            {
                var ctn = Screens.Field<CtnSeznam>(frm, "ctnSeznam");
                Screens.Field<Timer>(ctn, "timeGetStatusCssz").Stop();

                // the authority's test service answered through the company server's relay
                Assert.Equal("Systém ČSSZ je dostupný.", Screens.Field<Label>(ctn, "lblCsszInfo").Text);
                Assert.Equal(0, Screens.Field<TableLayoutPanel>(ctn, "layoutFilter").RowStyles[6].Height);
            }
            try
            {
                using (var frm = new SeznamFrm(Module.User(-2)))
                {
                    var ctn = Screens.Field<CtnSeznam>(frm, "ctnSeznam");
                    Screens.Field<Timer>(ctn, "timeGetStatusCssz").Stop();
                    Assert.Equal(32, Screens.Field<TableLayoutPanel>(ctn, "layoutFilter").RowStyles[6].Height);
                }
            }
            finally
            {
                // the authority's state asked with server id -2 put the module into the offline (BIS) mode
                ComStarter.Core.BIS = false;
            }
        }

        [Fact]
        public void FilterTakesTheHostsFiltr()
        {
            Module.Sender();
            var filtr = new CtnSeznamFiltr();
            filtr.NastavFiltr(Module.Xml("<filtr><rc>750505 / 1111</rc><icpe>12345678</icpe><stav>N</stav><typpodani>RDPN1</typpodani>" +
                "<datumod>2026-12-01</datumod><datumdo>2026-12-18</datumdo></filtr>"));

            Assert.Equal("7505051111", Screens.Field<TextBox>(filtr, "teRC").Text);
            Assert.Equal("12345678", filtr.teICPE.Text);
            // "N" (neodeslaná) is no state of the server: it is not sent, the overview keeps S, F and X itself
            Assert.Equal("N", filtr.StavPodani);
            Assert.Equal("", (string)typeof(CtnSeznamFiltr).GetProperty("stavPodani", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(filtr));
            Assert.Equal("RDPN1", (string)typeof(CtnSeznamFiltr).GetProperty("typPodani", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(filtr));

            // an unknown state leaves the state out of the filter
            var jiny = new CtnSeznamFiltr();
            jiny.NastavFiltr(Module.Xml("<filtr><stav>Q</stav></filtr>"));
            Assert.Equal("", jiny.StavPodani);
        }

        [Fact]
        public void FilterSendsOnlyWhatIsSet()
        {
            Module.Sender();
            // as CtnSeznamFiltr.NactiData fills it: a start date without an end date sends no dates at all
            var filter = new WsFilter { Rc = "7707073333", Stav = "S", Datumod = DateTime.Today, Datumdo = DateTime.Parse("1.1.1900") };
            var json = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(filter));
            Assert.Equal(new[] { "rc", "stav" }, json.Properties().Select(p => p.Name).OrderBy(n => n));

            int id = (int)Call("ZalozProtokol", new JObject(new JProperty("typpodani", "RDPN1"), new JProperty("icpe", "12345678"),
                new JProperty("rc", "7707073333"), new JProperty("xmlais", Base64.Encode("<PodaniRdpn1/>"))))["idprotokol"];
            var seznam = new SeznamProtokolu();
            Assert.True(seznam.ReadFromJson(Call("DejSeznam", json)));
            Assert.Equal(id, seznam.Protokoly.Protokoly.Single().IdProtokol);

            filter.Datumdo = DateTime.Today;
            json = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(filter));
            Assert.NotNull(json["datumod"]);
            Assert.NotNull(json["datumdo"]);
        }

        [Fact]
        public void SummaryReadsTheProtocolsDetail()
        {
            Module.Sender();
            int id = (int)Call("ZalozProtokol", new JObject(new JProperty("typpodani", "RDPN1"), new JProperty("icpe", "12345678"),
                new JProperty("rc", "8008084444"), new JProperty("prijmeni", "Nováková"), new JProperty("jmeno", "Eva"),
                new JProperty("xmlais", Base64.Encode("<PodaniRdpn1/>"))))["idprotokol"];
            Call("OdpovedOK", new JObject(new JProperty("idprotokol", id), new JProperty("status", "O"), new JProperty("csszevidcislo", "jec-8008"),
                new JProperty("csszpozadavekid", "POZ-1"), new JProperty("csszodpovedid", "ODP-1")));
            var seznam = new SeznamProtokolu();
            seznam.ReadFromJson(Call("DejSeznam", new JObject(new JProperty("rc", "8008084444"))));
            // the row as the overview makes it from the list, with the detail it fetches when the row is entered
            var row = (SeznamGridRecord)typeof(SeznamGridRecord).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single()
                .Invoke(new object[] { seznam.Protokoly.Protokoly.Single() });
            row.DetailJson = Call("DejPodani", new JObject(new JProperty("idprotokol", id), new JProperty("isviewonly", "true")));

            var summary = new CtnSeznamSummary();
            summary.ReadFromJson(row);

            Assert.Contains($"Protokol {id}: RDPN1, stav OK", summary.SummaryText);
            Assert.Contains("Pacient: Nováková Eva  RČ: 800808/4444  IČPE: 12345678", summary.SummaryText);
            Assert.Contains("Evidenční číslo ČSSZ: jec-8008", summary.SummaryText);
            Assert.Contains("Požadavek ČSSZ: POZ-1", summary.SummaryText);
            Assert.Contains("Odpověď ČSSZ: ODP-1", summary.SummaryText);
            Assert.Equal("JEC-8008", row.CsszEvidCislo);
        }
    }
}
