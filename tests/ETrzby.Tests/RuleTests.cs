// The rules the jobs rest on: the server contract gate, the fault of a refused call, the filter panel's dates, the
// filter's XML form and the EET CSV export of the record list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ETrzby.ETrzbyServerServiceReference;
using ETrzby.Helpers;
using ETrzby.UI.Trzba;
using VALVIVEX.Tools.Exceptions;
using Xunit;

namespace ETrzby.Tests
{
    [Collection("server")]
    public class RuleTests
    {
        public RuleTests(ServerFixture server) { }

        [Fact]
        public void Server_older_than_contract_4_is_refused()
        {
            Assert.Throws<ServerContractTooOldException>(() => WebServiceHelper.CheckServerContract(new ContractVersionType { VersionNumber = 3 }));
            Assert.Throws<ServerContractTooOldException>(() => WebServiceHelper.CheckServerContract(null));
            WebServiceHelper.CheckServerContract(new ContractVersionType { VersionNumber = 4 });
        }

        [Fact]
        public void Refused_call_becomes_a_user_exception_with_the_servers_message()
        {
            // a user without the Admin role may not read the server configuration
            var starter = new ComStarter { AutoResolveExceptions = false };
            var init = new InitParams { ServerName = "127.0.0.1", AisType = "SAMPLE", AisUrl = ServerFixture.AisUrl, Username = "clerk" };
            init.SetPassword("clerk-pwd");
            starter.Init(init);
            Assert.Contains("clerk", starter.Test("x"));
            var error = Assert.Throws<UserException>(() => Ui.Run(() => starter.GetServerConfiguration()));
            Assert.IsAssignableFrom<System.ServiceModel.FaultException>(error.InnerException);
            Assert.Equal(error.InnerException.Message, error.Message);
        }

        [Fact]
        public void Filter_panel_today_button_sets_both_dates()
        {
            TrzbaFilter filter = null;
            Ui.Run(() =>
            {
                using (var form = new System.Windows.Forms.Form())
                {
                    var panel = new TrzbaFilterCtr { Filter = new TrzbaFilter { eic_popl = "CZ1212121218" } };
                    form.Controls.Add(panel);
                    form.Show(); // loads the panel, which then follows its date pickers
                    ((System.Windows.Forms.Button)panel.Controls.Find("btDnes", true).Single()).PerformClick();
                    filter = panel.Filter;
                }
            });
            Assert.Equal(DateTime.Today, filter.dat_trzby_od);
            Assert.Equal(DateTime.Today, filter.dat_trzby_do);
            Assert.Equal("CZ1212121218", filter.eic_popl);
        }

        [Fact]
        public void Filter_panel_reports_eic_changes_of_a_filter_given_after_loading()
        {
            var raised = new List<string>();
            Ui.Run(() =>
            {
                using (var form = new System.Windows.Forms.Form())
                {
                    var first = new TrzbaFilter();
                    var panel = new TrzbaFilterCtr { Filter = first };
                    form.Controls.Add(panel);
                    form.Show();
                    panel.EicChanged += (s, e) => raised.Add(panel.Filter.eic_popl);
                    panel.Filter = new TrzbaFilter();
                    first.eic_popl = "CZ0000000000";
                    panel.Filter.eic_popl = "CZ1212121218";
                }
            });
            Assert.Equal(new[] { "CZ1212121218" }, raised);
        }

        [Fact]
        public void Filter_keeps_its_criteria_through_xml_and_widens_dates_to_whole_days()
        {
            var filter = new TrzbaFilter
            {
                eic_popl = "CZ1212121218",
                id_jednotky = 5,
                id_pokl = "P1",
                dat_trzby_od = new DateTime(2026, 12, 1, 13, 45, 0),
                dat_trzby_do = new DateTime(2026, 12, 18, 8, 0, 0),
                Closed = false,
            };
            var copy = new TrzbaFilter();
            copy.FillFromXml(filter.ToXml());
            var sent = copy.CreateTrzbaFilterType();
            Assert.Equal("CZ1212121218", sent.eic_popl);
            Assert.Equal(5, sent.id_jednotky);
            Assert.Equal("P1", sent.id_pokl);
            Assert.Equal(false, sent.Closed);
            Assert.Null(sent.Suspended);
            Assert.Equal(new DateTime(2026, 12, 1), sent.dat_trzby_od);
            Assert.Equal(new DateTime(2026, 12, 19), sent.dat_trzby_do);
        }

        [Fact]
        public void Csv_export_writes_header_and_quoted_rows()
        {
            var records = new TrzbaRecordCollection();
            records.Add(new TrzbaRecord
            {
                eic_popl = "CZ1212121218",
                id_jednotky = 7,
                id_pokl = "A;1",
                porad_cis = "P\"2",
                dat_trzby = new DateTime(2026, 12, 18, 9, 5, 0),
                celk_trzba = 12.5m,
                pok = "pok-1",
            });
            var export = typeof(TrzbaRecordListFrm).GetMethod("ExportEET", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(StreamWriter), typeof(TrzbaRecordCollection) }, null);
            var output = new MemoryStream();
            var previous = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("cs-CZ");
            try
            {
                using (var writer = new StreamWriter(output, new UTF8Encoding(false)) { NewLine = "\r\n" })
                    export.Invoke(null, new object[] { writer, records });
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = previous;
            }
            var lines = Encoding.UTF8.GetString(output.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("eic_popl;eic_poverujiciho;povereni_vice_popl;id_jednotky;id_pokl;porad_cis;dat_trzby;celk_trzba;urceno_cerp_zuct;cerp_zuct;dat_prij;pok", lines[0]);
            Assert.Equal("CZ1212121218;;0;7;\"A;1\";\"P\"\"2\";18.12.2026 09:05;12,50;;;;pok-1", lines[1]);
        }
    }
}
