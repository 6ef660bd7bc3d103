/*
 * Decides whether a server TLS certificate is accepted and records the last certificate presented.
 * Validate has the shape of a RemoteCertificateValidationCallback. It accepts everything when the
 * bypass is on. Otherwise it accepts a certificate whose thumbprint was registered through
 * AddTrustedCertThumbprint, or failing that only one with no SSL policy errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace valvivex.Tools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.ComponentModel.Description("Politika pre posudzovanie dôveryhodnosti certifikátov.")]
    [System.Runtime.InteropServices.Guid("169F87B6-3D8C-49E1-99EB-B794322508D7")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ServerCertificatePolicy : IServerCertificatePolicy
    {
        List<string> TrustedCertThumbprints { get; } = new List<string>();

        public bool BypassCertificateValidation { get; set; }

        public void AddTrustedCertThumbprint(string thumbprint)
        {
            // Null and empty thumbprints are rejected, so the null thumbprint of a missing
            // certificate can never match the list.
            if (string.IsNullOrEmpty(thumbprint)) throw new ArgumentNullException(nameof(thumbprint));
            TrustedCertThumbprints.Add(thumbprint);
        }

        public System.Security.Cryptography.X509Certificates.X509Certificate2 LastServerCertificate { get; private set; }

        System.Security.Cryptography.X509Certificates.X509Certificate IServerCertificatePolicy.LastServerCertificate => LastServerCertificate;

        internal bool Validate(
           object sender,
           X509Certificate certificate,
           X509Chain chain,
           SslPolicyErrors sslPolicyErrors)
        {
            var rawData = certificate?.GetRawCertData();
            // The copy is recorded before any decision, so the certificate is still available when
            // it is then rejected.
            if (rawData != null) LastServerCertificate = new X509Certificate2(rawData);

            if (BypassCertificateValidation)
                return true;

            var thumbprint = certificate?.GetCertHashString();
            // The comparison ignores case, so a thumbprint registered in lower-case hex matches
            // the upper-case hash string.
            if (TrustedCertThumbprints.Contains(thumbprint, StringComparer.OrdinalIgnoreCase))
                return true;

            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
