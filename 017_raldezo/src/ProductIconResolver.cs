/*
 * Works out which product name to show and which icon goes with it. GenerateProductName uses the
 * given AIS type, and when that is blank it guesses from the name of the running executable. One
 * particular type is refined further through a registry setting that chooses between two variants.
 * GetIcon then maps the resulting name to an embedded icon resource, using a default icon for
 * unknown names.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Win32;

namespace raldezo
{
    public class ProductIconResolver
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ProductIconResolver).Name.ToLowerInvariant(),
            @"Protokoluje rozhranni " + typeof(ProductIconResolver).ToString(), "1");

        public static string GenerateProductName(string aisType)
        {
            string _product;

            if (string.IsNullOrWhiteSpace(aisType))
            {
                try
                {
                    // Matching uses the executable's file name without its last extension,
                    // lower-cased. For example, "Dent32.exe" gives "dent32", and
                    // "msmws002.dll.exe" gives "msmws002.dll", which is why both spellings are
                    // listed.
                    switch (
                        System.IO.Path.GetFileNameWithoutExtension(
                            Process.GetCurrentProcess().MainModule.FileName).ToLowerInvariant()
                     )
                    {
                        case "amicus":
                            _product = "AMICUS";
                            break;
                        case "dent32":
                            _product = "DENTIST";
                            break;
                        case "msmws002":
                        case "msmws002.dll":
                            _product = GetPcDoktorVariant();
                            break;
                        default:
                            _product = "MEDICALNET";
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure reading the process's main module, such as access being denied,
                    // falls back to the same name an unknown executable gets.
                    Trace.WriteLine(ex.ToString());
                    _product = "MEDICALNET";
                }
            }
            else if (aisType == "PCDOKTOR")
            {
                // Only this exact, case-sensitive value is refined through the registry; any other
                // non-blank value is returned unchanged.
                _product = GetPcDoktorVariant();
            }
            else
            {
                _product = aisType;
            }

            Trace.WriteLineIf(ProductIconResolver.ssIntf.Enabled,
                                                string.Format("[{0}]|-{1}|{2}|{3}",
                                                        ProductIconResolver.ssIntf.DisplayName,
                                                        "Product.get",
                                                        DateTime.Now.ToString("o"),
                                                        _product
                                                     )
                                                    );

            return _product;
        }

        public static Icon GetIcon(string productname)
        {
            Icon _productIcon = null;


            // The match ignores case because of ToUpper, which uses the current culture; a null
            // name throws here.
            switch (productname.ToUpper())
            {
                case "PCDOKTOR":
                    _productIcon = Properties.Resources.pcdoktor;
                    break;
                case "PCDENT":
                    _productIcon = Properties.Resources.pcdent;
                    break;
                case "AMICUS":
                    _productIcon = Properties.Resources.amicus;
                    break;
                case "DENTIST":
                    _productIcon = Properties.Resources.dentist;
                    break;
                case "MEDICALNET":
                    _productIcon = Properties.Resources.medicalnet;
                    break;
                default:
                    // Unknown names get the same icon as the first case.
                    _productIcon = Properties.Resources.pcdoktor;
                    break;
            }

            return _productIcon;
        }

        private static string GetPcDoktorVariant()
        {
            string _product;

            // The key is opened read-only. If the key is missing, the variant stays null and the
            // default name is returned.
            using (RegistryKey rkSetupSettings =
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SOLNENIX LTD.\PC DOKTOR\SetupSettings", false))
            {
                var pcdVariant = default(string);
                if (rkSetupSettings != null)
                {
                    // If this value is stored as something other than a string, the cast throws.
                    pcdVariant = (string)rkSetupSettings.GetValue("ProductVariant");
                }

                // Only this exact string selects the alternative name; any other value, or no
                // value, gives the default name.
                if (pcdVariant == "PC DENT")
                {
                    _product = "PCDENT";
                }
                else
                {
                    _product = "PCDOKTOR";
                }
            }

            return _product;
        }
    }
}
