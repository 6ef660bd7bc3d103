using System;

namespace VALVIVEX.Tools.Certificates
{
    /// <summary>
    /// Issuer and serial number of a certificate (e.g. of a preferred one to look for).
    /// </summary>
    [Serializable]
    public class CertificateInfo : ICertificateInfo
    {
        public CertificateInfo(string issuer, string serialNumber)
        {
            Issuer = issuer;
            SerialNumber = serialNumber;
        }

        public string Issuer { get; }

        public string SerialNumber { get; }

        /// <summary>
        /// True when both identify the same certificate: the same issuer and serial number, compared
        /// ignoring case (serial numbers are hex strings).
        /// </summary>
        internal static bool AreEqual(ICertificateInfo a, ICertificateInfo b)
        {
            if (a == null || b == null) return ReferenceEquals(a, b);
            return string.Equals(a.Issuer, b.Issuer, StringComparison.CurrentCultureIgnoreCase)
                && string.Equals(a.SerialNumber, b.SerialNumber, StringComparison.CurrentCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return obj is ICertificateInfo other && AreEqual(this, other);
        }

        public override int GetHashCode()
        {
            return (Issuer ?? string.Empty).ToUpperInvariant().GetHashCode() ^ (SerialNumber ?? string.Empty).ToUpperInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return Issuer + " / " + SerialNumber;
        }
    }
}
