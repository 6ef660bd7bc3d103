/*
 * Decides whether this is an army installation. It asks Windows Installer for the installed
 * product name of a fixed product code and looks for the army marker text in it. If that fails, it
 * falls back to the InstalledProductName appSetting.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace valvivex.interaction.Helpers
{
    using logger = valvivex.interaction.logger.Logger;
    static class Helper
    {
        #region ThisIsArmy
        [DllImport("msi", EntryPoint = "MsiGetProductInfo")]
        private static extern int MsiGetProductInfo(string szProduct, string szProperty, System.Text.StringBuilder lpValueBuf, ref int pcchValueBuf);

        internal static bool ThisIsArmy()
        {
            bool VydejArmadni = false;
            var sb = new StringBuilder(4096);
            int sbSz = sb.Capacity;

            logger.Info("InstalledProductName", new valvivex.interaction.logger.LoggerParams("ProductCode", ConfigHelper.LoadString("InstalledProductName", "")));

            var msiRes = MsiGetProductInfo("{81F07A4F-A47E-4E0F-A75D-D24BD09BB2D8}", "InstalledProductName", sb, ref sbSz);
            logger.Info("MsiGetProductInfo result", new valvivex.interaction.logger.LoggerParams("Result", msiRes));

            if (msiRes == 0)
            {
                // On success the size argument holds the number of characters copied, so the
                // builder is cut to that length.
                sb.Length = sbSz;

                if (sb.ToString().IndexOf("Armáda") != -1)
                {
                    VydejArmadni = true;
                }
            }

            // Either source is enough: the product name only has to contain the marker, while the
            // appSetting must equal it exactly.
            return VydejArmadni || (ConfigHelper.LoadString("InstalledProductName", "") == "Armáda");
        }
        #endregion ThisIsArmy

    }
}
