/*
 * Saves a downloaded encrypted licence for a product to a shared per-machine folder so a later
 * check can find it. The file is named after the product with a .bln extension and holds two
 * lines: the serial as Base64 of its UTF-8 bytes, then the encrypted licence text unchanged. A
 * BooleanSwitch named after the class turns on the trace message written before saving.
 */
namespace Licence
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Pomocna trida pro ukladani licenci
    /// "providery" a dalsi pomocne funkce pro licencni system
    /// </summary>
    public class LicenceHelper
    {
        /// <summary>
        /// Provede ulozeni licence.
        /// </summary>
        public static void DumpToFileEx(string product, string serial, string encryptedLicence)
        {            
            string localAppPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Dialog.Goblin");            
            string localName = product + ".bln";
            // IsAvalableNewLicence builds this same path, and it only finds the licence if both
            // build it the same way.
            string fullLocalName = localAppPath + "\\" + localName;

            try
            {
                // Only product and encryptedLicence are checked here; serial is used as given.
                if (encryptedLicence != null && product != null)
                {
                    Trace.WriteLineIf(intf.Enabled, String.Format("[{0}]|{1}|saving licence|{2}", intf.DisplayName, DateTime.Now.ToString("s"), fullLocalName));
                    // Passing false overwrites any earlier licence file for the product instead of
                    // appending to it.
                    using (StreamWriter sw = new StreamWriter(fullLocalName, false))
                    {
                        // Base64 keeps the serial on one line whatever characters it holds. The
                        // reader relies on that when it takes the first line as the serial.
                        sw.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(serial)));
                        sw.WriteLine(encryptedLicence);
                    }                    
                }
                else
                {
                    throw new InvalidOperationException("dumpToFile byl zavolan v nespravnem poradi - volani je mozne az po zavolani metody TryDownload");
                }
            }
            catch (Exception)
            {
                throw;
            }            
        }

        /// <summary>
        /// nastaveni dialog interfejsu pro trasovani
        /// </summary>
        static private BooleanSwitch intf = new System.Diagnostics.BooleanSwitch(typeof(LicenceHelper).Name, "Protokoluje rozhranni pro LicenceHelper");
    }

}
