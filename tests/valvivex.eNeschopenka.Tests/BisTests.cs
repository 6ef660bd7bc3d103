using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using valvivex.Tools;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// Offline (BIS) mode: the export of unsent submissions to epnCssz_{date}_{icpe}.json and the import of the
    /// authority's results (resultCssz_{date}.json), each through its file dialog. The protocol book they read and write
    /// sits behind the licence check: the export is run to that point, and its file format is built from behind it.
    /// </summary>
    [Collection("module")]
    public class BisTests : IDisposable
    {
        public void Dispose() => ComStarter.Core.BIS = false;

        static JObject Call(string service, JObject data)
        {
            using (var client = new WsConnectFaktory())
                return client.CallWebServiceValvivexServer(service, data, 20000, false);
        }

        static bool IsFileDialog(Form form) => form.Text.StartsWith("Výběr");

        static int Zaloz(string typ, string icpe, string rc)
        {
            var json = new JObject(new JProperty("typpodani", typ), new JProperty("icpe", icpe), new JProperty("rc", rc),
                new JProperty("frontovat", "A"), new JProperty("xmlais", Base64.Encode("<PodaniRdpn1><RodneCislo>" + rc + "</RodneCislo></PodaniRdpn1>")));
            Assert.True(JsonTool.SelectValue(Call("ZalozProtokol", json), "idprotokol", out int id));
            return id;
        }

        [Fact]
        public void ImportRefusesAFileThatIsNotAnExportResult()
        {
            Module.Sender();
            string file = Path.Combine(Path.GetTempPath(), "resultCssz_" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, "Toto není výsledek exportu.");
            int rc = 0;
            try
            {
                var seen = Screens.Run(f => { if (!IsFileDialog(f)) return false; Screens.ChooseFile(f, file); return true; },
                    () => rc = Module.Sender().BIS.BisImportStr(Module.User(-2)));

                Assert.Equal(10017, rc);   // CsszErrors.AppErrorReadJson
                Assert.Single(seen);
                Assert.True(ComStarter.Core.BIS);
                // the chosen file is read from the copy the code makes in the temp folder
                Assert.Equal("Toto není výsledek exportu.", File.ReadAllText(Path.Combine(Path.GetTempPath(), "valvivex.epnResult.json")));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ImportReadsTheAuthoritysResults()
        {
            string file = Path.Combine(Path.GetTempPath(), "resultCssz_" + Guid.NewGuid().ToString("N") + ".json");
            var result = new JObject(new JProperty("NoveNotifikace", new JArray()), new JProperty("NoveNotifikaceNp", new JArray()),
                new JProperty("ZpracovanePodani", new JArray(new JObject(new JProperty("protokol", "1"), new JProperty("stav", "O"),
                    new JProperty("cssz", Base64.Encode("<Odpoved><JednotneEvidencniCislo>JEC-1</JednotneEvidencniCislo></Odpoved>"))))));
            File.WriteAllText(file, result.ToString());
            int rc = -1;
            try
            {
                Screens.Run(f => { if (!IsFileDialog(f)) return false; Screens.ChooseFile(f, file); return true; },
                    () => rc = Module.Sender().BIS.BisImportStr(Module.User(-2)));
                Assert.Equal(0, rc);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ExportStopsAtTheLicenceCheck()
        {
            Module.Sender();
            string file = Path.Combine(Path.GetTempPath(), "epnCssz_" + Guid.NewGuid().ToString("N") + ".json");
            int rc = 0;
            var seen = Screens.Run(f => { if (!IsFileDialog(f)) return false; Screens.ChooseFile(f, file); return true; },
                () => rc = Module.Sender().BIS.BisExportStr(Module.User(-2)));

            // the save dialog came, but the protocol list behind the licence check is empty: CsszErrors.AppErrorBisExport, no file
            Assert.Single(seen);
            Assert.Equal(10016, rc);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void ExportFileHoldsTheUnsentSubmissions()
        {
            Module.Sender();
            string icpe = "8" + DateTime.Now.Ticks % 10000000;
            int sent = Zaloz("RDPN1", icpe, "7505051111");
            int answered = Zaloz("PTDPN", icpe, "7505051111");
            Call("OdpovedOK", new JObject(new JProperty("idprotokol", answered), new JProperty("status", "P")));
            int failed = Zaloz("HOL", icpe, "7606062222");
            Call("OdpovedFAIL", new JObject(new JProperty("idprotokol", failed), new JProperty("status", "F")));

            var seznam = new SeznamProtokolu();
            Assert.True(seznam.ReadFromJson(Call("DejSeznam", new JObject(new JProperty("icpe", icpe)))));
            Assert.Equal(3, seznam.Count());
            ComStarter.Core.BIS = true;
            var export = seznam.ExportFromBIS();

            // NovePodani/Podani: the empty head, then the submissions in the states S, E and F, each with its id, type,
            // state and health-care provider (the data comes from DejPodani, behind the licence check)
            var podani = (JArray)export.SelectToken("NovePodani.Podani");
            Assert.Equal("0", (string)podani[0]["idPodani"]);
            var ids = podani.Skip(1).Select(p => (string)p["idPodani"]).ToList();
            Assert.Equal(new[] { sent.ToString(), failed.ToString() }.OrderBy(x => x), ids.OrderBy(x => x));
            var first = podani.Skip(1).First(p => (string)p["idPodani"] == sent.ToString());
            Assert.Equal("RDPN1", (string)first["typPodani"]);
            Assert.Equal("S", (string)first["stavPodani"]);
            Assert.Equal(icpe, (string)first["icpe"]);
            Assert.NotNull(first["data"]);
            Assert.Null(export["?xml"]);
        }
    }
}
