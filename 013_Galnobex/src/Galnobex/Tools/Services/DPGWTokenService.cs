/*
 * Calls a token endpoint over HTTPS. Init parses an XML input, turns the children of its params
 * element into a flat JSON object and builds POST settings from it. Send passes those settings to
 * HttpSender and keeps the result in ServerResponse. Init must run before Send, and after Dispose
 * both return without doing anything.
 */
using valvivex.HttpService;
using valvivex.HttpServiceEvents;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Xml;

namespace Galnobex.Tools.Services
{
    /// <summary>
    /// Přístup k DPGW tokenové službě.
    /// </summary>
    internal class DPGWTokenService : IDisposable
    {
        public bool IsDisposed { get; private set; }

        private ComStarter starter { get; set; }

        public SenderSettings senderSettings { get; set; }

        /// <summary>
        /// Vstupní XML pro REST API.
        /// </summary>
        private XmlDocument xmlInput { get; set; } = new XmlDocument();

        /// <summary>
        /// Odpověď od REST API.
        /// </summary>
        public SenderResult ServerResponse { get; private set; }

        public DPGWTokenService(ComStarter starter)
        {
            this.starter = starter;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            this.IsDisposed = true;
            // Dropping the document is why Init and Send check IsDisposed first, since LoadXml on
            // a null xmlInput would otherwise throw.
            xmlInput.RemoveAll();
            xmlInput = null;
        }

        internal void Init(string xmlInputData)
        {
            if (IsDisposed)
            {
                return;
            }

            try
            {
                xmlInput.LoadXml(xmlInputData);
            }
            catch (XmlException)
            {
                // Malformed input reaches the caller as an XmlException before senderSettings is
                // replaced.
                throw;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("{");

            // Comparing each node against the last child lets the loop put a comma after every
            // entry but the final one; for <a>1</a><b>x\ny</b> the body becomes { "a": "1",\n "b":
            // "xy"}.
            XmlNode lastNode = xmlInput.DocumentElement.SelectSingleNode("params")?.LastChild;

            // Without a params element the loop runs over an empty node list, so the body is just
            // {}.
            foreach (XmlNode node in xmlInput.DocumentElement.SelectSingleNode("params")?.ChildNodes ?? new XmlDocument().ChildNodes)
            {
                // Line feeds are removed first, then JsonConvert.ToString quotes and escapes the
                // value.
                sb.Append(" \"" + node.Name + "\": " + JsonConvert.ToString(node.InnerText.Replace("\n", "")));
                if (!ReferenceEquals(lastNode, node))
                {
                    sb.Append(",\n");
                }
            }

            sb.Append("}");

            var content = Encoding.UTF8.GetBytes(sb.ToString());

            string serverName = xmlInput.DocumentElement.SelectSingleNode("serverName")?.InnerText ?? "127.0.0.1";
            string serverPort = xmlInput.DocumentElement.SelectSingleNode("serverPort")?.InnerText ?? "12343";

            senderSettings = new SenderSettings
            {
                Uri = new Uri("https://" + serverName + ":" + serverPort + "/ncc/dpgw/token"),
                Method = "POST",
                Content = content,
                ContentType = "application/json",
                UseValvivexServer = true,
                TimeOut = 10000,
                Accept = "application/json"
            };
        }

        internal void Send()
        {
            if (IsDisposed)
            {
                return;
            }

            if (senderSettings == null)
            {
                throw new ApplicationException("Nelze spustit komunikaci. Nebyla provedena inicializace.");
            }

            // A new HttpSender is created and disposed on each call, and each call replaces
            // ServerResponse.
            using (var client = new HttpSender(senderSettings))
            {
                this.ServerResponse = client.SendToServer(senderSettings);
            }
        }

    }
}
