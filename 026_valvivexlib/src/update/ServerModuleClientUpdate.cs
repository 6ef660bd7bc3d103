/*
 * The hotfix check and download against the application server. The package list is the XML that
 * https://server:port/upgrade/upgradelocal.php (or upgrade.php) returns:
 *   <packages><package name="hotfix" version="1.2.3.4" url="https://.../file"/>...</packages>
 * A hotfix is needed when its package has another version than the file "<name>.dll" (or .exe) beside
 * this library: a newer one always, an older one only with the strategy "ClientServerModuleDownGrade".
 * The result lists the needed hotfixes as <hotfixes product="..."><hotfix name version url/></hotfixes>,
 * or is null. PerformUpdateHotfix downloads them into the temporary folder valvivex.update and starts
 * an installer (.exe, or .msi through msiexec with the UI level SetUiLevelToXml put in the result),
 * returning its process id ("" when none was started).
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

namespace valvivex.update
{
    public class ServerModuleClientUpdate : IServerModuleClientUpdate2
    {
        const string DowngradeStrategy = "ClientServerModuleDownGrade";

        public XmlElement GetWebRequest(string serverName, string serverPort, string serial, string licence, bool local, XmlElement manifest)
        {
            string url = string.Format("https://{0}:{1}/upgrade/{2}", serverName, serverPort, local ? "upgradelocal.php" : "upgrade.php");
            var doc = new XmlDocument { XmlResolver = null };
            using (var stream = new MemoryStream(WebPackages.rawWebRequest(url, serial, licence)))
                doc.Load(stream);
            return doc.DocumentElement;
        }

        public XmlElement IsUpdateHotfixNeeded(string productCode, string[] hotfixNames, bool checkVersions, XmlElement webPackages)
        {
            return IsUpdateHotfixNeeded(productCode, hotfixNames, checkVersions, webPackages, null);
        }

        public XmlElement IsUpdateHotfixNeeded(string productCode, string[] hotfixNames, bool checkVersions, XmlElement webPackages, string strategy)
        {
            if (webPackages == null || hotfixNames == null)
                return null;
            var result = new XmlDocument();
            var root = result.CreateElement("hotfixes");
            root.SetAttribute("product", productCode ?? string.Empty);
            result.AppendChild(root);
            foreach (var name in hotfixNames.Where(n => !string.IsNullOrWhiteSpace(n)))
            {
                var package = webPackages.SelectNodes("//package").Cast<XmlElement>()
                    .FirstOrDefault(p => string.Equals(p.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase));
                if (package == null || !Version.TryParse(package.GetAttribute("version"), out Version offered))
                    continue;
                var installed = InstalledVersion(name);
                bool needed = installed == null
                    || (checkVersions && (offered > installed || (offered < installed && strategy == DowngradeStrategy)));
                if (!needed)
                    continue;
                var hotfix = result.CreateElement("hotfix");
                hotfix.SetAttribute("name", name);
                hotfix.SetAttribute("version", offered.ToString());
                hotfix.SetAttribute("url", package.GetAttribute("url"));
                if (installed != null)
                    hotfix.SetAttribute("installed", installed.ToString());
                root.AppendChild(hotfix);
            }
            return root.HasChildNodes ? root : null;
        }

        public void SetUiLevelToXml(XmlElement hotfixResult, string uiLevel)
        {
            hotfixResult?.SetAttribute("uiLevel", uiLevel);
        }

        public string PerformUpdateHotfix(XmlElement hotfixResult)
        {
            if (hotfixResult == null)
                return string.Empty;
            string folder = Path.Combine(Path.GetTempPath(), "valvivex.update");
            Directory.CreateDirectory(folder);
            string pid = string.Empty;
            foreach (XmlElement hotfix in hotfixResult.SelectNodes("//hotfix"))
            {
                var url = hotfix.GetAttribute("url");
                if (string.IsNullOrEmpty(url))
                    continue;
                string file = Path.Combine(folder, Path.GetFileName(new Uri(url).LocalPath));
                File.WriteAllBytes(file, WebPackages.rawWebRequest(url, null, null));
                string extension = Path.GetExtension(file).ToLowerInvariant();
                Process process = null;
                if (extension == ".exe")
                    process = Process.Start(file);
                else if (extension == ".msi")
                    process = Process.Start("msiexec", "/i \"" + file + "\"" + MsiUiSwitch(hotfixResult.GetAttribute("uiLevel")));
                if (process != null)
                    pid = process.Id.ToString();
            }
            return pid;
        }

        static string MsiUiSwitch(string uiLevel)
        {
            switch (uiLevel)
            {
                case "2": return " /qn";
                case "3": return " /qb";
                case "4": return " /qr";
                case "5": return " /qf";
                default: return string.Empty;
            }
        }

        static Version InstalledVersion(string name)
        {
            string dir = Path.GetDirectoryName(typeof(ServerModuleClientUpdate).Assembly.Location);
            foreach (var extension in new[] { ".dll", ".exe" })
            {
                string file = Path.Combine(dir, name + extension);
                if (!File.Exists(file))
                    continue;
                var info = FileVersionInfo.GetVersionInfo(file);
                if (Version.TryParse(info.FileVersion, out Version version))
                    return version;
            }
            return null;
        }
    }
}
