/*
 * Works out which server name to use by reading settings that an installed product keeps on this
 * machine. For one AIS type, ResolveServerName reads the install folder from the 32-bit HKLM
 * registry view. It then loads the ini file in that folder through MTini into an MTree, takes the
 * network type from it, and hands that number to PcdrProductFamilyResolver.ResolveServerName.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace raldezo.PCDR
{
    public class PcdrProductDeployHelper
    {
        /// <summary>
        /// Trace switch named after the class in lower case; its default "1" enables logging unless
        /// configuration overrides it.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(PcdrProductDeployHelper).Name.ToLowerInvariant(), string.Concat("Protokoluje rozhranni ", typeof(PcdrProductDeployHelper).ToString()), "1");

        public PcdrProductDeployHelper()
        {

        }

        public static string GetPcDoktorApplicationPath()
        {

            string applicationPath = null;

            RegistryKey localMachineRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (localMachineRegistryKey != null)
            {
                using (RegistryKey setupKey = localMachineRegistryKey.OpenSubKey(@"SOFTWARE\SOLNENIX LTD.\PC DOKTOR\SetupSettings", writable: false))
                {
                    if (setupKey != null)
                    {
                        // A missing or non-string value gives null. A non-blank path is normalized
                        // to end in exactly one backslash, e.g. C:\App\\ becomes C:\App\.
                        string setupApplicationPath = setupKey.GetValue("ApplicationPath") as string;
                        applicationPath = setupApplicationPath;
                        if (!string.IsNullOrWhiteSpace(setupApplicationPath))
                        {
                            applicationPath = setupApplicationPath.TrimEnd('\\') + "\\";
                        }
                    }
                }
            }
            return applicationPath;
        }

        public static int? GetPcDoktorNetType()
        {
            int? netType = null;

            string pcdoktorPath = GetPcDoktorApplicationPath();
            if (!string.IsNullOrWhiteSpace(pcdoktorPath))
            {
                string doktorIniPath = Path.Combine(pcdoktorPath, "doktor.ini");
                netType = ReadPcDoktorNetTypeFromDoktorIni(doktorIniPath);
            }

            return netType;
        }

        public static string ResolveServerName(string aistype, string defaultServer)
        {
            string serverName = defaultServer;
            // The comparison is ordinal and case-sensitive; other types keep defaultServer. Once a
            // network type is found, the resolver's result replaces the default even when it is
            // null, e.g. for network type 3.
            if ("PCDOKTOR".Equals(aistype))
            {
                int? netType = GetPcDoktorNetType();
                if (netType != null)
                {
                    serverName = PcdrProductFamilyResolver.ResolveServerName(netType.Value);
                }
            }

            return serverName;
        }

        private static int? ReadPcDoktorNetTypeFromDoktorIni(string doktorIniPath)
        {
            int? netType = null;

            string ERR = null;

            MTree treeResult = new MTree();
            // A missing file (-1) just leaves the network type unknown; any other negative code
            // becomes an ApplicationException carrying ERR.
            int ret = MTini.GET(ref ERR, "PC DOKTOR", treeResult, doktorIniPath);
            if (ret < 0 && ret != -1)
            {
                throw new ApplicationException($"Nekonzistentní konfigurace: konfigurace ini souboru {doktorIniPath} obsahuje chybu. {ERR}");
            }

            if (ret >= 0)
            {
                string versionText = treeResult.GET("VERSION");
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("versionText|{0}", versionText));

                int version;
                if (versionText != null)
                {
                    // A missing VERSION counts as 0, while a present but non-numeric one makes
                    // int.Parse throw. NETTYPE is read only for version 2 or later, and a
                    // non-numeric NETTYPE leaves the result null.
                    version = int.Parse(versionText.Trim());
                }
                else
                {
                    version = 0;
                }
                if (version >= 2)
                {
                    string nettypeIni = treeResult.GET("NETTYPE");
                    Trace.WriteLineIf(ssIntf.Enabled, string.Format("nettypeIni|{0}", nettypeIni));

                    int netTypeIni;
                    if (nettypeIni != null && int.TryParse(nettypeIni, out netTypeIni))
                    {
                        netType = netTypeIni;
                    }
                }
            }

            return netType;
        }
    }
}
