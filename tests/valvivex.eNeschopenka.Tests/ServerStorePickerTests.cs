using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using NETMSXML2;
using valvivex.lib;
using valvivex.lib.Certificates;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// The certificate picker over the application server's certificate store (the company server's stand-in), which
    /// the module reaches with its core through the repository factory the container gives.
    /// </summary>
    [Collection("module")]
    public class ServerStorePickerTests
    {
        [Fact]
        public void CertificateIsPickedFromTheServersStore()
        {
            var starter = Module.Sender().VALVIVEX;
            // the host trusts the application server's certificate for every call
            string pfx = Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PFX") ?? Path.Combine(Path.GetTempPath(), "loopback-https", "server.pfx");
            string server = new X509Certificate2(pfx, Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PASSWORD") ?? "loopback").Thumbprint;
            RemoteCertificateValidationCallback trust = (s, c, chain, errors) => errors == SslPolicyErrors.None || new X509Certificate2(c).Thumbprint == server;
            ServicePointManager.ServerCertificateValidationCallback += trust;
            try
            {
                PickFromTheServersStore(starter);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback -= trust;
            }
        }

        static void PickFromTheServersStore(VALVIVEXStarter starter)
        {
            // the test signer's certificate with its key, imported into the server's store as the picker's import does
            var store = new X509Store("My", StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            byte[] pkcs12 = store.Certificates.Find(X509FindType.FindByThumbprint, Module.SigningThumbprint, false)[0].Export(X509ContentType.Pkcs12, "test");
            var report = new ValvivexContainer().Resolve<ICertificateRepositoryFactory>().Create(0, ComStarter.Core).ImportCertificate(pkcs12, "test");
            Assert.Equal("My", report.StoreName);

            var result = new DOMDocument60Class();
            var seen = Screens.Run(form =>
            {
                var grid = Screens.All(form).OfType<DataGridView>().FirstOrDefault();
                if (grid == null)
                    return false;
                var row = grid.Rows.Cast<DataGridViewRow>().First(r =>
                    (string)r.DataBoundItem.GetType().GetProperty("Thumbprint").GetValue(r.DataBoundItem) == Module.SigningThumbprint);
                grid.CurrentCell = row.Cells[0];
                Screens.Button(form, "OK").PerformClick();
                return true;
            }, () => starter.SelectCertificateFromServerStore(0, null, result, "Certifikát serveru"));

            Assert.Equal("Certifikát serveru", seen.Single().Split(':')[0]);
            var xml = Module.Xml(result.xml);
            Assert.Equal(Module.SigningThumbprint, xml.SelectSingleNode("SelectCertificateFromServerStoreResult/SelectedCertificate/Thumbprint").InnerText);
            // the key stays on the server, which says it has it
            Assert.Equal("true", xml.SelectSingleNode("//HasPrivateKey").InnerText);
            Assert.Contains("CN=MUDr. Test Signer", xml.SelectSingleNode("//Subject").InnerText);
        }
    }
}
