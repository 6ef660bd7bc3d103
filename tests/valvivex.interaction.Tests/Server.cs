using System;
using System.Xml;
using LoopbackServers;

namespace valvivex.interaction.Tests
{
    /// <summary> The interaction service stand-in on 127.0.0.1:18442 (App.config points the custom contract there) and the module, initialised once. </summary>
    public static class Server
    {
        public const int Port = 18442;
        static readonly object gate = new object();
        static InteractionService service;
        static ComStarter starter;

        public static ComStarter Module()
        {
            lock (gate)
            {
                if (service == null)
                {
                    service = new InteractionService();
                    service.Start(Port);
                }
                if (starter == null)
                {
                    starter = new ComStarter();
                    var doc = new XmlDocument();
                    doc.LoadXml(InitializeDoc);
                    starter.Initialize(doc.DocumentElement);
                }
                return starter;
            }
        }

        public const string InitializeDoc =
            "<InitializeDoc><ServerName>127.0.0.1</ServerName><ServerPort>18442</ServerPort>" +
            "<AisDbid>6f1d2c3e-8a4b-4c5d-9e6f-0a1b2c3d4e5f</AisDbid>" +
            "<aisDb><aisType>DEMO</aisType><aisUrl>https://ais.example/</aisUrl></aisDb></InitializeDoc>";

        public static string Drugs(params string[] codes)
        {
            string xml = "";
            foreach (var code in codes)
                xml += "<Medicament code=\"" + code + "\">" + code + "</Medicament>";
            return xml;
        }

        /// <summary> An unsigned JWT with the given jti and expiry, padded past 512 characters like the host's tokens. </summary>
        public static string Jwt(string jti, DateTimeOffset expires)
        {
            string B(string s) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return B("{\"alg\":\"none\"}") + "." + B("{\"jti\":\"" + jti + "\",\"exp\":" + expires.ToUnixTimeSeconds() + ",\"sub\":\"" + new string('x', 500) + "\"}") + ".sig";
        }
    }
}
