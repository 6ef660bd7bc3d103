using System.Reflection;
using System.Xml;
using Xunit;

namespace valvivex.interaction.Tests
{
    public class ComStarterTests
    {
        [Fact]
        public void Disposing_one_of_two_starters_leaves_the_other_one_working()
        {
            var module = Server.Module();
            var other = new ComStarter();
            other.Dispose();

            var doc = new XmlDocument();
            doc.LoadXml(Server.InitializeDoc);
            module.Initialize(doc.DocumentElement);
            Assert.Equal("https://127.0.0.1:18442/", ComStarter.Core.ServerUrl);
        }

        [Fact]
        public void OneToMany_without_any_token_gives_the_user_and_password()
        {
            // No token in the input and none from the host (ComStarter caches the host's token once fetched).
            ComStarter.TokenService = null;
            typeof(ComStarter).GetField("_token", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Server.Module().OneToManyStr("<OneToMany><SuklCode>0012345</SuklCode></OneToMany>", out string storage);
            var xml = new XmlDocument();
            xml.LoadXml(storage);
            Assert.Null(xml.SelectSingleNode("//add[key='token']"));
            Assert.Equal("ais_client", xml.SelectSingleNode("//add[key='user']/value").InnerText);
            Assert.NotNull(xml.SelectSingleNode("//add[key='password']/value"));
        }
    }
}
