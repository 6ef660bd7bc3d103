/*
 * Entry point for customer-data requests. Construction creates an NccCore and stores it in a
 * static property, so all instances and NccException.Loguj share the most recently created core.
 * NccCustomerData builds a request object, resolves a fresh server invoker, runs the request and
 * copies its XML out, turning an NccException into an error code and error XML. JsonToXml converts
 * response bodies to XML and reports parse errors as XML rather than by throwing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using valvivex.lib;
using valvivex.lib.cgmserver;
using raldezo.Tokeny;
using Newtonsoft.Json;

namespace raldezo.NCC
{
    [ComVisible(false)]
    internal class NccFaktory : IDisposable
    {
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(NccFaktory).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(NccFaktory)}", "1");
        /// <summary>
        /// Shared by all instances; calling Dispose on any instance sets it to null for every one
        /// of them.
        /// </summary>
        public static NccCore Core { get; private set; } = null;
        /// <summary>
        /// Fixed credential bytes that NccCustomerData.Invoke Base64-encodes into the Basic
        /// authorization header.
        /// </summary>
        public static byte[] CredentialBuffer { get; } = new UTF8Encoding().GetBytes("<username>:<password>");
        /// <summary>
        /// Instance-style alias for the static Core; reads and writes go to the shared value.
        /// </summary>
        private NccCore core { get { return Core; } set { Core = value; } }
        private ICgmserverInvoker CgmserverInvoker { get; set; }

        public NccFaktory(ClientRaw clientRaw)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+NccFaktory.ctor|{DateTime.Now:o}|");
            core = new NccCore(clientRaw);
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-NccFaktory.ctor|{DateTime.Now:o}|");
        }

        public void Dispose()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+NccFaktory.Dispose|{DateTime.Now:o}|");
            core = null;
            CgmserverInvoker = null;
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-NccFaktory.Dispose|{DateTime.Now:o}|");
        }

        public int NccCustomerData(XmlDocument xmlInput, out XmlDocument xmlOutput)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+NccFaktory.NccCustomerData|{DateTime.Now:o}|");
            xmlOutput = null;
            var error = 0;
            try
            {
                using (var customerData = new NccCustomerData(core, xmlInput))
                {
                    CreateValvivexServerInvoker();
                    error = customerData.Invoke(CgmserverInvoker);
                    // The output is copied into a new document before the using block disposes
                    // customerData, whose Dispose empties its own XmlOutput. The null XmlResolver
                    // stops external resources from being resolved while loading.
                    xmlOutput = new XmlDocument { XmlResolver = null };
                    xmlOutput.LoadXml(customerData.XmlOutput.OuterXml);
                }
            }
            catch (NccException ex)
            {
                // An NccException thrown by Invoke becomes a return code and an error document
                // instead of propagating.
                error = ex.ErrorCode;
                xmlOutput = ex.ToXml();
            }
            catch (Exception ex)
            {
                // Other failures go through Loguj, which rethrows either a wrapped NccException or
                // the original exception, depending on AisType.
                throw NccException.Loguj(ex, "NccFaktory.NccCustomerData.Exception", new StackTrace(true));
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-NccFaktory.NccCustomerData|{DateTime.Now:o}|{error}|");

            return error;
        }

        private void CreateValvivexServerInvoker()
        {
            // A new container and a new invoker are created for each request.
            var cgmserverFactory = new ValvivexContainer().Resolve<ICgmserverInvokerFactory>();
            CgmserverInvoker = cgmserverFactory.CreateCgmserverInvoker(0, core);
        }

        public static XmlDocument JsonToXml(string jsonAsString)
        {
            XmlDocument doc = null;
            // Only text that starts and ends with matching braces or brackets is parsed. Anything
            // else, such as an HTML page, gets a fixed error document.
            if (((jsonAsString.StartsWith("{") && (jsonAsString.EndsWith("}"))) || ((jsonAsString.StartsWith("[") && (jsonAsString.EndsWith("]"))))))
            {

                try
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*NccFaktory.NccCustomerData.Json.Parse|{DateTime.Now:o}|{jsonAsString}|");
                    try
                    {
                        // Wrapping the body under a result property gives the XML a single root;
                        // the object {"id":1} becomes <result><id>1</id></result>.
                        return JsonConvert.DeserializeXmlNode("{ \"result\": " + jsonAsString + "}");
                    }
                    catch (Exception) when (jsonAsString.StartsWith("["))
                    {
                        // If an array fails as the direct value of result, it is retried as
                        // repeated item elements, so [1,2] becomes
                        // <result><item>1</item><item>2</item></result>.
                        return JsonConvert.DeserializeXmlNode("{ \"result\": { \"item\": " + jsonAsString + "} }");
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure returns a result document that holds a fixed message and the
                    // raw body, instead of throwing.
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*NccFaktory.NccCustomerData.Json.Parse|{DateTime.Now:o}|{ex.Message}|");
                    try
                    {
                        var document = new XDocument(new XElement("result"));
                        document.Root.Add(new XElement("exception", "Nepodařilo se načíst odpověď serveru."));
                        document.Root.Add(new XElement("detail", jsonAsString));
                        doc = DocumentBuilder.ToXmlDocument(document);
                    }
                    catch (Exception z)
                    {
                        throw NccException.Loguj(z, "NccFaktory.NccCustomerData.Json.Parse.Exception", new StackTrace(true));
                    }
                }
            }
            else
            {
                doc = new XmlDocument();
                doc.LoadXml("<result><exception>Server nevrátil odpověď ve formátu json.</exception></result>");
            }

            return doc;
        }
    }
}
