/*
 * Holds one customer-data request. The constructor reads the filter types, server id and SAP id
 * from the input XML, and Invoke sends a GET through the given server invoker and stores the reply
 * as XML in XmlOutput. Invoke returns 0 on success or an error code taken from a WebException;
 * other failures pass through NccException.Loguj and are thrown. Dispose clears the contents of
 * XmlOutput, so callers must copy it before disposing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using valvivex.lib;
using valvivex.lib.cgmserver;
using raldezo.Tokeny;
using Newtonsoft.Json;

namespace raldezo.NCC
{
    [ComVisible(false)]
    internal class NccCustomerData : IDisposable
    {

        public NccCore Core { get; private set; }
        public XmlDocument XmlOutput { get; private set; }

        /// <summary>
        /// ID serveru, 3 - lokalni brana, 1 - NCC v interni siti, 2 - NCC v DMZ zone
        /// Poasadavky smeruji:
        /// 1) do Lokalni will systemovy parametr nccServerId nebo explicitni expalicitne zasilany parametr v XmlInput
        /// </summary>
        public string ServerId { get; private set; } = string.Empty;
        public string SapId { get; private set; } = string.Empty;
        /// <summary>
        /// bezny filter pro vytah informaci o pacientech ze serveru
        /// lze uvest kombinaci filtru.
        /// </summary>
        public string Types { get; private set; } = string.Empty;
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(NccCustomerData).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(NccCustomerData)}", "1");

        public NccCustomerData(NccCore core, XmlDocument xmlInput)
        {
            Core = core;
            try
            {
                foreach (XmlElement element in xmlInput.SelectNodes("data/filter"))
                {
                    // Joins the trimmed text of every data/filter with commas; filters " a " and
                    // "b" give "a,b".
                    Types = Types + (!string.IsNullOrEmpty(Types)
                                         ? "," + element.InnerText.Trim()
                                         : element.InnerText.Trim());
                }
                // The server id comes from data/serverId, or "3" when that element is absent, but
                // a present nccServerId app setting overrides both.
                ServerId = xmlInput.SelectSingleNode("data/serverId")?.InnerText ?? "3";
                ServerId = System.Configuration.ConfigurationManager.AppSettings["nccServerId"] ?? ServerId;

                // An explicit data/sapId wins over the SAP id of the core's inner client.
                SapId = xmlInput.SelectSingleNode("data/sapId")?.InnerText ?? core.Inner.SapId;

            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*NccCustomerData.ctor|{DateTime.Now:o}".Trim() + $"|{ex.Message}");
                throw;
            }
        }


        public int Invoke(ICgmserverInvoker valvivexServerInvoker)
        {
            var result = 0;
            var responseBody = (string) null;
            var url = "";
            var serverUrl = "";

            try
            {

                // Any server id containing "3" sends that id in an Invoke header. Every other id
                // uses Basic authorization built from NccFaktory.CredentialBuffer. Both branches
                // change the shared core, which later requests reuse.
                if (ServerId.Contains("3"))
                {
                    Core.Headers.Add("Invoke", ServerId);
                } else
                {
                    Core.BaseAuthorization = "Basic " + Convert.ToBase64String(NccFaktory.CredentialBuffer);
                }

                Core.HttpMethod = "GET";
                Core.Timeout = 5000;
                using (var provider = new NccProvider(Core))
                {
                    serverUrl = provider.GetServer(ServerId);
                    // The path comes from the provider. For server id "1", SAP id "X" and types
                    // "a,b", the appended part is
                    // "/customer-data/?corporateAccountSapId=X&types=a,b". Values are trimmed but
                    // otherwise appended as they are.
                    url = provider.GetUrl(ServerId) + "/?corporateAccountSapId=" + SapId.Trim() + "&types=" + Types.Trim();
                    responseBody = valvivexServerInvoker.Invoke(0, serverUrl, url);
                    // A body that is not shaped like JSON becomes an XML error document, not an
                    // exception.
                    XmlOutput = NccFaktory.JsonToXml(responseBody);
                }
            }
            catch (WebException ex)
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*NccFaktory.NccCustomerData.WebException|{DateTime.Now:o}|{ex.Message}|");

                try
                {
                    // On an HTTP error, the response body kept by the core is turned into XML, and
                    // the writer's error code becomes the return value.
                    var body = Core.WebExceptionResponseBody;
                    var writer = new WebExceptionWriter(ex, string.Format("{0}{1}", serverUrl, url));
                    XmlOutput = writer.toXml(body);
                    result = writer.ErrorCode;
                }
                catch (Exception z)
                {
                    result = -1;
                    throw NccException.Loguj(z, "NccFaktory.NccCustomerData.WebException.Exception", new StackTrace(true));
                }
            }
            catch (Exception e)
            {
                throw NccException.Loguj(e, "NccFaktory.NccCustomerData.WebException.Exception", new StackTrace(true));
            }
            return result;
        }

        public void Dispose()
        {
            // Dropping the core reference and emptying XmlOutput makes the object unusable after
            // disposal.
            Core = null;
            XmlOutput?.RemoveAll();
        }
    }
}
