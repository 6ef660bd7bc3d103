using System;
using System.Linq;
using System.Windows.Forms;
using NETMSXML2;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>The certificate pickers: the container's certificate UI over Mono's CurrentUser "MY" store.</summary>
    [Collection("module")]
    public class CertificatePickerTests
    {
        /// <summary>Picks the test signer's row in the picker and presses OK.</summary>
        static bool PickSigner(Form form)
        {
            var grid = Screens.All(form).OfType<DataGridView>().FirstOrDefault();
            if (grid == null)
                return false;
            var row = grid.Rows.Cast<DataGridViewRow>().First(r =>
                (string)r.DataBoundItem.GetType().GetProperty("Thumbprint").GetValue(r.DataBoundItem) == Module.SigningThumbprint);
            grid.CurrentCell = row.Cells[0];
            Screens.Button(form, "OK").PerformClick();
            return true;
        }

        [Fact]
        public void PersonalAndCsszCertificatesArePickedFromTheLocalStore()
        {
            var starter = Module.Sender().VALVIVEX;
            var pickers = new Action<DOMDocument60Class>[]
            {
                result => starter.SelectPersonalCertificateFromLocalStore(0, null, result, "Osobní certifikát"),
                result => starter.SelectCsszCertificateFromLocalStore(0, null, result, "Certifikát ČSSZ"),
            };
            foreach (var pick in pickers)
            {
                var result = new DOMDocument60Class();
                var seen = Screens.Run(PickSigner, () => pick(result));

                Assert.Single(seen);
                var xml = Module.Xml(result.xml);
                Assert.Equal(Module.SigningThumbprint, xml.SelectSingleNode("SelectCertificateFromServerStoreResult/SelectedCertificate/Thumbprint").InnerText);
                Assert.Equal("true", xml.SelectSingleNode("//HasPrivateKey").InnerText);
            }
        }

        [Fact]
        public void CancelledPickerGivesNoCertificate()
        {
            var result = new DOMDocument60Class();
            Screens.Run(f => { Screens.Button(f, "Storno").PerformClick(); return true; },
                () => Module.Sender().VALVIVEX.SelectPersonalCertificateFromLocalStore(0, null, result));

            Assert.Null(Module.Xml(result.xml).SelectSingleNode("//SelectedCertificate"));
        }
    }
}
