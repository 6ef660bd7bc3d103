using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using valvivex.eNeschopenka.UI.Forms;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// The overview's grid, loaded from the protocol book as the user sees it. The protocol book is reached only once
    /// the licence check has passed, and the initialize XML does not pass it: the test begins behind the check, with
    /// the answer the module keeps once it has passed, and puts the kept answer back afterwards.
    /// </summary>
    [Collection("module")]
    public class OverviewGridTests
    {
        internal static void BehindTheLicenceCheck(Action action)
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

        [Fact]
        public void OverviewLoadsTheUnsentProtocolsOfTheFilterIntoTheGrid()
        {
            var sender = Module.Sender();
            const string rc = "8505055555";
            BehindTheLicenceCheck(() =>
            {
                // submissions made in the offline mode are kept on the company server to be sent later
                ComStarter.Core.CsszOffline = true;
                try
                {
                    sender.PripravPodaniRdpn1Str(SubmissionTests.Podani("PodaniRdpn1", rc, "<CisloRozhodnuti>E5050501</CisloRozhodnuti>"), Module.User(), out _);
                    sender.PripravPodaniHolStr(SubmissionTests.Podani("PodaniHol", rc, "<CisloRozhodnuti>E5050502</CisloRozhodnuti>"), Module.User(), out _);
                }
                finally
                {
                    ComStarter.Core.CsszOffline = false;
                }
                SeznamProtokolu seznam;
                using (var ws = new WsServices())
                    seznam = ws.DejSeznamAsObject(new WsFilter { UriValvivexServer = ComStarter.Core.GetUrl(), Rc = rc });
                Assert.Equal(2, seznam.Count());
                sender.VALVIVEX.ZablokujPodani(seznam.Protokoly.Protokoly.Single(p => p.TypPodani == "HOL").IdProtokol);

                using (var frm = new SeznamFrm(Module.User()))
                {
                    frm.Uri = ComStarter.Core.GetUrl();
                    frm.UserId = 0;
                    frm.Filtr(Module.Xml("<filtr><rc>" + rc + "</rc><stav>N</stav></filtr>"));
                    var ctn = Screens.Field<CtnSeznam>(frm, "ctnSeznam");
                    Screens.Field<Timer>(ctn, "timeGetStatusCssz").Stop();
                    frm.Show();
                    // what the form's Activated event does (Mono raises it only under a window manager); a message the
                    // load shows is closed and kept
                    var seen = Screens.Run(f => { if (f == frm) return false; f.BeginInvoke((Action)f.Close); return true; }, () =>
                    {
                        var e = EventArgs.Empty;
                        ctn.Activated(frm, ref e);
                    });

                    Assert.Empty(seen);
                    var rows = Screens.Field<DataGridView>(ctn, "gridFronta").Rows.Cast<DataGridViewRow>().Select(r => (SeznamGridRecord)r.DataBoundItem).ToList();
                    // "N - Neodeslané": the submission waiting to be sent, not the blocked one
                    var row = Assert.Single(rows);
                    Assert.Equal("S", row.StavID);
                    Assert.Equal("E5050501", row.CisloDPN);
                    Assert.NotNull(row.DatumPodani);
                    Assert.Contains("RDPN1", Screens.Field<CtnSeznamSummary>(ctn, "ctnFrontaSummary").SummaryText);
                    frm.Close();
                }
            });
        }
    }
}
