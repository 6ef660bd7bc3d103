using System;
using Microsoft.Win32;
using valvivex.lib;

namespace valvivex.update
{
    /// <summary>
    /// Finds installed products by their display name among the installed programs (the Uninstall keys
    /// of the registry): the product code is the name of the key, the version its DisplayVersion.
    /// </summary>
    public class ValvivexUpdateConnector : IValvivexUpdateConnector
    {
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public string GetProductCodeByProductName(string productName)
        {
            return Find(productName, out string version);
        }

        internal static string FindVersion(string productName)
        {
            Find(productName, out string version);
            return version;
        }

        static string Find(string productName, out string version)
        {
            version = null;
            if (string.IsNullOrWhiteSpace(productName))
                return null;
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                try
                {
                    using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                    using (var uninstall = machine.OpenSubKey(UninstallKey))
                    {
                        if (uninstall == null)
                            continue;
                        foreach (var code in uninstall.GetSubKeyNames())
                        {
                            using (var product = uninstall.OpenSubKey(code))
                            {
                                if (string.Equals(product?.GetValue("DisplayName") as string, productName, StringComparison.OrdinalIgnoreCase))
                                {
                                    version = product.GetValue("DisplayVersion") as string;
                                    return code;
                                }
                            }
                        }
                    }
                }
                catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is PlatformNotSupportedException)
                {
                }
            }
            return null;
        }
    }
}
