using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using NETMSXML2;
using Newtonsoft.Json;
using valvivex.HttpServiceException;
using Xunit;

namespace Galnobex.Tests
{
    [Collection("Galnobex")]
    public class ExceptionTests
    {
        [Fact]
        public void ExceptionWriter_writes_the_exception_as_json_xml_and_into_the_hosts_document()
        {
            using (var writer = new ExceptionWriter(new ArgumentNullException("xmlInputData")))
            {
                var json = writer.ToJson();
                Assert.Contains("xmlInputData", json.ToString());

                var document = new DOMDocument60Class();
                writer.ToIStream(document);
                var xml = new XmlDocument();
                xml.LoadXml(document.xml);
                Assert.Equal(writer.ToXml().OuterXml, xml.OuterXml);
            }
        }

        [Theory]
        [InlineData("Vzdálený server vrátil chybu (401).", 401)]
        [InlineData("Ke vzdálenému serveru se nelze připojit.", 404)]
        [InlineData("Platnost operace vypršela.", 408)]
        public void WebExceptionWriter_maps_a_failed_call_to_its_error_code(string message, int code)
        {
            using (var writer = new WebExceptionWriter(new WebException(message), "https://127.0.0.1:1/ncc/dpgw/token"))
            {
                Assert.Equal(code, writer.ErrorCode);
                Assert.Equal(code.ToString(), (string)writer.ToJson()["result"]["errorCode"]);
            }
        }

        [Theory]
        [InlineData(typeof(ArgumentNullException), -4)]
        [InlineData(typeof(JsonSerializationException), -10)]
        [InlineData(typeof(TaskCanceledException), -18)]
        [InlineData(typeof(UriFormatException), -20)]
        [InlineData(typeof(IOException), -36)]
        [InlineData(typeof(FileNotFoundException), -38)]
        public void ExceptionWriter_gives_a_derived_exception_its_own_error_code(Type type, int code)
        {
            using (var writer = new ExceptionWriter((Exception)Activator.CreateInstance(type)))
                Assert.Equal(code, writer.ErrorCode);
        }

        [Fact]
        public void WebExceptionWriter_reports_an_exception_that_is_not_a_web_exception()
        {
            using (var writer = new WebExceptionWriter(new InvalidOperationException("failed"), "https://127.0.0.1:1/ncc/dpgw/token"))
                Assert.Equal("600", (string)writer.ToJson()["result"]["errorCode"]);
        }
    }
}
