/*
 * Maps facts about the local installation to a server host and port. One method asks Windows
 * Installer whether the first of two product codes is installed. Another turns a network type
 * number into a host name, using a fixed value, a proxy configuration file or COM registration
 * under HKEY_CLASSES_ROOT. The port is a fixed string.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace raldezo.PCDR
{
    public class PcdrProductFamilyResolver
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(PcdrProductFamilyResolver).Name.ToLowerInvariant(), string.Concat("Protokoluje rozhranni ", typeof(PcdrProductFamilyResolver).ToString()), "1");

        /// <summary>
        /// Mirrors the Windows Installer INSTALLSTATE values returned by MsiQueryProductState.
        /// ADVERTISED and REMOVED share the value 1, so a case label for one also matches the
        /// other.
        /// </summary>
        private enum INSTALLSTATE : int
        {
            INSTALLSTATE_NOTUSED = -7,

            INSTALLSTATE_BADCONFIG = -6,

            INSTALLSTATE_INCOMPLETE = -5,

            INSTALLSTATE_SOURCEABSENT = -4,

            INSTALLSTATE_MOREDATA = -3,

            INSTALLSTATE_INVALIDARG = -2,

            INSTALLSTATE_UNKNOWN = -1,

            INSTALLSTATE_BROKEN = 0,

            INSTALLSTATE_ADVERTISED = 1,

            INSTALLSTATE_REMOVED = 1,

            INSTALLSTATE_ABSENT = 2,

            INSTALLSTATE_LOCAL = 3,

            INSTALLSTATE_SOURCE = 4,

            INSTALLSTATE_DEFAULT = 5
        };

        [DllImport("msi.dll")]
        static extern int MsiQueryProductState(string szProduct);


        /// <summary>
        /// Returns the first product code when its state is advertised (1), local (3) or default
        /// (5). For any other state, including unknown (-1), it returns the second code without
        /// querying it.
        /// </summary>
        public static string ResolvePcDoktorProductInstalled()
        {
            //  nalezena pcdoktor
            string pcdoktorProductId = "{81F07A4F-A47E-4E0F-A75D-D24BD09BB2D8}";

            int neConsoleMsiProductState = MsiQueryProductState(pcdoktorProductId);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|PC DOKTOR state|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), neConsoleMsiProductState));

            INSTALLSTATE neConsoleMsiProductInstallState = (INSTALLSTATE) neConsoleMsiProductState;

            switch (neConsoleMsiProductInstallState)
            {
                case INSTALLSTATE.INSTALLSTATE_ADVERTISED:
                case INSTALLSTATE.INSTALLSTATE_LOCAL:
                case INSTALLSTATE.INSTALLSTATE_DEFAULT:
                    break;

                default:
                    pcdoktorProductId = "{DAE0BCBC-03F9-4D57-B35D-3EB401D9C551}";
                    break;
            }

            return pcdoktorProductId;
        }


        public static string ResolveServerName(int netType)
        {
            string serverName = null;

            switch (netType)
            {
                case 0:
                    //  soubory a data i RPC pouze na lokálním stroji
                    serverName = "localhost";
                    break;

                // Network type 1 takes the host from the SERVER key of the M.Command section of
                // doktorproxy.mco in the Windows system directory, as returned by
                // IniFile.GetValue.
                case 1:
                    IniFile cfgDoktorProxyMco = new IniFile(Environment.SystemDirectory.TrimEnd('\\') + @"\doktorproxy.mco");
                    serverName = cfgDoktorProxyMco.GetValue("M.Command", "SERVER");
                    break;

                // For network type 2, a LocalServer32 entry for the class means the COM server is
                // registered on this machine, so the host is localhost. Otherwise the
                // RemoteServerName under its AppID, when present, names the remote host. With
                // neither, and for any network type other than 0, 1 or 2, the result is null.
                case 2:
                    //  HKEY_CLASSES_ROOT
                    using (RegistryKey appIdKey = Registry.ClassesRoot.OpenSubKey(@"AppID\{C6F764F2-B3B9-11D3-A549-444553540000}", writable: false))
                    {
                        using (RegistryKey localServer32Key = Registry.ClassesRoot.OpenSubKey(@"CLSID\{C6F764F2-B3B9-11D3-A549-444553540000}\LocalServer32", writable: false))
                        {
                            if (localServer32Key == null)
                            {
                                string appIdRemoteServerName = appIdKey == null ? null : (string) appIdKey.GetValue("RemoteServerName");
                                if (appIdRemoteServerName != null)
                                {
                                    serverName = appIdRemoteServerName;
                                }
                            }
                            else
                            {
                                serverName = "localhost";
                            }
                        }
                    }
                    break;
            }

            return serverName;
        }

        /// <summary>
        /// Same port as the one fixed in the URL built by ComWsClient.Connect.
        /// </summary>
        public static string ResolveServerPort()
        {
            return "12343";
        }
    }
}
