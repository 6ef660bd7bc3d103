using System;
using System.Xml;
using valvivex.lib.Token;
using Xunit;

namespace valvivex.interaction.Tests
{
    public class ModuleTests
    {
        /// <summary> The host's token service as 017 hands it in (DejToken gives XML with the token). </summary>
        class HostTokens : ITokenService
        {
            public string Token;
            public string DejToken(bool productionServer = true) => "<root><token>" + Token + "</token></root>";
            public string VyzadejToken(bool productionServer = true) => DejToken(productionServer);
            public TokenStatus Validate(string token, bool productionServer = true) => default(TokenStatus);
        }

        [Fact]
        public void Initialize_reads_the_InitializeDoc_and_SetTokenService_gives_the_host_token_to_the_links()
        {
            var module = Server.Module();
            Assert.Equal("127.0.0.1", ComStarter.Core.ServerName);
            Assert.Equal("18442", ComStarter.Core.ServerPort);
            Assert.Equal("DEMO", ComStarter.Core.AisType);
            Assert.Equal("https://ais.example/", ComStarter.Core.AisUrl);
            Assert.Equal(new Guid("6f1d2c3e-8a4b-4c5d-9e6f-0a1b2c3d4e5f"), ComStarter.Core.AisDbId);
            Assert.Equal("https://127.0.0.1:18442/", ComStarter.Core.ServerUrl);

            string token = Server.Jwt("host-jti", DateTimeOffset.UtcNow.AddHours(1));
            module.SetTokenService(new HostTokens { Token = token });
            try
            {
                module.OneToManyStr("<OneToMany><SuklCode>0012345</SuklCode></OneToMany>", out string storage);
                var xml = new XmlDocument();
                xml.LoadXml(storage);
                Assert.Equal(token, xml.SelectSingleNode("//add[key='token']/value").InnerText);
                Assert.Equal("host-jti", xml.SelectSingleNode("//add[key='jti']/value").InnerText);
                Assert.Null(xml.SelectSingleNode("//add[key='user']"));
            }
            finally
            {
                module.SetTokenService(null);
                ComStarter.TokenService = null;
            }
        }
    }
}
