/*
 * Base class for the service consumers. Each subclass fixes its function ID, SOAP action,
 * namespace, root element name and flags in its constructor through the protected setters, and
 * overrides ID, ShortName, IsMine and GetPresentationControl as needed. Send hands the function ID
 * and the request XML to starter.CsszCaller.CallFunction and returns its error code. Several
 * getters derive values: the server action name from RootElementName, the interface version from
 * configuration, and the presentation control lazily from GetPresentationControl. ShortName and
 * PrinterDefault throw ApplicationException when never assigned.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Windows;
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    public class CommonAllServices : valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerContract, IDisposable
    {
        private string shortName;
        public virtual CsszFunctionID ID { get; protected set; }

        /// <summary>
        /// Kratky nazev sluzby
        /// </summary>
        public virtual string ShortName
        {
            get
            {
                // Subclasses must set this or override the getter; reading it unset throws, naming
                // the concrete type.
                return shortName ?? throw new ApplicationException($"Consumer '{this.GetType().Name}' nemá přiřazený zkrácený název.");
            }
            protected set { shortName = value; }
        }

        public string VerzeRozhrani
        {
            get
            {
                // Reads the X-VALVIVEX-CSSZ-VERSION key through ConfigHelper.LoadString, passing
                // the date-based value below as its second argument.
                return logger.ConfigHelper.LoadString("X-VALVIVEX-CSSZ-VERSION", verzeRozhrani);
            }
        }

        private string verzeRozhrani
        {
            get
            {
                // Picks one of two fixed version strings by comparing today's date with a fixed
                // cut-off, so the default changes on that day without a rebuild.
                return DateTime.Now.Date > new DateTime(2026, 12, 31).Date ? "1.18.0" : "1.17.0";
            }
        }

        /// <summary>
        /// Used as a suffix of SOAP action names, e.g. IkreDpnNotifikace-v1.
        /// </summary>
        public string VerzeSoap => "1";

        public virtual string SoapActionName { get; protected set; }

        private string soapActionNameValvivexServer;

        public virtual string SoapActionNameValvivexServer
        {
            get
            {
                // An explicit value wins; otherwise the Ikre prefix is cut from RootElementName,
                // e.g. IkreDpnPripravPodaniHol gives DpnPripravPodaniHol, and a name without that
                // prefix gives an empty string.
                return soapActionNameValvivexServer ?? (RootElementName.StartsWith("Ikre") ? RootElementName.Substring(4) : string.Empty);
            }
            protected set => soapActionNameValvivexServer = value;
        }

        /// <summary>
        /// Default namespace pro Request/Response element této služby
        /// </summary>
        public virtual CsszNamespaces DefaultServiceNamespace { get; protected set; } = CsszNamespaces.URN2;

        public virtual string NamespaceName { get; protected set; }
        public virtual string RootElementName { get; protected set; }
        public virtual bool PutSignature { get; protected set; }

        public virtual bool PutProtokol { get; protected set; }
        public virtual string ProtokolName { get; protected set; }
        public virtual bool ShowWaitForm { get; protected set; }
        public virtual bool PutZprava { get; protected set; } = true;

        public string[] Irregularities { get; protected set; }

        #region Implementace ISoapConsumerContractClient

        private valvivex.eNeschopenka.Services.SoapServiceClients.IConsumerContractPresentation presentationControl;

        public virtual valvivex.eNeschopenka.Services.SoapServiceClients.IConsumerContractPresentation PresentationControl
        {
            get
            {
                // Built on first access and cached; Dispose clears the cache, so a later read
                // builds a new control.
                if (presentationControl == null)
                {
                    presentationControl = GetPresentationControl();
                }
                return presentationControl;
            }
        }

        public bool Disposing { get; private set; } = false;

        public virtual IContractPrinter PrinterDefault
        {
            // Consumers without a print output throw here, naming ProtokolName.
            get => printerDefault ?? throw new ApplicationException("K podání '" + ProtokolName + "' není definovaný tiskový výstup.");
            protected set => printerDefault = value;
        }
        private IContractPrinter printerDefault { get; set; }

        public void Dispose()
        {
            // Guarded by Disposing so a second call does nothing; the printer is disposed only if
            // one was assigned.
            if (Disposing) return;
            Disposing = true;
            presentationControl = null;
            printerDefault?.Dispose();
        }

        /// <summary>
        /// A null starter gives -1 with zpet null; an exception from the call is turned by
        /// ExceptionWriter into XML in zpet plus its error code, so callers get a code instead of
        /// an exception.
        /// </summary>
        public virtual int Send(
            ComStarter starter,
            string xmlTam,
            string xmlUser 
            ,out string zpet
            )
        {
            zpet = null;
            int err = -1;
            try
            {
                err = starter == null 
                    ?-1
                    :starter.CsszCaller.CallFunction(
                    this.ID,
                    xmlTam,
                    xmlUser
                    , out zpet,
                    0);
            }
            catch (Exception exc)
            {
                using (var xmlErr = new ExceptionWriter(exc))
                {
                    zpet = xmlErr.ToXmlAsString();
                    err = xmlErr.ErrorCode;
                }
            }
            return err;
        }

        /// <summary>
        /// Stream variant: the same -1 for a null starter, but exceptions are not caught here and
        /// reach the caller.
        /// </summary>
        public virtual int Send(
            ComStarter starter,
            System.Runtime.InteropServices.ComTypes.IStream xmlTam,
            System.Runtime.InteropServices.ComTypes.IStream xmlUser,
            System.Runtime.InteropServices.ComTypes.IStream zpet)
        {
            return
            starter == null
                ? -1
                : starter.CsszCaller.CallFunction(
                this.ID,
                xmlTam,
                xmlUser,
                zpet,
                0);
        }

        protected virtual IConsumerContractPresentation GetPresentationControl()
        {
            return null;
        }

        /// <summary>
        /// Base returns itself and ignores signatureRequired; overrides such as the HOL consumer
        /// record it.
        /// </summary>
        public virtual ISoapConsumerContract GetContract(
            bool signatureRequired)
        {
            return this;
        }

        public virtual bool IsMine(CsszFunctionID soapFunction)
        {
            return soapFunction == ID;
        }

        /// <summary>
        /// Vrací true, pokud je služba definovaným podáním
        /// </summary>
        /// <param name="typPodani"></param>
        /// <returns></returns>
        public virtual bool IsMine(CsszTypPodani typPodani)
        {
            // Base matches no submission type; only overriding consumers accept one.
            return false;
        }

        /// <summary>
        /// Compares with the enum member name of ID, e.g. "IkreDpnPotvrdNotifikace" for that
        /// consumer.
        /// </summary>
        public virtual bool IsMine(string name)
        {
            return name == ID.ToString();
        }

        public virtual bool IsMineByShortName
            (string shortName)
        {
            // Base matches no short name; overrides compare with their ShortName.
            return false;
        }

        protected XmlDocument AddElement(XmlDocument sourceXml, string nameElement, string valueElement)
        {
            // Appends nameElement with valueElement as its text as the last child of the root; the
            // passed document is changed and returned, so it needs a document element.
            var newElement = sourceXml.CreateElement(nameElement);
            var newElementValue = sourceXml.CreateTextNode(valueElement);

            sourceXml.DocumentElement.AppendChild(newElement);
            sourceXml.DocumentElement.LastChild.AppendChild(newElementValue);

            return sourceXml;
        }


        public virtual int DataLevels { get; protected set; } = 3;

        public virtual string IcpeXPath { get; protected set; } = ".//*/PZS/Icpe";

        #endregion

    }
}
