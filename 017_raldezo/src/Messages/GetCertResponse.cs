/*
 * Wraps a parsed GetCert SOAP reply and builds the matching request. The certificate and server
 * port are read from the loaded envelope on each property access, and either one comes back null
 * when its element is absent.
 */
using System.Xml;

namespace raldezo.Messages
{
    internal class GetCertResponse : Response, IGetCertResponse
    {
        public const string SOAP_ACTION = "http://cz.valvivex.com/IAuth/GetCert";

        public GetCertResponse(string outStream)
          : base(outStream)
        {
        }

        public string Certificate
        {
            get
            {
                string cert = null;
                // InnerText joins all descendant text, so any markup inside the result element is
                // flattened into one string.
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:GetCertResponse/c:GetCertResult", mgr);
                if (node != null)
                {
                    cert = node.InnerText;
                }
                return cert;
            }
        }

        public string ServerPort
        {
            get
            {
                string serverPort = null;
                // Selecting text() makes an empty ServerPort element return null, just like a
                // missing one; the port is never parsed and stays a string.
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:GetCertResponse/c:ServerPort/text()", mgr);
                if (node != null)
                {
                    serverPort = node.Value;
                }
                return serverPort;
            }
        }

        public static string GenerateRequestString()
        {
            return @"<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><GetCert xmlns=""http://cz.valvivex.com/""/></s:Body></s:Envelope>";
        }
    }
}
