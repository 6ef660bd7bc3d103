/*
 * Finds the X509 certificate described by an ICertificateInfoFull, first in the static
 * ExternalStore list and then in the current user's personal store. An empty HashString means
 * matching by issuer and serial number; otherwise the certificate hash is compared. Returns null
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.Xsl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Runtime.InteropServices;

using valvivex.eNeschopenka.logger;

namespace valvivex.eNeschopenka
{
  /// <summary>
  /// Další interní vylepšovací pomůcky metod TS
  /// </summary>
  [ComVisible(false)]
  public class CertStoreHelper {
    ///<summary>
    /// <para>Extrenal certifikat store. Only for internal use.</para>
    /// <para>Interní součást s plným oprávněním volání.</para>  
    /// </summary>
    [ComVisible(false)]
    public static List<X509Certificate2> ExternalStore { get; set; } = null;

    ///<summary>
    /// <para>Get certificate from store.</para>
    /// <para>Získání certifikátu z lokálního úložiště.</para>  
    /// </summary>
    public X509Certificate2 GetCertificateFromStore( ICertificateInfoFull certificateInfo ) {
      X509Certificate2 certificate = null;

      // ExternalStore is static and shared by all instances. A match there is returned as the
      // list's own object, while matches in the store below are returned as newly built copies.
      if ( ExternalStore != null) { //Pokud není certifikát, v našem úložišti, potom se hledá v certStore:
        // In this search, issuer and serial number are both compared ignoring case.
        certificate = ExternalStore.Find(X => string.IsNullOrEmpty(certificateInfo.HashString) ?
                  (string.Equals(X.Issuer, certificateInfo.Issuer, StringComparison.OrdinalIgnoreCase) && string.Equals(X.SerialNumber, certificateInfo.SerialNumber, StringComparison.OrdinalIgnoreCase)) :
                  certificateInfo.HashString.Equals(X.GetCertHashString(), StringComparison.OrdinalIgnoreCase));
        if(certificate != null) {
          return certificate;
        }
      }

      X509Store store = null;
      try {
        store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.OpenExistingOnly);

        if ( String.IsNullOrEmpty(certificateInfo.HashString)) {
          foreach (X509Certificate2 tmpCert in store.Certificates) {
            // Unlike the ExternalStore search, the issuer must match exactly, including case, and
            // only the serial number is compared upper-cased.
            if ( ( tmpCert.Issuer == certificateInfo.Issuer ) && 
                 ( tmpCert.SerialNumber.ToUpper() == certificateInfo.SerialNumber.ToUpper() ) ) {
              // The first match wins, and the loop stops there.
              certificate = new X509Certificate2(tmpCert);
              break;
            }
          }
        } else {
          foreach (X509Certificate2 tmpCert in store.Certificates) {
            if( ( tmpCert.GetCertHashString().ToUpper() == certificateInfo.HashString.ToUpper() ) ) {
              certificate = new X509Certificate2(tmpCert);
              break;
            }
          }
        }
        return certificate;
      } catch (Exception e) {
        Logger.Exception(e, false);
        // Any failure, including failure to open the store, is logged and rethrown as
        // ApplicationException with the original message appended. The finally block still closes
        // the store.
        throw new ApplicationException("Vyhledání certifikátu v úložišti podle ICertificateInfo skončilo chybou." + e.Message.ToString()); ;
      } finally {
        if(store != null) {
          store.Close();
        }
      }
    }
  }
}
