/*
 * Describes a server product by the installed location of one fixed installer component of the
 * given product. Directory asks MsiGetComponentPath for that component's key path and returns its
 * folder with a trailing backslash. It returns null unless the component is installed on the local
 * drive.
 */
using System;
using System.IO;
using System.Text;
using Dialog;



namespace Dialog
{
	public class AmicusServer : IPCD
    {
        private string productCode;
    

        public AmicusServer(string productCode)
        {
            this.productCode = productCode;

        }

        #region IPCD Members

        public string ProductCode
        {
            get
            {
                return productCode;
            }
        }

        public string Directory
        {
            get
            {
                string updateDir;


                StringBuilder pathValue = new StringBuilder(4096);
                int pathSize = pathValue.Capacity;

                // MsiGetComponentPath returns an INSTALLSTATE, not an error code. Only
                // INSTALLSTATE_LOCAL (3) is accepted, so run-from-source (4), absent or unknown
                // states all yield null.
                int result = Win32.Msi.MsiGetComponentPath(ProductCode, "{CED3F9EE-8F47-40A1-9373-A4F9970CF0B9}", pathValue, ref pathSize);
                if (result == (int)Win32.Msi.INSTALLSTATE.INSTALLSTATE_LOCAL)
                    {
                    pathValue.Length = pathSize;
                    // The path is lower-cased first, so the returned directory is always lower
                    // case.
                    string comonentFile = pathValue.ToString().ToLower();

                    // Example: "c:\prog\bin\app.dll" becomes "c:\prog\bin\".
                    updateDir = Path.GetDirectoryName(comonentFile).TrimEnd('\\') + @"\";


                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Nekorektne nainstalovany produkt");
                    updateDir = null;
                }

                return updateDir;
            }
        }

        public ConfigType Type
        {
            get
            {
                return ConfigType.AmicusServer;
            }
            

        }

        #endregion
    }

}
