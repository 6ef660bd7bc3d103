/*
 * Carries the arguments of a remote TLS certificate check as event data, with IsValid as a
 * settable verdict for handlers.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using valvivex.HttpService;
using System.Runtime.InteropServices;


namespace valvivex.HttpServiceTools
{
    [ComVisible(false)]
    public class ValidateRemoteCertificate : EventArgs, IDisposable
    {

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ValidateRemoteCertificate(X509Certificate cert, X509Chain chain, SslPolicyErrors error, ref bool valid)
        {
            this.Cert = cert;
            this.Chain = chain;
            this.Error = error;
            // The ref argument is only read, so later changes to IsValid do not reach the caller's
            // variable, and the caller must read IsValid back from this object.
            this.IsValid = valid;
        }

        public X509Certificate Cert { get; }

        public X509Chain Chain { get; }

        public SslPolicyErrors Error { get; }

        public bool IsValid { get; set; }

        public void Dispose() {
            
        }

    }

}
