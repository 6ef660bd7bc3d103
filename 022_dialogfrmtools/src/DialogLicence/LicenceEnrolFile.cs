/*
 * Exposes licence renewal to COM clients through a dispatch interface, with a Stream overload for
 * .NET callers only. IsAvalableNewLicence must run first. It reads the product's .bln file from
 * the shared application data folder and keeps the encrypted licence in a field only when the
 * stored serial matches the one given. FetchLicence then passes that field to
 * LicenceTools.FetchEx, which throws if no licence was kept.
 */
namespace DialogLicence
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text;
    using Licence;

    /// <summary>
    /// wrapper pro vyzkouseni technologie decoderu a enrola a ocekava ze licence jsou ulozeny v %programdata%/dialog.goblin/[produkt].bln
    /// </summary>
    [
    ClassInterface(ClassInterfaceType.AutoDispatch),
    Guid("FE3FDCB0-FB55-4FF1-BDFF-2E64767B683A")
    ]
    [ComVisible(true)]
    public class LicenceEnrolFile
    {
        /// <summary>
        /// Set by IsAvalableNewLicence and read by both FetchLicence overloads. It is cleared when
        /// the stored serial does not match.
        /// </summary>
        private string encryptedLicence;

        #region .net rozhraní
        /// <summary>
        /// Hidden from COM, so COM clients only see the IStream overload.
        /// </summary>
        [ComVisible(false)]
        public void FetchLicence(Stream oldLicence, Stream newLicence)
        {
            LicenceTools.FetchEx(this.encryptedLicence, oldLicence, newLicence);
        }
        #endregion

        #region com rozhraní
        public void FetchLicence(IStream oldLicence, IStream newLicence)
        {
            LicenceTools.FetchEx(this.encryptedLicence, oldLicence, newLicence);
        }
        #endregion

        public bool IsAvalableNewLicence(string product, string serial)
        {
            Trace.WriteLine("spoustim IsAvalableNewLicence");
            if (product == null)
                throw new System.ArgumentException("nebyl zadan nazev productu ");
            if (serial == null)
                throw new System.ArgumentException("nebylo zadano seriove cislo licence");

            bool ret = false;

            try
            {
                string localAppPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Dialog.Goblin");
                string localName = product + ".bln";
                string fullLocalName = localAppPath + "\\" + localName;
                if (File.Exists(fullLocalName))
                {
                    string serialNumber = null;

                    // Reads the two lines written by DumpToFileEx: first the Base64 serial, then
                    // the encrypted licence.
                    using (StreamReader licenceFile = new StreamReader(fullLocalName))
                    {
                        serialNumber = licenceFile.ReadLine();
                        encryptedLicence = licenceFile.ReadLine();
                    }
                    // An empty file gives a null first line, and FromBase64String then throws
                    // ArgumentNullException, which propagates to the caller.
                    string decodedSerial = Encoding.UTF8.GetString(Convert.FromBase64String(serialNumber));
                   
                    // This is an exact ordinal string comparison. A stored serial 12345 matches
                    // only 12345, not 012345 or 12345 with a trailing space.
                    if (decodedSerial == serial)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                        // Clearing the field makes a later FetchLicence throw instead of
                        // decrypting a licence stored for another serial.
                        encryptedLicence = null;
                    }
                }
                Trace.WriteLine("konec IsAvalableNewLicence vysl: " + ret.ToString());
            }
            catch (Exception)
            {                
                throw;
            }
            return ret;
        }
    }
}
