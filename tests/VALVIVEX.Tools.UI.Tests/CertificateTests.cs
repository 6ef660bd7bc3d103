// The certificate pickers: from the user's personal store (a Mono X509 store seeded with a test
// certificate), from a repository the caller hands in, and the certificate selector saved and loaded as XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using valvivex.lib.Certificates;
using VALVIVEX.Tools.UI.Certificates;
using Xunit;

namespace VALVIVEX.Tools.UI.Tests
{
    [Collection("UI")]
    public class CertificateTests
    {
        static readonly string Dir = Path.GetDirectoryName(typeof(CertificateTests).Assembly.Location);
        static readonly X509Certificate2 TestCertificate = new X509Certificate2(Path.Combine(Dir, "test-user.cer"));

        readonly BubbleFixture fixture;

        public CertificateTests(BubbleFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void A_certificate_is_picked_from_the_personal_store_preselected_by_issuer_and_serial_number() => fixture.Run(() =>
        {
            // The store the picker opens: the user's default one (Mono keeps it in the folder "MY").
            var store = new X509Store(StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(TestCertificate);
            try
            {
                var ui = new ValvivexCertificateUI();
                var selector = ui.CreateCertificateSelector();
                selector.Issuer = TestCertificate.Issuer;
                selector.SerialNumber = TestCertificate.SerialNumber;
                Ui.When("SelectCertificateFrm", form => Ui.Call(form, "btnOK_Click", form, EventArgs.Empty));
                var picked = ui.SelectCertificateFromPersonalStore(IntPtr.Zero, selector);
                Assert.Equal(TestCertificate.Thumbprint, picked.Thumbprint);
                Assert.Equal(TestCertificate.Thumbprint, picked.Certificate.Thumbprint);

                Ui.When("SelectCertificateFrm", form => Ui.Field<Button>(form, "btnCancel").PerformClick());
                Assert.Null(CertificateUI.SelectCertificateFromPersonalStore(TestCertificate.Thumbprint, IntPtr.Zero));
            }
            finally
            {
                store.Remove(TestCertificate);
                store.Close();
            }
        });

        class Report : ICertificateImportReport
        {
            public string StoreName => "My";
            public string UserName => "lekar";
            public string MachineName => "ambulance";
        }

        class Repository : ICertificateRepository
        {
            public readonly List<ICertificateDescriptor> Certificates = new List<ICertificateDescriptor>();
            public readonly List<string> ImportedPasswords = new List<string>();

            public ICertificateDescriptor[] LoadServerCertificates(ICertificateFilter filter) => Certificates.ToArray();

            public ICertificateImportReport ImportCertificate(byte[] pkcs12, string password)
            {
                ImportedPasswords.Add(password);
                var certificate = new X509Certificate2(pkcs12, password);
                Certificates.Add(new Certificate(certificate));
                return new Report();
            }
        }

        [Fact]
        public void A_certificate_is_picked_from_the_repository_the_caller_hands_in() => fixture.Run(() =>
        {
            var repository = new Repository();
            repository.Certificates.Add(new Certificate(TestCertificate));
            var ui = new ValvivexCertificateUI();
            var settings = ui.CreateCertificateFormSettings();
            settings.ShowCertificatesWithoutPrivateKey = true;
            settings.ShowExpiredCertificates = true;
            Ui.When("SelectServerCertificateForm", form =>
            {
                Ui.Field<Button>(form, "btnOK").PerformClick();
            });
            var picked = ui.SelectCertificateFromRepository(IntPtr.Zero, settings, null, repository, "Výběr certifikátu");

            Assert.Equal(TestCertificate.Thumbprint, picked.Thumbprint);
        });

        [Fact]
        public void F4_on_the_repository_picker_shows_the_certificate_detail() => fixture.Run(() =>
        {
            var repository = new Repository();
            repository.Certificates.Add(new Certificate(new X509Certificate2(Path.Combine(Dir, "test-user.pfx"), "heslo")));
            var ui = new ValvivexCertificateUI();
            var settings = ui.CreateCertificateFormSettings();
            settings.ShowExpiredCertificates = true;
            string subject = null, serial = null, thumbprint = null;
            bool? privateKey = null;
            Ui.When("SelectServerCertificateForm", form =>
            {
                Ui.When("CertificateDescriptorFrm", detail =>
                {
                    subject = Ui.Field<TextBox>(detail, "txtSubject").Text;
                    serial = Ui.Field<TextBox>(detail, "txtSerialNumber").Text;
                    thumbprint = Ui.Field<TextBox>(detail, "txtThumbprint").Text;
                    privateKey = Ui.Field<CheckBox>(detail, "chbHasPrivateKey").Checked;
                    Ui.Field<Button>(detail, "btnClose").PerformClick();
                });
                Ui.Call(form, "OnKeyDown_dataGridView", form, new KeyEventArgs(Keys.F4));
                Ui.Field<Button>(form, "btnCancel").PerformClick();
            });
            Assert.Null(ui.SelectCertificateFromRepository(IntPtr.Zero, settings, null, repository, null));

            Assert.Equal(TestCertificate.Subject, subject);
            Assert.Equal("5A6B7C", serial);
            Assert.Equal(TestCertificate.Thumbprint, thumbprint);
            Assert.True(privateKey);
        });

        [Fact]
        public void A_pfx_import_with_a_wrong_password_is_refused_and_with_the_right_one_reaches_the_repository() => fixture.Run(() =>
        {
            var repository = new Repository();
            var ui = new ValvivexCertificateUI();
            var settings = ui.CreateCertificateFormSettings();
            settings.ShowExpiredCertificates = true;
            string refusal = null, report = null;
            bool stillOpen = false;
            int importsAfterRefusal = -1;
            Ui.When("SelectServerCertificateForm", form =>
            {
                Ui.When("CertificateImportFrm", import =>
                {
                    Ui.Field<TextBox>(import, "txtFileName").Text = Path.Combine(Dir, "test-user.pfx");
                    Ui.Field<TextBox>(import, "txtPassword").Text = "spatne";
                    Ui.When("MessageBoxForm", box => refusal = Ui.ReadAndClose(box));
                    Ui.Field<Button>(import, "btnOK").PerformClick();
                    // Once the dialog's loop has run on, it is still open: the right password goes through.
                    Ui.When("CertificateImportFrm", again =>
                    {
                        stillOpen = again == import;
                        importsAfterRefusal = repository.ImportedPasswords.Count;
                        Ui.Field<TextBox>(again, "txtPassword").Text = "heslo";
                        Ui.When("MessageBoxForm", box => report = Ui.ReadAndClose(box));
                        Ui.Field<Button>(again, "btnOK").PerformClick();
                    });
                });
                var menu = Ui.Field<ToolStripMenuItem>(form, "miImportCertificate");
                Ui.Call(form, "OnItemClicked_menuStrip", form, new ToolStripItemClickedEventArgs(menu));
                Ui.Field<Button>(form, "btnOK").PerformClick();
            });
            var picked = ui.SelectCertificateFromRepository(IntPtr.Zero, settings, null, repository, null);

            // Mono reports a wrong PKCS#12 password as a general decoding error, so the box is the generic one.
            Assert.False(string.IsNullOrEmpty(refusal));
            Assert.True(stillOpen);
            Assert.Equal(0, importsAfterRefusal);
            Assert.Equal(new[] { "heslo" }, repository.ImportedPasswords);
            Assert.Contains("lekar", report);
            Assert.Equal(TestCertificate.Thumbprint, picked.Thumbprint);
        });

        [Fact]
        public void A_certificate_selector_is_saved_and_loaded_as_xml()
        {
            var ui = new ValvivexCertificateUI();
            var selector = ui.CreateCertificateSelector();
            selector.Issuer = "CN=Test CA";
            selector.SerialNumber = "";
            selector.Thumbprint = "AB12";
            var xml = ui.SaveCertificateSelector(selector);
            var loaded = ui.LoadCertificateSelector(xml);
            Assert.Equal("CN=Test CA", loaded.Issuer);
            Assert.Equal("", loaded.SerialNumber);
            Assert.Equal("AB12", loaded.Thumbprint);

            var withUnknown = ui.LoadCertificateSelector("<?xml version=\"1.0\"?><CertificateSelector><Other><Thumbprint>X</Thumbprint></Other><Thumbprint>CD34</Thumbprint></CertificateSelector>");
            Assert.Null(withUnknown.Issuer);
            Assert.Equal("CD34", withUnknown.Thumbprint);
            Assert.Null(ui.LoadCertificateSelector("<CertificateSelector/>").Thumbprint);
            Assert.Throws<InvalidDataException>(() => ui.LoadCertificateSelector("<Selector/>"));
        }
    }
}
