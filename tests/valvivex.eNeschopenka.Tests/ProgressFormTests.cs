using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>Composing a case shows its progress form (WaitMultiForm) while the queries run, and closes it.</summary>
    [Collection("module")]
    public class ProgressFormTests
    {
        [Fact]
        public void ComposingACaseShowsItsProgress()
        {
            var dpn = Module.Sender().DPN;
            Assert.Equal(0, dpn.PripravPodaniRdpn1Str(SubmissionTests.Podani("PodaniRdpn1", "7112125555"), Module.User(), out _));
            Assert.Equal(0, dpn.PripravPodaniPtdpnStr(SubmissionTests.Podani("PodaniPtdpn", "7112125555"), Module.User(), out _));
            Assert.Equal(0, dpn.VratPodaniDleRcStr("<PozadavekData><RodneCislo>7112125555</RodneCislo></PozadavekData>", Module.User(), out string podani));
            string cislo = Module.Xml(podani).SelectSingleNode("//PodaniDpn/CisloRozhodnuti").InnerText;

            var seen = new List<string>();
            var maxima = new List<int>();
            int rc = -1;
            string xml = null;
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.OfType<WaitMultiForm>())
                    {
                        seen.Add(form.lbl_Prubeh.Text);
                        maxima.Add(form.pbPrubeh.Maximum);
                    }
                };
                timer.Start();
                rc = Module.Sender().VALVIVEX.SestavPripadStr(cislo, "12345678", Module.User(), out xml, false);
            }

            Assert.True(rc == 0, xml);
            // the form followed the calls: one step per submission of the case
            Assert.True(seen.Distinct().Count() > 2 && seen.Any(t => t.StartsWith("Zpracovávám 1 z ")), string.Join(",", seen.Distinct()));
            Assert.True(maxima.Max() >= 1);
            Assert.Empty(Application.OpenForms.OfType<WaitMultiForm>());
            Assert.Contains(cislo, xml);
        }
    }
}
