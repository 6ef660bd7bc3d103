using System;
using System.IO;
using System.Text;
using System.Xml;
using NETMSXML2;
using Xunit;

namespace valvivex.interaction.Tests
{
    public class HighestInteractionTests
    {
        static XmlDocument Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void HighestInteractionStr_returns_the_servers_answer_as_Result_xml()
        {
            int status = Server.Module().HighestInteractionStr("<HighestInteraction>" + Server.Drugs("0012345", "0098765", "0055555")
                + "<StateCodes>cs</StateCodes><WaitForm>false</WaitForm></HighestInteraction>", out string output);

            Assert.Equal(200, status);
            var xml = Load(output);
            Assert.Equal("3", xml.SelectSingleNode("/Result/drugCount").InnerText);
            Assert.Equal("2", xml.SelectSingleNode("/Result/highestInteraction/severity").InnerText);
            Assert.Equal("0012345", xml.SelectSingleNode("/Result/highestInteraction/drugs[1]").InnerText);
            Assert.Equal("0098765", xml.SelectSingleNode("/Result/highestInteraction/drugs[2]").InnerText);
        }

        [Fact]
        public void HighestInteractionXml_reads_and_writes_the_hosts_DOMDocuments()
        {
            var input = new DOMDocument60Class();
            input.loadXML("<HighestInteraction>" + Server.Drugs("0011111", "0022222") + "<StateCodes>sk</StateCodes><AllowLio>true</AllowLio></HighestInteraction>");
            var output = new DOMDocument60Class();

            int status = Server.Module().HighestInteractionXml(input, output);

            Assert.Equal(200, status);
            var xml = Load(output.xml);
            Assert.Equal("sk", xml.SelectSingleNode("/Result/locale").InnerText);
            Assert.Equal("true", xml.SelectSingleNode("/Result/allowLio").InnerText);
            Assert.Equal("2", xml.SelectSingleNode("/Result/drugCount").InnerText);
        }

        [Fact]
        public void HighestInteraction_with_the_wait_window_shows_it_and_answers()
        {
            int status = Server.Module().HighestInteractionStr("<HighestInteraction>" + Server.Drugs("0012345", "0098765")
                + "<WaitForm>true</WaitForm><DelayCancelButton>1</DelayCancelButton></HighestInteraction>", out string output);

            Assert.True(status == 200, output);
            Assert.Equal("2", Load(output).SelectSingleNode("/Result/drugCount").InnerText);
        }

        [Fact]
        public void A_token_longer_than_512_goes_with_its_jti_and_a_refused_one_maps_to_the_token_message()
        {
            string drugs = Server.Drugs("0012345", "0098765");
            string valid = Server.Jwt("jti-1", DateTimeOffset.UtcNow.AddMinutes(5));
            Assert.True(200 == Server.Module().HighestInteractionStr("<HighestInteraction>" + drugs + "<Token>" + valid + "</Token></HighestInteraction>", out string o1), o1);

            string expired = Server.Jwt("jti-2", DateTimeOffset.UtcNow.AddMinutes(-5));
            int status = Server.Module().HighestInteractionStr("<HighestInteraction>" + drugs + "<Token>" + expired + "</Token></HighestInteraction>", out string output);

            Assert.Equal(401, status);
            var xml = Load(output);
            Assert.Equal("WebException", xml.SelectSingleNode("/Result/exception").InnerText);
            Assert.Equal("Token není platný.", xml.SelectSingleNode("/Result/errorInnerText").InnerText);
        }

        [Fact]
        public void ServerSettings_reads_the_token_and_state_codes_under_the_root_element()
        {
            Server.Module();
            using (var settings = new ServerSettings(new Tools.Xml("<HighestInteraction><Token>abc</Token><StateCodes>sk</StateCodes></HighestInteraction>")))
            {
                Assert.Equal("abc", settings.ServerAuthenticationToken);
                Assert.Equal("sk-SK", settings.ServerLocalCodes);
            }
        }

        [Fact]
        public void ExceptionMessage_writes_an_exception_that_has_no_inner_one()
        {
            var write = typeof(ComStarter).Assembly.GetType("valvivex.interaction.ExceptionMessage").GetMethod("ErrorMessageToString");
            Assert.Contains("InvalidOperationException: failed", (string)write.Invoke(null, new object[] { new InvalidOperationException("failed") }));
        }

        [Theory]
        [InlineData("Ke vzdálenému serveru se nelze připojit.", 404, "errorInnerText", "Ke vzdálenému serveru")]
        [InlineData("Vzdálený server vrátil chybu: (503) Server Unavailable.", 503, "errorMessage", "(503)")]
        [InlineData("Platnost operace vypršela.", 408, "errorMessage", "Platnost operace vypršela.")]
        public void WebExceptionWriter_maps_a_failed_call_to_its_error_code(string message, int code, string key, string text)
        {
            using (var writer = new WebExceptionWriter(new System.Net.WebException(message), "https://127.0.0.1:1/di/{0}"))
            {
                Assert.Equal(code, writer.ErrorCode);
                var json = writer.ToJson();
                Assert.Equal(code.ToString(), (string)json["errorCode"]);
                Assert.Contains(text, (string)json[key]);
            }
        }
    }
}
