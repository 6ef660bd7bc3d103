/*
 * Finds an X509 certificate described by an ICertificateInfo. When HashString is set it matches by
 * thumbprint, and otherwise by issuer plus serial number. Both methods first search the static
 * ExternalStore list and return that list's own instance on a hit. Otherwise they scan
 * current-user Windows stores and return a new X509Certificate2 built from the match, or null when
 * nothing matches. GetCertificateFromStore searches the personal store, while
 * GetNonPersonalCertificateFromStore tries the intermediate authority store and then the root
 * store. Store failures are traced and rethrown as ApplicationException carrying only the original
 * message text.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using valvivex.HttpServiceInterface;
using System.Runtime.InteropServices;
using valvivex.HttpServiceHelpers;

namespace valvivex.HttpServiceTools
{

    [ComVisible(false)]
    public class CertStore
    {

        /// <summary>
        /// Static, so one list is shared by every CertStore instance and thread; when it is set it
        /// is searched before any Windows store, and null skips it.
        /// </summary>
        public static List<X509Certificate2> ExternalStore { get; set; }

        public X509Certificate2 GetCertificateFromStore(ICertificateInfo certificateInfo)
        {
            X509Certificate2 cert = null;
            if (ExternalStore != null)
            {
                // With a non-empty HashString only the thumbprint is compared, ignoring case, so
                // "ab12..." matches "AB12..."; otherwise issuer and serial number must both match,
                // each ignoring case, and the first matching item wins.
                cert = ExternalStore.Find(X => certificateInfo.HashString.IsNotNullOrEmpty() ? certificateInfo.HashString.Equals(X.GetCertHashString(), StringComparison.OrdinalIgnoreCase) : string.Equals(X.Issuer, certificateInfo.Issuer, StringComparison.OrdinalIgnoreCase) && string.Equals(X.SerialNumber, certificateInfo.SerialNumber, StringComparison.OrdinalIgnoreCase));
                if (cert != null)
                {
                    // The list's own object is returned, not a copy, unlike the store branch
                    // below.
                    return cert;
                }
            }

            // Declared outside the try so that finally can close it even when Open throws.
            X509Store certStore = null;
            try
            {
                TraceHelper.WriteLine(this, "+", "GetCertificateFromStore");
                // Only the current user's personal certificates are searched; the machine-wide
                // store is not.
                certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // OpenExistingOnly makes Open throw when the store does not exist, which lands in
                // the catch below.
                certStore.Open(OpenFlags.OpenExistingOnly);
                if (certificateInfo.HashString.IsNullOrEmpty())
                {
                    TraceHelper.WriteLine(this, "", "GetCertificateFromStore", "issuer + serial");
                    foreach (X509Certificate2 c in certStore.Certificates)
                    {
                        // Issuer is compared exactly, including case, while the serial number is
                        // upper-cased on both sides; a null SerialNumber in certificateInfo throws
                        // here and is wrapped by the catch.
                        if (c.Issuer == certificateInfo.Issuer && c.SerialNumber.ToUpper() == certificateInfo.SerialNumber.ToUpper())
                        {
                            // The copy lets the returned certificate outlive the store, which is
                            // closed in finally.
                            cert = new X509Certificate2(c);
                            break;
                        }
                    }
                }
                else
                {
                    TraceHelper.WriteLine(this, "", "GetCertificateFromStore", "hash");
                    foreach (X509Certificate2 c in certStore.Certificates)
                    {
                        // Both thumbprints are upper-cased, so hex text in either case matches.
                        if (c.GetCertHashString().ToUpper() == certificateInfo.HashString.ToUpper())
                        {
                            cert = new X509Certificate2(c);
                            break;
                        }
                    }
                }
                TraceHelper.WriteLine(this, "-", "GetCertificateFromStore", "hash");
                // Null when no certificate in the store matched.
                return cert;
            }
            catch (Exception e)
            {
                TraceHelper.WriteLine(this, "x", "GetCertificateFromStore", e);
                // The original exception is not attached as InnerException; only its Message is
                // appended, with no separator, to the fixed text.
                throw new ApplicationException("Vyhledání certifikátu v úložišti podle ICertificateInfo skončilo chybou." + e.Message.ToString());
            }
            finally
            {
                if (certStore != null)
                {
                    // Runs on a match, on no match and on failure alike.
                    certStore.Close();
                }
            }
        }

        /// <summary>
        /// Uses the same lookup rules as GetCertificateFromStore but outside the personal store:
        /// the intermediate authority store is tried first, and the root store only when that finds
        /// nothing.
        /// </summary>
        public X509Certificate2 GetNonPersonalCertificateFromStore(ICertificateInfo certificateInfo)
        {
            X509Certificate2 cert = null;
            if (ExternalStore != null)
            {
                cert = ExternalStore.Find(X => certificateInfo.HashString.IsNotNullOrEmpty() ? certificateInfo.HashString.Equals(X.GetCertHashString(), StringComparison.OrdinalIgnoreCase) : string.Equals(X.Issuer, certificateInfo.Issuer, StringComparison.OrdinalIgnoreCase) && string.Equals(X.SerialNumber, certificateInfo.SerialNumber, StringComparison.OrdinalIgnoreCase));
                if (cert != null)
                {
                    return cert;
                }
            }

            X509Store certStore = null;
            // Second store handle, opened only when the first store has no match; finally closes
            // both handles.
            X509Store certStore2 = null;
            try
            {
                TraceHelper.WriteLine(this, "+", "GetNonPersonalCertificateFromStore");
                certStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
                certStore.Open(OpenFlags.OpenExistingOnly);
                if (certificateInfo.HashString.IsNullOrEmpty())
                {
                    TraceHelper.WriteLine(this, "", "GetNonPersonalCertificateFromStore", "Store CertificateAuthority, issuer + serial");
                    foreach (X509Certificate2 currentCert in certStore.Certificates)
                    {
                        if (currentCert.Issuer == certificateInfo.Issuer && currentCert.SerialNumber.ToUpper() == certificateInfo.SerialNumber.ToUpper())
                        {
                            cert = new X509Certificate2(currentCert);
                            break;
                        }
                    }
                }
                else
                {
                    TraceHelper.WriteLine(this, "", "GetNonPersonalCertificateFromStore", "Store CertificateAuthority, hash");
                    foreach (X509Certificate2 currentCert in certStore.Certificates)
                    {
                        if (currentCert.GetCertHashString().ToUpper() == certificateInfo.HashString.ToUpper())
                        {
                            cert = new X509Certificate2(currentCert);
                            break;
                        }
                    }
                }
                // Root is searched only after CertificateAuthority fails, so a certificate present
                // in both stores is returned from CertificateAuthority.
                if (cert == null)
                {
                    certStore2 = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                    certStore2.Open(OpenFlags.OpenExistingOnly);
                    if (certificateInfo.HashString.IsNullOrEmpty())
                    {
                        TraceHelper.WriteLine(this, "", "GetNonPersonalCertificateFromStore", "Store Root, issuer + serial");
                        foreach (X509Certificate2 currentCert2 in certStore2.Certificates)
                        {
                            if (currentCert2.Issuer == certificateInfo.Issuer && currentCert2.SerialNumber.ToUpper() == certificateInfo.SerialNumber.ToUpper())
                            {
                                cert = new X509Certificate2(currentCert2);
                                break;
                            }
                        }
                    }
                    else
                    {
                        TraceHelper.WriteLine(this, "", "GetNonPersonalCertificateFromStore", "Store Root, hash");
                        foreach (X509Certificate2 currentCert2 in certStore2.Certificates)
                        {
                            if (currentCert2.GetCertHashString().ToUpper() == certificateInfo.HashString.ToUpper())
                            {
                                cert = new X509Certificate2(currentCert2);
                                break;
                            }
                        }
                    }
                }
                TraceHelper.WriteLine(this, "-", "GetNonPersonalCertificateFromStore");
                return cert;
            }
            catch (Exception e)
            {
                TraceHelper.WriteLine(this, "x", "GetNonPersonalCertificateFromStore", e);
                throw new ApplicationException("Vyhledání certifikátu v úložišti podle ICertificateInfo skončilo chybou." + e.Message.ToString());
            }
            finally
            {
                if (certStore != null)
                {
                    certStore.Close();
                }
                // certStore2 stays null when the first store matched or when opening the first
                // store threw.
                if (certStore2 != null)
                {
                    certStore2.Close();
                }
            }
        }
    }
}
