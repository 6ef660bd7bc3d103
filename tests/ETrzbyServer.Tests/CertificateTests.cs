using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Xunit;

namespace ETrzbyServer.Tests
{
    [Collection("server")]
    public class CertificateTests
    {
        readonly ServerFixture server;
        public CertificateTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void ImportCertificate_PutsItInTheStoreAndTheList()
        {
            // a key of the shape that Mono's certificate dropped when joined with its key from the key container
            var pfx = TestCertificates.CreatePkcs12("CZ1212121218", "import-pwd", keyPem: TestCertificates.ShortExponentKey);
            var thumbprint = new X509Certificate2(pfx, "import-pwd").Thumbprint;

            var report = server.Call("admin", c => c.ImportCertificate(ServerFixture.Context(), pfx, TestCertificates.ObfuscatePassword("import-pwd")));
            Assert.Equal("My", report.StoreName);

            var listed = server.Call("admin", c => c.LoadServerCertificates(ServerFixture.Context(), new CertificateFilterType { Thumbprint = thumbprint }));
            var descriptor = Assert.Single(listed);
            Assert.True(descriptor.HasPrivateKey);
            Assert.Contains("CN=CZ1212121218", descriptor.Subject);
        }

        [Fact]
        public void MissingCertificateStore_ReadsAsAnEmptyOne()
        {
            // a fresh account under Mono has no personal store until its first import
            string store = Path.Combine(server.Sandbox, "home", ".config", ".mono", "certs", "My");
            string kept = store + ".kept";
            if (Directory.Exists(store)) Directory.Move(store, kept);
            try
            {
                Assert.Empty(server.Call("admin", c => c.LoadServerCertificates(ServerFixture.Context(), new CertificateFilterType())));
                Assert.NotNull(server.Call("admin", c => c.GetServerConfiguration(ServerFixture.Context())));
            }
            finally
            {
                if (Directory.Exists(store)) Directory.Delete(store, true);
                if (Directory.Exists(kept)) Directory.Move(kept, store);
            }
        }
    }
}
