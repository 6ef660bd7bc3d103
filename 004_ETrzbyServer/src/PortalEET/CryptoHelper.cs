using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace ETrzbyServer.PortalEET
{
    internal static class CryptoHelper
    {
        private static readonly object _lockObj = new object();
        private static bool _sha256Registered;

        /// <summary>
        /// Computes the signature of <paramref name="signedXml"/>. The window handle is for a key store that asks
        /// the user (smart card PIN); keys here don't ask.
        /// </summary>
        public static void ComputeXmlSignature(SignedXml signedXml, IntPtr dlgOwnerHandle)
        {
            if (signedXml == null) throw new ArgumentNullException("signedXml");

            EnsureRsaSha256();
            signedXml.ComputeSignature();
        }

        /// <summary>
        /// Makes rsa-sha256 known to <see cref="CryptoConfig"/> where the runtime lacks it.
        /// </summary>
        private static void EnsureRsaSha256()
        {
            lock (_lockObj)
            {
                if (_sha256Registered) return;
                if (CryptoConfig.CreateFromName(SoapOutgoingMessage.RSA_SHA256_SIGNATURE_METHOD) == null)
                    CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), SoapOutgoingMessage.RSA_SHA256_SIGNATURE_METHOD);
                _sha256Registered = true;
            }
        }
    }
}
