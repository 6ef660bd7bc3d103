using System.Xml;
using valvivex.update;
using Xunit;

namespace valvivex.lib.Tests
{
    /// <summary>
    /// The hotfix check compares the package list of the server with the files beside the library
    /// (here valvivex.lib.dll itself, version 1.0.0.0).
    /// </summary>
    public class ServerModuleClientUpdateTests
    {
        static XmlElement Packages(string version)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<packages><package name=\"valvivex.lib\" version=\"" + version + "\" url=\"https://127.0.0.1:1/upgrade/valvivex.lib.msi\"/>" +
                        "<package name=\"missing.module\" version=\"1.0.0.0\" url=\"https://127.0.0.1:1/upgrade/missing.msi\"/></packages>");
            return doc.DocumentElement;
        }

        [Fact]
        public void IsUpdateHotfixNeeded_ListsNewerAndMissingHotfixes_AndOlderOnlyWithDowngrade()
        {
            var updater = new ValvivexContainer().Resolve<IServerModuleClientUpdate2>();

            var newer = updater.IsUpdateHotfixNeeded("{P}", new[] { "valvivex.lib", "missing.module" }, true, Packages("2.0.0.0"), "ClientServerModule");
            Assert.Equal(2, newer.SelectNodes("hotfix").Count);
            Assert.Equal("2.0.0.0", ((XmlElement)newer.SelectSingleNode("hotfix[@name='valvivex.lib']")).GetAttribute("version"));

            Assert.Null(updater.IsUpdateHotfixNeeded("{P}", new[] { "valvivex.lib" }, true, Packages("0.9.0.0"), "ClientServerModule"));
            Assert.NotNull(updater.IsUpdateHotfixNeeded("{P}", new[] { "valvivex.lib" }, true, Packages("0.9.0.0"), "ClientServerModuleDownGrade"));
            Assert.Null(updater.IsUpdateHotfixNeeded("{P}", new[] { "valvivex.lib" }, true, Packages("1.0.0.0"), "ClientServerModuleDownGrade"));
        }
    }
}
