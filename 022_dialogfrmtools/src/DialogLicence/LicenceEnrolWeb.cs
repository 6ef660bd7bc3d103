/*
 * Downloads an encrypted licence over HTTP for a product, serial number and key, and keeps it in
 * fields with the product and serial so later calls can save or apply it. TryDownload must
 * therefore run first. DumpToFile and both FetchLicence overloads only pass the stored values on
 * to LicenceHelper and LicenceTools, and the licence field is null until a download succeeds. The
 * class is exposed to COM through IDispatch only, so scripts call it by name.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using Licence;

// --------------------------------------------------------------------
// Třída určená pro volání z VBScriptu
// --------------------------------------------------------------------
namespace DialogLicence
{
    [Guid("8EA62DD0-BABA-4DB3-A9BF-968B2C9F111B")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]// definuje atribut 'oleautomation' v souboru TLB
    public class LicenceEnrolWeb
    {
        /// <summary>
        /// TryDownload už stáhnul licenci do stringu, který je v této proměnné
        /// </summary>
        private string encryptedLicence;

        private string product;
        private string serial;

        public void DumpToFile()
        {
            LicenceHelper.DumpToFileEx(product, serial, encryptedLicence);
        }

        /// <summary>
        /// převod původní licence proti nově stáhnuté
        /// </summary>
        public void FetchLicence(Stream oldLicence, Stream newLicence)
        {
            LicenceTools.FetchEx(encryptedLicence, oldLicence, newLicence);
        }
        public void FetchLicence(IStream oldLicence, IStream newLicence)
        {
            LicenceTools.FetchEx(encryptedLicence, oldLicence, newLicence);
        }
        /// <summary>
        /// Stažení licence pomocí údajů které jsou v parametrech a uložení do proměnné encryptedLicence
        /// </summary>
        public bool TryDownload(string product, string serial, string key)
        {
            if (product == null)
                throw new ArgumentException("nebyl zadan nazev productu");
            if (serial == null)
                throw new ArgumentException("nebylo zadano seriove cislo licence");
            if (key == null)
                throw new ArgumentException("nebyl zadan licencni klic");

            // Product and serial are stored before the download, so they stay set even if the
            // download then fails or finds no licence.
            this.serial = serial;
            this.product = product;

            bool ret = false;
            try
            {
                WebClient clnt = new WebClient();
                // The serial and key serve as user name and password for the web server.
                clnt.Credentials = new NetworkCredential(serial, key);

                // The address comes from the webLicenceUrl app setting, with a built-in default
                // when that setting is missing or blank.
                string url = ConfigurationManager.AppSettings["webLicenceUrl"];
                if (string.IsNullOrWhiteSpace(url))
                    url = "http://www.licence-server.example/licence/licence.php";

                string proxy = ConfigurationManager.AppSettings["proxy"];
                // A missing, blank or "0" proxy setting sets Proxy to null, so the request goes
                // out directly; any other value uses the system default proxy.
                if (string.IsNullOrWhiteSpace(proxy) || "0".Equals(proxy))
                    clnt.Proxy = null; // neautomatická konfigurace, brát nastavení z default
                else
                    clnt.Proxy = WebRequest.DefaultWebProxy;

                byte[] data = clnt.DownloadData(url);
                XmlDocument encryptedXml = new XmlDocument();
                // With no resolver, the document does not fetch external resources that the
                // response references.
                encryptedXml.XmlResolver = null;
                using (Stream stm = new MemoryStream(data))
                {
                    encryptedXml.Load(stm);
                    // Only the text directly inside a root EncryptedLicence element is taken. If
                    // that text is absent or empty the result is null and TryDownload returns
                    // false, while network and XML errors propagate to the caller.
                    XmlNode elem = encryptedXml.SelectSingleNode("EncryptedLicence/text()");
                    this.encryptedLicence = elem == null ? null : elem.Value;
                }

                ret = this.encryptedLicence != null;
            }
            catch (Exception)
            {
                throw;
            }
            return ret;
        }
    }
}
