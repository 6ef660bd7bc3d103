using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VALVIVEX.Tools.Certificates
{
    /// <summary>
    /// An X.509 certificate with its properties in displayable form (names, key usages, validity).
    /// Two certificates are equal when issuer and serial number match; a certificate also equals an
    /// <see cref="ICertificateInfo"/> (valvivex.lib's certificate descriptions derive from it) or an
    /// <see cref="X509Certificate"/> with the same issuer and serial number.
    /// </summary>
    public class Certificate : ICertificate2, ICertificateInfo
    {
        private readonly X509Certificate2 _certificate;

        public Certificate(X509Certificate2 certificate)
        {
            _certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
            Subject = certificate.Subject;
            SubjectCN = certificate.GetNameInfo(X509NameType.SimpleName, false);
            Issuer = certificate.Issuer;
            IssuerCN = certificate.GetNameInfo(X509NameType.SimpleName, true);
            FriendlyName = certificate.FriendlyName;
            NotAfter = certificate.NotAfter;
            NotBefore = certificate.NotBefore;
            HasPrivateKey = certificate.HasPrivateKey;
            SerialNumber = certificate.SerialNumber;
            Thumbprint = certificate.Thumbprint;
            KeyUsage = GetKeyUsage(certificate);
            EnhancedKeyUsage = GetEnhancedKeyUsage(certificate);
        }

        /// <summary>The wrapped certificate.</summary>
        public X509Certificate2 InnerCertificate => _certificate;

        X509Certificate2 ICertificate2.Certificate => _certificate;

        /// <summary>Issuer and serial number of this certificate.</summary>
        public ICertificateInfo CertificateInfo => new CertificateInfo(Issuer, SerialNumber);

        public string Subject { get; }
        public string SubjectCN { get; }
        public string Issuer { get; }
        public string IssuerCN { get; }
        public string FriendlyName { get; }
        public DateTime NotAfter { get; }
        public DateTime NotBefore { get; }
        public bool HasPrivateKey { get; }
        public string SerialNumber { get; }
        public string Thumbprint { get; }

        /// <summary>Key usage flags, e.g. "DigitalSignature, NonRepudiation"; empty without the extension.</summary>
        public string KeyUsage { get; }

        /// <summary>Enhanced key usages by name (or OID where it has none), comma separated; empty without the extension.</summary>
        public string EnhancedKeyUsage { get; }

        public override bool Equals(object obj)
        {
            switch (obj)
            {
                case null:
                    return false;
                case ICertificateInfo info:
                    return VALVIVEX.Tools.Certificates.CertificateInfo.AreEqual(this, info);
                case X509Certificate cert:
                    return string.Equals(Issuer, cert.Issuer, StringComparison.CurrentCultureIgnoreCase)
                        && string.Equals(SerialNumber, cert.GetSerialNumberString(), StringComparison.CurrentCultureIgnoreCase);
                default:
                    return false;
            }
        }

        public override int GetHashCode()
        {
            return (Issuer ?? string.Empty).ToUpperInvariant().GetHashCode() ^ (SerialNumber ?? string.Empty).ToUpperInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(SubjectCN) ? Subject : SubjectCN;
        }

        private static string GetKeyUsage(X509Certificate2 certificate)
        {
            var extension = certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
            return extension == null ? string.Empty : extension.KeyUsages.ToString();
        }

        private static string GetEnhancedKeyUsage(X509Certificate2 certificate)
        {
            var extension = certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
            if (extension == null) return string.Empty;
            return string.Join(", ", extension.EnhancedKeyUsages.Cast<Oid>()
                .Select(oid => string.IsNullOrEmpty(oid.FriendlyName) ? oid.Value : oid.FriendlyName));
        }
    }
}
