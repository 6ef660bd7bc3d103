using System.Xml;

namespace valvivex.update
{
    /// <summary>
    /// Checks the hotfixes a product needs against the package list of the application server, and installs them.
    /// </summary>
    public interface IServerModuleClientUpdate
    {
        XmlElement IsUpdateHotfixNeeded(string productCode, string[] hotfixNames, bool checkVersions, XmlElement webPackages);

        string PerformUpdateHotfix(XmlElement hotfixResult);
    }
}
