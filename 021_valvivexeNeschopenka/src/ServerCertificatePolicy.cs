/*
 * Decides whether a server TLS certificate is accepted and remembers the last one seen. Callers
 * register thumbprints or turn on bypass, and Validate, which has the shape of a
 * RemoteCertificateValidationCallback, checks bypass first, then the registered thumbprints, and
 * finally whether the platform reported any policy errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>Políitika pro posuzování důvěryhodnosti certifikátů.</summary>
    [ComVisible(true)]
    [Description("Politika pre posudzovanie dôveryhodnosti certifikátov.")]
    [Guid("D5D6C803-42A1-4A34-877B-9CCEC3F91995")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ServerCertificatePolicy : IServerCertificatePolicy, IDisposable
    {

        #region internal implementation
        /// <summary>
        /// Matched case-insensitively in Validate; duplicates are kept and do no harm.
        /// </summary>
        List<string> TrustedCertThumbprints { get; } = new List<string>();
        #endregion
        #region public implementation
        public bool BypassCertificateValidation { get; set; }
        public void AddTrustedCertThumbprint(string thumbprint)
        {
            // Null and empty thumbprints are both rejected, so the list never holds null.
            if (String.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }
            TrustedCertThumbprints.Add(thumbprint);
        }
        public X509Certificate2 LastServerCertificate { get; private set; }
        X509Certificate IServerCertificatePolicy.LastServerCertificate => LastServerCertificate;
               
        internal bool Validate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Captured before any check, so the certificate is stored even when it is later
            // rejected.
            var rawCertData = certificate?.GetRawCertData();
            if (rawCertData != null)
            {
                LastServerCertificate = new X509Certificate2(rawCertData);
            }

            if (BypassCertificateValidation)
            {
                return true;
            }

            var hashString = certificate?.GetCertHashString();
            // A null certificate gives a null hash, which matches nothing because Add rejects
            // null.
            if (TrustedCertThumbprints.Contains(
                hashString,
                StringComparer.OrdinalIgnoreCase))
                    return true;
            
            // With no bypass and no thumbprint match, acceptance depends only on the platform's
            // chain and name checks.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        /// <summary>Uvolní paměť.</summary>
        public void Dispose()
        {
            TrustedCertThumbprints.Clear();
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
