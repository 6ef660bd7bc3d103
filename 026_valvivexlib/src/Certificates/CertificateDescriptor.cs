using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace valvivex.lib.Certificates
{
    /// <summary>
    /// Describes a certificate of a repository, the certificate itself included.
    /// </summary>
    public class CertificateDescriptor : ICertificateDescriptor2
    {
        public CertificateDescriptor(X509Certificate2 certificate)
        {
            Certificate = certificate ?? throw new ArgumentNullException("certificate");
        }

        public X509Certificate2 Certificate { get; }

        public string EnhancedKeyUsage
        {
            get
            {
                var extension = Certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
                return extension == null ? string.Empty
                    : string.Join(", ", extension.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>().Select(o => o.FriendlyName ?? o.Value));
            }
        }

        public string FriendlyName => Certificate.FriendlyName;
        public bool HasPrivateKey => Certificate.HasPrivateKey;
        public string Issuer => Certificate.Issuer;

        public string KeyUsage
        {
            get
            {
                var extension = Certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
                return extension == null ? string.Empty : extension.KeyUsages.ToString();
            }
        }

        public DateTime NotAfter => Certificate.NotAfter;
        public DateTime NotBefore => Certificate.NotBefore;
        public string SerialNumber => Certificate.SerialNumber;
        public string Subject => Certificate.Subject;
        public string Thumbprint => Certificate.Thumbprint;
    }
}
