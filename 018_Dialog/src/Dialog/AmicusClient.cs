/*
 * Describes a client product identified by an installer product code. It reports its type and a
 * server directory derived from the product's install source. ServerDirectory asks Windows
 * Installer for the "InstallSource" property, takes the folder containing that path, steps up to
 * its parent and returns it with one trailing backslash. It returns null when the product is not
 * registered.
 */
using System;
using System.IO;
using System.Text;
using Dialog;

namespace Dialog
{
    public class AmicusClient : IAmicusClientConfig
    {
        private string productCode;


        public AmicusClient(string productCode)
        {
            this.productCode = productCode;


        }


        #region IDialogProductStatus Members

        public string ProductCode
        {
            get { return productCode; }
        }

        public string ServerDirectory
        {
            get
            {

                string serverDirectory = null;

                // 4096 characters of room. pathSize goes in as the capacity and comes back as the
                // number of characters written.
                StringBuilder pathValue = new StringBuilder(4096);
                int pathSize = pathValue.Capacity;


                int result = Win32.Msi.MsiGetProductInfo(ProductCode, "InstallSource", pathValue, ref pathSize);
                // Zero is ERROR_SUCCESS; any other code leaves serverDirectory null after the
                // trace message.
                if (result == 0)
                {
                    // Trims the builder to the length MSI reported.
                    pathValue.Length = pathSize;
                    string installSource = pathValue.ToString();//nejaky kousek setupu co obsahuje msi

                    FileInfo fi = new FileInfo(installSource);

                    DirectoryInfo installSourceDir = fi.Directory;
                    DirectoryInfo shareDirectory = installSourceDir.Parent; //pokud je to adresar - nainstalovany z verze 6.1.1.0

                    // Example: an install source of C:\a\b\c gives Directory C:\a\b, Parent C:\a,
                    // and the result "C:\a\".
                    serverDirectory = shareDirectory.FullName.TrimEnd('\\') + @"\";
                }
                else
                {
                    //informaci nenajdu v registrech
                    System.Diagnostics.Trace.WriteLine("Produkt, který chcete aktualizovat na tomto poeítaei není asi správni nainstalovaný.");
                }


                return serverDirectory;
            }
        }

        #endregion






        #region IDialogProductStatus Members


        public ConfigType Type
        {
            get { return ConfigType.AmicusClient; }
        }
        #endregion
    }


}
