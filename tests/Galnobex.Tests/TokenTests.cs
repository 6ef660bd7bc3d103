using System;
using System.Text;
using System.Xml;
using Galnobex.Tools;
using Xunit;

namespace Galnobex.Tests
{
    [Collection("Galnobex")]
    public class TokenTests
    {
        static string Request(string parameters, int port) =>
            "<Request><params>" + parameters + "</params><serverName>127.0.0.1</serverName><serverPort>" + port + "</serverPort></Request>";

        [Fact]
        public void GetTokenTextDPGW_returns_the_servers_token_as_xml()
        {
            int status = new ComStarter().GetTokenTextDPGW(Request("<clientId>ais-demo</clientId><userId>novák</userId>", Fixture.TokenPort), out string output);

            Assert.Equal(200, status);
            var xml = new XmlDocument();
            xml.LoadXml(output);
            string jwt = xml.SelectSingleNode("/token/access_token").InnerText;
            string payload = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=')));
            Assert.Contains("\"clientId\":\"ais-demo\"", payload);
            Assert.Contains("\"userId\":\"novák\"", payload);
            Assert.Contains("\"jti\":\"" + xml.SelectSingleNode("/token/jti").InnerText + "\"", payload);
        }

        [Fact]
        public void GetTokenTextDPGW_returns_the_error_code_when_the_server_refuses_or_cannot_be_reached_or_the_input_is_bad()
        {
            Assert.Equal(400, new ComStarter().GetTokenTextDPGW(Request("", Fixture.TokenPort), out string output));
            var xml = new XmlDocument();
            xml.LoadXml(output);
            Assert.Equal("400", xml.SelectSingleNode("/result/errorCode")?.InnerText);

            int status = new ComStarter().GetTokenTextDPGW(Request("<clientId>x</clientId>", 18449), out output);
            Assert.NotEqual(200, status);
            xml.LoadXml(output);
            Assert.Equal(status.ToString(), xml.SelectSingleNode("/result/errorCode")?.InnerText);

            status = new ComStarter().GetTokenTextDPGW("<Request><params>", out output);
            Assert.True(status < 0);
            xml.LoadXml(output);
            Assert.Equal("result", xml.DocumentElement.Name);
            Assert.NotNull(xml.SelectSingleNode("/result/exception"));
        }
    }
}
