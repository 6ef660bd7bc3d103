using System.IO;
using System.Linq;
using Galnobex.Tools;
using Galnobex.Tools.logger;
using NETMSXML2;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Galnobex.Tests
{
    [Collection("Galnobex")]
    public class HelperTests
    {
        readonly Fixture fixture;

        public HelperTests(Fixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void JsonTool_converts_json_to_xml_and_back()
        {
            var xml = JsonTool.JsonToXml(JObject.Parse("{\"token\":{\"jti\":\"1\",\"scopes\":[\"a\",\"b\"]}}"), "");
            Assert.Equal("<token><jti>1</jti><scopes>a</scopes><scopes>b</scopes></token>", xml.OuterXml);
            Assert.Equal("1", (string)JsonTool.SelectNode(JsonTool.XmlToJson(xml).ToString(), "token.jti"));
        }

        [Fact]
        public void StreamConventor_reads_and_writes_the_hosts_documents()
        {
            var input = new DOMDocument60Class();
            input.loadXML("<a><b>1</b></a>");
            Assert.Equal("<a><b>1</b></a>", StreamConventor.ToString(input));

            var output = new DOMDocument60Class();
            StreamConventor.StringToIStream(output, "<c>2</c>");
            Assert.Equal("<c>2</c>", output.xml);
        }

        [Fact]
        public void Logger_writes_its_file_and_starts_a_new_one_past_the_size_limit()
        {
            LoggerSettings.Settings.LoggedInfo = true;
            string line = new string('x', 1000);
            for (int i = 0; i < 1200; i++)
                Logger.Info(new LoggerParams("line", i + line));

            var logs = Directory.GetFiles(fixture.LogDirectory, "Galnobex_*.log");
            Assert.True(logs.Length >= 2, string.Join(", ", logs));
            Assert.Contains(logs, f => File.ReadAllText(f).Contains("Variable:\t\tline: >>0xxx"));
            Assert.All(logs, f => Assert.True(new FileInfo(f).Length <= 1024 * 1024 + 4096));
        }

        [Fact]
        public void JsonTool_and_Xml_handle_text_that_is_not_json_and_an_empty_element()
        {
            Assert.Equal("internalError", JsonTool.JsonToXml("<token/>", "").DocumentElement.FirstChild.Name);

            using (var xml = new Xml("<a><b /></a>"))
            {
                Assert.True(xml.CreateOrEditSingleValue("b", 1));
                Assert.Equal("<a><b>1</b></a>", xml.OuterXml);
            }
        }
    }
}
