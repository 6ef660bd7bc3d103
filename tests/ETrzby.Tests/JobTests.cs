// The module's jobs as the host runs them (Initialize and Login first, then the job) against the running server.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Host;
using Xunit;

namespace ETrzby.Tests
{
    [Collection("server")]
    public class JobTests
    {
        const string Eic = "CZ1212121218";
        static int nextDesk;
        static readonly Lazy<string> Rule = new Lazy<string>(() => ServerSetup.EnsureSigningRule(Eic, ServerFixture.ServicePort));

        public JobTests(ServerFixture server)
        {
            _ = Rule.Value;
        }

        static Trzba NewSale(Action<Trzba> change = null)
        {
            int desk = Interlocked.Increment(ref nextDesk);
            var trzba = new Trzba
            {
                GUID = Guid.NewGuid(),
                eic_popl = Eic,
                id_jednotky = 700 + desk,
                id_pokl = "T-" + desk,
                porad_cis = "P-" + desk,
                dat_trzby = DateTime.Now.AddMinutes(-desk),
                celk_trzba = 99.50m,
                UseTestPortal = true,
            };
            change?.Invoke(trzba);
            return trzba;
        }

        static Trzba Sent(ComStarter starter)
        {
            var trzba = NewSale();
            ISendResultLite result = null;
            var seen = Ui.Run(() => result = starter.SendTrzbaChecked(0, trzba));
            Assert.True(!string.IsNullOrEmpty(result.pok), string.Join(" | ", Ui.Texts));
            return trzba;
        }

        [Fact]
        public void Login_then_test_connection_and_contract_version()
        {
            var starter = ServerFixture.LoggedIn();
            string answer = starter.Test("ahoj");
            Assert.Contains("'ahoj'", answer);
            Assert.Contains("'7'", answer);
            Assert.Contains("SAMPLE", answer);
            Assert.Equal(5, starter.GetServerContractVersion());
        }

        [Fact]
        public void Send_sale_object_gives_pok()
        {
            Sent(ServerFixture.LoggedIn());
        }

        [Fact]
        public void Send_sale_with_portal_warning_shows_result_box_and_gives_pok()
        {
            var starter = ServerFixture.LoggedIn();
            // the EIC's certificate is made out to another EIC: the portal accepts the sale with a warning
            ServerSetup.EnsureSigningRule("CZ3434343434", ServerFixture.ServicePort, "CZ5656565656");
            var trzba = NewSale(t => t.eic_popl = "CZ3434343434");
            ISendResultLite result = null;
            var seen = Ui.Run(() => result = starter.SendTrzbaChecked(0, trzba));
            Assert.True(!string.IsNullOrEmpty(result.pok), string.Join(" | ", Ui.Texts));
            Assert.Contains("MessageBoxForm", seen);
        }

        [Fact]
        public void Send_sale_from_xml_writes_result_xml()
        {
            var starter = ServerFixture.LoggedIn();
            var output = new MemoryStream();
            Ui.Run(() => starter.SendTrzbaXmlChecked(0, Streams.Of(NewSale().ToXml()), new ManagedIStream(output)));
            var pok = XDocument.Parse(Streams.Text(output)).Root.Element("pok");
            Assert.False(string.IsNullOrEmpty(pok?.Value));
        }

        [Fact]
        public void Load_records_by_filter_guids_and_count()
        {
            var starter = ServerFixture.LoggedIn();
            var trzba = Sent(starter);
            var filter = new TrzbaFilter { eic_popl = Eic, id_jednotky = trzba.id_jednotky };

            var records = starter.LoadTrzbaRecords(filter);
            Assert.Equal(trzba.GUID.ToString("D").ToUpperInvariant(), Assert.Single(records).GUID);
            Assert.Equal(1, starter.LoadTrzbaRecordsCount(filter));
            Assert.Equal("1", starter.LoadTrzbaRecordsCountXml(Streams.Of(filter.ToXml())));
            Assert.Equal(trzba.id_pokl, ((TrzbaRecord)Assert.Single(starter.LoadTrzbaRecordsByGuids(new[] { trzba.GUID.ToString() }))).id_pokl);

            var byFilter = new MemoryStream();
            starter.LoadTrzbaRecordsXml(Streams.Of(filter.ToXml()), new ManagedIStream(byFilter));
            Assert.Single(XDocument.Parse(Streams.Text(byFilter)).Root.Elements("TrzbaRecord"));

            // the host's own spelling of the GUID comes back
            string hostGuid = trzba.GUID.ToString("B");
            var byGuids = new MemoryStream();
            starter.LoadTrzbaRecordsByGuidsXml(Streams.Of($"<Guids><GUID>{hostGuid}</GUID></Guids>"), new ManagedIStream(byGuids));
            Assert.Equal(hostGuid, XDocument.Parse(Streams.Text(byGuids)).Root.Element("TrzbaRecord").Element("GUID").Value);
        }

        [Fact]
        public void Server_configuration_rule_status_and_certificate_expiry()
        {
            var starter = ServerFixture.LoggedIn();
            var configuration = starter.GetServerConfiguration();
            Assert.Contains(Enumerable.Range(0, configuration.CertificateRules.Count), i => configuration.CertificateRules[i].eic_popl == Eic);
            Assert.Contains("<eic_popl>" + Eic + "</eic_popl>", starter.GetServerConfigurationAsXml());
            var stream = new MemoryStream();
            starter.GetServerConfigurationAsXmlToStream(new ManagedIStream(stream), 65001);
            Assert.Contains(Eic, Streams.Text(stream));

            var status = starter.GetCertificateRuleStatus(Eic, 1, "X");
            Assert.True(status.RuleExists);
            Assert.True(status.CertificateHasPrivateKey);
            Assert.False(starter.GetCertificateRuleStatus("CZ00000000", 1, "X").RuleExists);
            Assert.InRange(starter.GetEarliestCertificateExpirationTime(Eic, 1, "X"), DateTime.Now, DateTime.Now.AddDays(31));
        }

        [Fact]
        public void List_screen_shows_the_sales_of_the_filter()
        {
            var starter = ServerFixture.LoggedIn();
            var trzba = Sent(starter);
            List<string> shown = null;
            var seen = Ui.Run(() => starter.ShowTrzbaRecords(0, new TrzbaFilter { eic_popl = Eic, id_jednotky = trzba.id_jednotky }), form =>
            {
                if (form is ETrzby.UI.Trzba.TrzbaRecordListFrm && shown == null)
                {
                    var grid = (DataGridView)form.Controls.Find("grid1", true).Single();
                    shown = grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells["col_porad_cis"].FormattedValue as string).ToList();
                }
                return true;
            });
            Assert.Equal(new[] { "TrzbaRecordListFrm" }, seen);
            Assert.Equal(new[] { trzba.porad_cis }, shown);
        }

        [Fact]
        public void List_screen_filter_reset_empties_the_panel_it_loads_from()
        {
            var starter = ServerFixture.LoggedIn();
            var first = Sent(starter);
            var second = Sent(starter);
            List<string> opened = null, loaded = null, boxes = null;
            bool reset = false;
            Func<Form, List<string>> rows = form => ((DataGridView)form.Controls.Find("grid1", true).Single()).Rows.Cast<DataGridViewRow>()
                .Select(row => row.Cells["col_porad_cis"].FormattedValue as string).ToList();
            Ui.Run(() => starter.ShowTrzbaRecords(0, new TrzbaFilter { eic_popl = Eic, id_jednotky = first.id_jednotky, id_pokl = first.id_pokl, AuthUser = "7" }), form =>
            {
                if (!(form is ETrzby.UI.Trzba.TrzbaRecordListFrm))
                    return true;
                if (opened == null)
                {
                    // the user presses the panel's reset button (after this tick) and the list stays open meanwhile
                    opened = rows(form);
                    var button = (Button)form.Controls.Find("btnFilterReset", true).Single();
                    form.BeginInvoke((Action)(() => { button.PerformClick(); reset = true; }));
                    return false;
                }
                if (!reset)
                    return false;
                loaded = rows(form);
                boxes = new[] { "txtEic", "txtJednotka", "txtPokladna", "txtAuthUser" }.Select(name => form.Controls.Find(name, true).Single().Text).ToList();
                return true;
            });
            Assert.Equal(new[] { first.porad_cis }, opened);
            // the filter was emptied and every sale loaded: the panel shows no criteria
            Assert.Contains(second.porad_cis, loaded);
            Assert.Equal(new[] { "", "", "", "" }, boxes);
        }

        [Fact]
        public void Sale_detail_lists_its_sending_attempts()
        {
            var starter = ServerFixture.LoggedIn();
            var trzba = Sent(starter);
            int attempts = -1;
            var seen = Ui.Run(() => starter.ShowTrzbaRecordDetails(0, trzba.GUID.ToString()), form =>
            {
                if (form is ETrzby.UI.Trzba.TrzbaRecordFrm detail && attempts < 0)
                {
                    // the user clicks "send attempts" (after this tick) and the detail stays open meanwhile
                    var messages = (System.Windows.Forms.Button)detail.Controls.Find("btnMessages", true).Single();
                    if (messages.Tag == null)
                    {
                        messages.Tag = "clicked";
                        detail.BeginInvoke((Action)messages.PerformClick);
                    }
                    return false;
                }
                if (form is ETrzby.UI.Trzba.ZpravaRecordListFrm list)
                    attempts = list.DataSource.Count;
                return true;
            });
            Assert.Equal("TrzbaRecordFrm", seen.First());
            Assert.Equal(1, attempts);
        }

        [Fact]
        public void Unsent_sales_are_offered_for_browsing()
        {
            var starter = ServerFixture.LoggedIn();
            // a sale in verification mode is refused by the portal (Chyba 0) and stays open
            var trzba = NewSale(t => t.overeni = true);
            Ui.Run(() => starter.SendTrzbaChecked(0, trzba));
            Assert.True(starter.LoadTrzbaRecordsCount(new TrzbaFilter { Closed = false }) > 0);
            Assert.NotEmpty(Ui.Run(() => starter.VerifyAllRecordsAreSent(0)));
        }
    }
}
