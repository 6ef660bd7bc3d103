using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using ETrzbyServer.Persistence;
using ETrzbyServer.Properties;
using VALVIVEX.Tools.Exceptions;

namespace ETrzbyServer.Helpers
{
    /// <summary>
    /// Value normalisation, the certificate store (the process user's personal store) and the
    /// certificate-assignment rules.
    /// </summary>
    internal static class Helper
    {
        private const StoreName STORE_NAME = StoreName.My;
        private const StoreLocation STORE_LOCATION = StoreLocation.CurrentUser;
        private static readonly object storeLock = new object(); // Mono's store and key files can't be read while written

        /// <summary>
        /// Cuts the value to whole seconds (the portal and the databases keep no fractions), keeping its kind.
        /// </summary>
        internal static DateTime NormalizeDateTime(DateTime dt)
        {
            return new DateTime(dt.Ticks - dt.Ticks % TimeSpan.TicksPerSecond, dt.Kind);
        }

        /// <summary>
        /// Rounds an amount to two decimal places and gives it exactly two (100 as 100.00, 80.5 as 80.50), as the
        /// portal's amount pattern wants them written.
        /// </summary>
        internal static decimal NormalizeDecimal(decimal a)
        {
            return decimal.Round(a, 2, MidpointRounding.AwayFromZero) + 0.00m;
        }

        /// <summary>
        /// The name of the account the server runs under, whose certificate store holds the imported certificates.
        /// </summary>
        internal static string ProcessIdentityName
        {
            get
            {
                using (var identity = WindowsIdentity.GetCurrent())
                    return identity.Name;
            }
        }

        /// <summary>
        /// Gives the certificates of the store (a store never created, as on a fresh account under Mono, is made empty).
        /// </summary>
        internal static X509Certificate2[] LoadCertificates()
        {
            var store = new X509Store(STORE_NAME, STORE_LOCATION);
            store.Open(OpenFlags.ReadOnly);
            lock (storeLock)
            try
            {
                var certificates = store.Certificates.Cast<X509Certificate2>().ToArray();
                if (IsMono)
                    certificates = Array.ConvertAll(certificates, WithPersistedKey);
                return certificates;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Gives the store's certificate with the thumbprint, or null.
        /// </summary>
        internal static X509Certificate2 FindCertificateByThumbprint(string thumbprint)
        {
            if (string.IsNullOrWhiteSpace(thumbprint)) throw new ArgumentNullException("thumbprint");

            return LoadCertificates().FirstOrDefault(C => string.Equals(C.Thumbprint, thumbprint.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds the certificate with its private key to the store.
        /// </summary>
        internal static void ImportCertificate(X509Certificate2 certificate, out StoreName storeName, out StoreLocation storeLocation)
        {
            if (certificate == null) throw new ArgumentNullException("certificate");

            var store = new X509Store(STORE_NAME, STORE_LOCATION);
            store.Open(OpenFlags.ReadWrite);
            lock (storeLock)
            try
            {
                store.Add(certificate);
                if (IsMono)
                    PersistKey(certificate);
            }
            finally
            {
                store.Close();
            }
            storeName = STORE_NAME;
            storeLocation = STORE_LOCATION;
        }

        private static bool IsMono => Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Mono's store keeps no private key of an added certificate: keep it in the key container named by the thumbprint.
        /// </summary>
        private static void PersistKey(X509Certificate2 certificate)
        {
            var rsa = certificate.GetRSAPrivateKey();
            if (rsa == null) return;
            using (var container = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = certificate.Thumbprint }))
            {
                container.ImportParameters(rsa.ExportParameters(true));
                container.PersistKeyInCsp = true; // saves the key now in the container
            }
        }

        /// <summary>
        /// On Mono, joins a store certificate with the private key kept for it by <see cref="PersistKey"/>.
        /// </summary>
        private static X509Certificate2 WithPersistedKey(X509Certificate2 certificate)
        {
            if (certificate.HasPrivateKey) return certificate;
            try
            {
                var key = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = certificate.Thumbprint, Flags = CspProviderFlags.UseExistingKey });
                key.PersistKeyInCsp = true; // disposing the key must not delete the container
                return certificate.CopyWithPrivateKey(new MinimalRsa(key));
            }
            catch (CryptographicException)
            {
                return certificate;
            }
        }

        /// <summary>
        /// Hands on a key's parameters without the leading zero bytes that Mono pads them to full length with: Mono's
        /// native certificate silently drops a key whose DER integers then start with needless zeros.
        /// </summary>
        private sealed class MinimalRsa : RSA
        {
            private readonly RSA key;

            internal MinimalRsa(RSA key) { this.key = key; }

            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                var p = key.ExportParameters(includePrivateParameters);
                Func<byte[], byte[]> trim = B => B == null ? null : B.SkipWhile((b, i) => b == 0 && i < B.Length - 1).ToArray();
                p.D = trim(p.D); p.P = trim(p.P); p.Q = trim(p.Q); p.DP = trim(p.DP); p.DQ = trim(p.DQ); p.InverseQ = trim(p.InverseQ);
                return p;
            }

            public override void ImportParameters(RSAParameters parameters) => key.ImportParameters(parameters);
        }

        internal static string GetKeyUsage(X509Certificate2 certificate)
        {
            var extension = certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
            return extension == null ? null : extension.KeyUsages.ToString();
        }

        internal static string GetEnhancedKeyUsage(X509Certificate2 certificate)
        {
            var extension = certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
            if (extension == null) return null;
            return string.Join(", ", extension.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>().Select(O => O.FriendlyName ?? O.Value));
        }

        /// <summary>
        /// Gives the most specific rule that applies to the cash desk: one naming the EIC, the unit and the cash desk
        /// before one naming the EIC and the unit, before one naming the EIC, before one for any EIC. A null part of
        /// a rule applies to any value.
        /// </summary>
        internal static DbCertificateRuleRecord FindProperRule(DbCertificateRuleRecord[] rules, string eic, int id_jednotky, string id_pokl)
        {
            if (rules == null) throw new ArgumentNullException("rules");

            return rules
                .Where(R => string.IsNullOrWhiteSpace(R.eic_popl) || string.Equals(R.eic_popl, eic, StringComparison.OrdinalIgnoreCase))
                .Where(R => R.id_jednotky == null || R.id_jednotky.Value == id_jednotky)
                .Where(R => string.IsNullOrWhiteSpace(R.id_pokl) || string.Equals(R.id_pokl, id_pokl, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(R => (string.IsNullOrWhiteSpace(R.eic_popl) ? 0 : 1) + (R.id_jednotky == null ? 0 : 1) + (string.IsNullOrWhiteSpace(R.id_pokl) ? 0 : 1))
                .FirstOrDefault();
        }

        /// <summary>
        /// Gives the signing certificate of the rule that applies to the cash desk, from the store.
        /// </summary>
        internal static X509Certificate2 FindProperCertificate(DbCertificateRuleRecord[] rules, string eic, int id_jednotky, string id_pokl)
        {
            var rule = FindProperRule(rules, eic, id_jednotky, id_pokl);
            if (rule == null)
                throw new UserException(string.Format(Resources.TRZBA_RULE_NOT_FOUND_0_1_2, eic, id_jednotky, id_pokl));

            var certificate = FindCertificateByThumbprint(rule.CertThumbprint);
            if (certificate == null)
                throw new UserException(string.Format(Resources.SIGNING_CERTIFICATE_NOT_FOUND_0_1, rule.CertSubject, rule.CertThumbprint));

            return certificate;
        }

        /// <summary>
        /// Tells whether a rule applies to the cash desk and whether its certificate is in the store with its private key.
        /// </summary>
        internal static CertificateRuleStatusType GetCertificateRuleStatus(DbCertificateRuleRecord[] rules, string eic, int id_jednotky, string id_pokl)
        {
            var result = new CertificateRuleStatusType();
            var rule = FindProperRule(rules, eic, id_jednotky, id_pokl);
            if (rule != null)
            {
                result.RuleExists = true;
                var certificate = FindCertificateByThumbprint(rule.CertThumbprint);
                if (certificate != null)
                {
                    result.CertificateExists = true;
                    result.CertificateHasPrivateKey = certificate.HasPrivateKey;
                    result.CertificateNotAfter = certificate.NotAfter;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the action and waits for it; when the token is cancelled meanwhile, waits at most
        /// <paramref name="waitSeconds"/> more for the action to end and throws <see cref="OperationCanceledException"/>.
        /// </summary>
        internal static void CancellableSyncScope(CancellationToken cancellationToken, Action action, int waitSeconds)
        {
            if (action == null) throw new ArgumentNullException("action");

            cancellationToken.ThrowIfCancellationRequested();
            var task = Task.Run(action);
            try
            {
                task.Wait(cancellationToken);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                task.Wait(TimeSpan.FromSeconds(waitSeconds));
                throw;
            }
            catch (AggregateException ex) when (ex.InnerExceptions.Count == 1)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
