/*
 * The current user's personal certificate store ("My") as a certificate repository: lists its
 * certificates and imports a PKCS#12 file into it.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace valvivex.lib.Certificates
{
    public class LocalCertificateRepository : ICertificateRepository
    {
        public LocalCertificateRepository(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The name the module asked the repository under.
        /// </summary>
        public string Name { get; }

        public ICertificateDescriptor[] LoadServerCertificates(ICertificateFilter filter)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            try
            {
                return store.Certificates.Cast<X509Certificate2>().Select(c => (ICertificateDescriptor)new CertificateDescriptor(c)).ToArray();
            }
            finally
            {
                store.Close();
            }
        }

        public ICertificateImportReport ImportCertificate(byte[] pkcs12, string password)
        {
            if (pkcs12 == null)
                throw new ArgumentNullException("pkcs12");
            var certificate = new X509Certificate2(pkcs12, password, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.PersistKeySet);
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
            return new ImportReport { StoreName = StoreName.My.ToString(), UserName = Environment.UserName, MachineName = Environment.MachineName };
        }

        class ImportReport : ICertificateImportReport
        {
            public string StoreName { get; set; }
            public string UserName { get; set; }
            public string MachineName { get; set; }
        }
    }
}
