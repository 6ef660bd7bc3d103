using System.Xml;

namespace valvivex.update
{
    /// <summary>
    /// Also fetches the package list itself and takes an upgrade strategy.
    /// </summary>
    public interface IServerModuleClientUpdate2 : IServerModuleClientUpdate
    {
        XmlElement GetWebRequest(string serverName, string serverPort, string serial, string licence, bool local, XmlElement manifest);

        XmlElement IsUpdateHotfixNeeded(string productCode, string[] hotfixNames, bool checkVersions, XmlElement webPackages, string strategy);

        /// <summary>
        /// Sets how much of the installer the user sees (Windows Installer UI level: 2 none, 3 basic, 4 reduced, 5 full).
        /// </summary>
        void SetUiLevelToXml(XmlElement hotfixResult, string uiLevel);
    }
}
