using System;
using System.Net;
using System.Xml;
using NETMSXML2;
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
    }
}
