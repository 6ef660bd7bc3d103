/*
 * Bundles an outgoing message with the routing data needed to send it. The target URL, server type
 * and SOAP action are taken from the server identifier and the consumer contract when the object
 * is built. CsszSender reads these properties, and ToXml echoes the action and message into a
 * diagnostic XML record. Disposing the bundle disposes the wrapped message writer.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using valvivex.eNeschopenka.dto;
using valvivex.eNeschopenka.logger;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CsszMessageCustom:IDisposable
    {
        public CsszXmlWriter xmlCsszMessage { get; private set; }
        public string Url { get; private set; }
        public string Action { get; private set; }
        public string CsszSoapAction { get; private set; }
        public CsszServerType ServerType { get; private set; }
        public int idProtokol { get; set; }
        public string ValvivexSoapAction { get; private set; }
        public bool ShowWaitForm { get; private set; }
        public bool IgnoreOfflineMod { get; private set; }

        public bool Disposing { get; private set; }

        public CsszMessageCustom(ServerID serverId, Services.CsszServiceClients.IConsumerClient consumer, CsszXmlWriter message)
        {
            Logger.Method();
            try
            {
                ServerType = serverId.ID;
                CsszSoapAction = consumer.Contract.SoapActionName;
                ValvivexSoapAction = consumer.Contract.SoapActionNameValvivexServer;
                // Servers that EnumHelper.ValvivexServers recognises get the Valvivex SOAP action
                // name; every other server type gets the CSSZ one.
                Action = Tools.Helpers.EnumHelper.ValvivexServers(ServerType) ? ValvivexSoapAction : CsszSoapAction;
                ShowWaitForm = consumer.Contract.ShowWaitForm;
                IgnoreOfflineMod = consumer.IgnoreOffline;

                this.xmlCsszMessage = message;
                Url = serverId.GetUrl;
            }
            catch (Exception ex) when (ComStarter.AutoShowExceptions)
            {
                // With AutoShowExceptions on, the failure is logged with the extra flag and
                // rethrown wrapped in CsszException; otherwise the original exception is rethrown
                // unchanged.
                Logger.Exception(ex, true);
                throw new CsszException(ex);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }
        }

        public void Dispose()
        {
            // Repeated calls return here, so the wrapped writer is disposed only once.
            if (Disposing) return;
            Disposing = true;

            xmlCsszMessage.Dispose();

            Logger.Result();
        }

        public void ToXml(string elementName, XmlWriter w)
        {
            w.WriteStartElement(elementName);
            w.WriteElementString("SoapAction", Action);
            // CsszXmlWriter.ToXml writes its own Body-raw element, so the name passed here does
            // not appear in the output.
            xmlCsszMessage.ToXml("Xml", w);
            w.WriteEndElement();
        }
    }
}
