using System;
using System.IO;
using System.Net;
using System.Text;
using DialogLicence;
using LoopbackServers;
using Xunit;

namespace dialogfrmtools.Tests
{
    public class LicenceTests
    {
        // The path the licence code builds for a product's stored licence (.bln).
        static string StoredLicencePath(string product) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Dialog.Goblin") + "\\" + product + ".bln";

        [Fact]
        public void TryDownload_IsRefusedByTheLicenceServer_AndNothingCanBeStored()
        {
            var server = new LicenceService();
            server.Start(18451);   // App.config: webLicenceUrl
            try
            {
                var web = new LicenceEnrolWeb();
                var e = Assert.Throws<WebException>(() => web.TryDownload("tests-product", "12345", "key"));
                Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)e.Response).StatusCode);

                Assert.Throws<InvalidOperationException>(() => web.DumpToFile());
                Assert.Throws<InvalidOperationException>(() => web.FetchLicence(new MemoryStream(), new MemoryStream()));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void IsAvalableNewLicence_IsFalseWithoutAStoredLicence()
        {
            var file = new LicenceEnrolFile();
            Assert.False(file.IsAvalableNewLicence("tests-" + Guid.NewGuid().ToString("N"), "12345"));
            Assert.Throws<InvalidOperationException>(() => file.FetchLicence(new MemoryStream(), new MemoryStream()));
        }

        [Fact]
        public void StoredLicence_ForAnotherSerialIsNotTaken_AndDataThatIsNoLicenceIsRefused()
        {
            string product = "tests-" + Guid.NewGuid().ToString("N");
            string path = StoredLicencePath(product);
            File.WriteAllLines(path, new[] { Convert.ToBase64String(Encoding.UTF8.GetBytes("12345")), "bm90IGEgbGljZW5jZQ==" });
            try
            {
                var file = new LicenceEnrolFile();
                Assert.False(file.IsAvalableNewLicence(product, "012345"));
                Assert.Throws<InvalidOperationException>(() => file.FetchLicence(new MemoryStream(), new MemoryStream()));

                Assert.True(file.IsAvalableNewLicence(product, "12345"));
                // Through the COM interface: the host's IStreams.
                var old = new Host.ManagedIStream(new MemoryStream(Encoding.UTF8.GetBytes("not a licence")));
                var renewed = new MemoryStream();
                Assert.Throws<System.Xml.XmlException>(() => file.FetchLicence(old, new Host.ManagedIStream(renewed)));
                Assert.Equal(0, renewed.Length);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
