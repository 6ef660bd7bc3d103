/*
 * Wraps a certificate descriptor for data binding: every getter forwards to Inner when one is set
 * and otherwise returns an empty string, false or the default DateTime, so a wrapper without a
 * descriptor shows blank fields. IssuerName and SubjectName pull the CN value out of the
 * distinguished name through TryRegex. Certificate exposes the underlying X509Certificate2 only
 * when the descriptor also implements ICertificateDescriptor2.
 */
using System;
using System.Text.RegularExpressions;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace VALVIVEX.Tools.UI.Certificates
{
    using VALVIVEX.Tools.UI.Common;
    using valvivex.lib.Certificates;

    /// <summary>
    /// Wrapper around <see cref="ICertificateDescriptor"/>
    /// </summary>
    class CertificateDescriptorWrapper
    {
        /// <summary>
        /// Leaves Inner null, so every property falls back to its blank value.
        /// </summary>
        public CertificateDescriptorWrapper()
        {
        }

        /// <summary>
        /// Rejects null, so a wrapper built this way always has a descriptor; Inner has a private
        /// setter and is not changed anywhere else in this class.
        /// </summary>
        public CertificateDescriptorWrapper(ICertificateDescriptor inner)
            : this()
        {
            if (inner == null)
                throw new ArgumentNullException("inner");
            Inner = inner;
        }

        /// <summary>
        /// Gets inner certificate descriptor
        /// </summary>
        public ICertificateDescriptor Inner  { get; private set; }

        /// <summary>
        /// Gets enhanced key usage for this certificate
        /// </summary>
        public string EnhancedKeyUsage
        {
            get
            {
                if (Inner != null)
                    return Inner.EnhancedKeyUsage;
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets friendly name of this certificate
        /// </summary>
        public string FriendlyName
        {
            get
            {
                if (Inner != null)
                    return Inner.FriendlyName;
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance has a private key associated with it.
        /// </summary>
        public bool HasPrivateKey
        {
            get
            {
                return (Inner != null) && Inner.HasPrivateKey;
            }
        }
        /// <summary>
        /// Gets the certificate issuer name
        /// </summary>
        public string Issuer
        {
            get
            {
                if (Inner != null)
                    return Inner.Issuer;
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets the common name (CN) of the issuer.
        /// </summary>
        public string IssuerName
        {
            get
            {
                // The appended comma lets the lazy pattern end a CN that is the last part of the
                // name. Example: "O=Org, CN=Test CA" becomes "O=Org, CN=Test CA," and group 2 is
                // "Test CA"; with "CN=A, O=B" the match stops at the first comma and gives "A".
                if (Inner != null)
                    return TryRegex(Inner.Issuer + ",", "(CN=)+(.*?),");
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets a key usage extension of the certificate key usages.
        /// </summary>
        /// <returns>
        /// A string that represents the X509KeyUsageExtension of the certificate key usages.
        /// </returns>
        public string KeyUsage
        {
            get
            {
                if (Inner != null)
                    return Inner.KeyUsage;
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets the date in local time after which a certificate is no longer valid.
        /// </summary>
        public DateTime NotAfter
        {
            get
            {
                if (Inner != null)
                    return Inner.NotAfter;
                // With no descriptor this is DateTime.MinValue, which the dialog's "G"-formatted
                // text boxes would still show as a date.
                return default(DateTime);
            }
        }
        /// <summary>
        /// Gets the date in local time on which a certificate becomes valid.
        /// </summary>
        public DateTime NotBefore
        {
            get
            {
                if (Inner != null)
                    return Inner.NotBefore;
                return default(DateTime);
            }
        }
        /// <summary>
        /// Gets the serial number of a certificate.
        /// </summary>
        /// <returns>
        /// A string that represents the serial number of the certificate.
        /// </returns>
        public string SerialNumber
        {
            get
            {
                if (Inner != null)
                    return Inner.SerialNumber;
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets the subject distinguished name from a certificate.
        /// </summary>
        public string Subject
        {
            get
            {
                if (Inner != null)
                    return Inner.Subject;
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets the common name (CN) of the subject.
        /// </summary>
        public string SubjectName
        {
            get
            {
                if (Inner != null)
                    return TryRegex(Inner.Subject + ",", "(CN=)+(.*?),");
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets the certificate thumbprint.
        /// </summary>
        /// <returns>
        /// A string that represents the certificate thumbprint.
        /// </returns>
        public string Thumbprint
        {
            get
            {
                if (Inner != null)
                    return Inner.Thumbprint;
                return string.Empty;
            }
        }

        public X509Certificate2 Certificate
        {
            get
            {
                // The as cast yields null both when Inner is null and when it does not implement
                // ICertificateDescriptor2.
                var id2 = Inner as ICertificateDescriptor2;
                if (id2 != null)
                    return id2.Certificate;
                return null;
            }
        }

        /// <summary>
        /// Group 2 is the text after the CN= prefix. On a match it is returned as it is.
        /// Without a match, or if the regex throws, the input comes back
        /// unchanged with the trailing comma included, so "O=Org" yields "O=Org,".
        /// </summary>
        public string TryRegex(string value, string pattern)
        {
            try
            {
                Regex r = new Regex(pattern);
                Match m = r.Match(value);
                if (m.Success)
                {
                    return m.Groups[2].Value;
                }
                else
                {
                    return value;
                }
            }
            catch
            {
                return value;
            }
        }
    }

    /// <summary>
    /// Closes the generic BindableComponent over the wrapper, giving the dialog a concrete
    /// component type to use as the source of its bindings.
    /// </summary>
    class CertificateDescriptorWrapperCmp : VALVIVEX.Tools.UI.Common.BindableComponent<CertificateDescriptorWrapper>
    {
    }
}
