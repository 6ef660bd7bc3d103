/*
 * Wraps a successful HTTP response. The constructor parses the response stream into an XmlDocument
 * and raises CsszException, with a message naming the kind of server, when the XML can't be
 * parsed. ToXml then checks that document for a SOAP Fault and for a SOAP Body. If either check
 * fails, it fills the optional epnResult and throws. Otherwise it copies the Body's children into
 * a RawData element. FreeAndNull drops the input and the document and calls Dispose, which only
 * logs, so ToXml can't be used afterwards.
 */
using valvivex.eNeschopenka.logger;

namespace valvivex.eNeschopenka.xmlSender
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.Remoting.Messaging;
    using System.Xml;
    using System.Xml.Linq;
    using valvivex.eNeschopenka.Tools.Helpers;

    /// <summary>
    /// This class stores the xml document for later use when created a report or a resulting dataset.
    /// </summary>
    [Guid("239D26FE-739E-4892-9D16-AE212AC35F08")]
    [ComVisible(false)]
    public class ResultSender : IResult, IInterubleResult, IDisposable
    {
        #region Propeties
        protected SenderParams Input
        {
            get;
            set;
        }

        /// <summary>
        /// IsSuccessful is always true and NeedFillFailMessage always false for this result type.
        /// </summary>
        public bool IsSuccessful
        {
            get
            {
                return true;
            }
        }

        public bool NeedFillFailMessage
        {
            get
            {
                return false;
            }
        }

        protected XmlDocument XmlDocument
        {
            get;
            set;
        } = new XmlDocument();
        #endregion

        #region Constructors
        public ResultSender(SenderParams input, MemoryStream xmlStream)
        {
            Logger.Method(ssIntf);
            this.Input = input;

            // This is logged before loading, so OuterXml is still empty here. The parsed XML is
            // logged only after Load succeeds.
            Logger.Params(ssIntf, new LoggerParams("+LoadXml", XmlDocument.OuterXml));
            try
            {
                XmlDocument.Load(xmlStream);
            }
            catch (XmlException e)
            {
                Logger.Exception(e, false);

                // The message names the VALVIVEX server when EnumHelper.ValvivexServers classifies
                // Input.ServerType as one, and the ČSSZ server otherwise.
                var serverName = EnumHelper.ValvivexServers(Input.ServerType) ? "z VALVIVEX Serveru" : "ze serveru ČSSZ";

                throw new CsszException(e, CsszErrors.AppErrorXmlParserError, "Nepodařilo se načíst odpověď " + serverName + ".");
            }

            Logger.Result(ssIntf, new LoggerParams("-LoadXml", XmlDocument.OuterXml));
        }

        public void Dispose()
        {
            Logger.Result(ssIntf);
        }
        #endregion

        #region IResult Members
        public void FreeAndNull()
        {
            Logger.Method(ssIntf);

            Input = null;

            // The null check lets FreeAndNull run a second time without failing.
            XmlDocument?.RemoveAll();
            XmlDocument = null;

            Dispose();
        }
        #endregion

        #region ISaveXml Members
        public void ToXml(string elementName, XmlWriter w, epnResult r)
        {
            Logger.Method(ssIntf);
            // The SOAP envelope namespace is bound to prefix S for the Fault lookup. The Body
            // lookup below uses the prefix soapenv, which must be defined in this manager, or
            // XPath evaluation throws.
            XmlNamespaceManager NameSpaceManager = new NamespaceManagerBuilder(null).NamespaceManager(XmlDocument?.NameTable, null) as XmlNamespaceManager;
            NameSpaceManager.AddNamespace("S", "http://schemas.xmlsoap.org/soap/envelope/");

            // A Fault means the server failed. If r is given, it receives code 500, the fault XML
            // as the original message and a SecureChannelFailure state. A NullReferenceException
            // then carries the message to the caller.
            if (XmlDocument.SelectSingleNode("/S:Envelope/S:Body/S:Fault", NameSpaceManager) != null)
            {
                if(r != null)
                {
                    r.HttpStatusCssz = "Failure";
                    r.HttpStatusCsszCode = "500";
                    r.HttpStatusCsszException = null;
                    r.HttpStatusCsszMessage = "Na serveru ČSSZ došlo k chybě.";
                    r.HttpStatusCsszOriginalMessage = XmlDocument.SelectSingleNode("/S:Envelope/S:Body/S:Fault", NameSpaceManager).OuterXml.ToString();
                    r.HttpStatusCsszState = State.SecureChannelFailure.ToString();
                }

                throw new NullReferenceException(r?.HttpStatusCsszMessage ?? "Na serveru ČSSZ došlo k chybě.");
            }

            // Without a Body there is nothing to copy. r receives code 404, and the method throws
            // before anything is written to w.
            if (XmlDocument.SelectSingleNode("/soapenv:Envelope/soapenv:Body", NameSpaceManager) == null)
            {
                if(r != null)
                {
                    r.HttpStatusCsszCode = "404";
                    r.HttpStatusCsszState = "Failure";
                    r.HttpStatusCsszException = null;
                }

                throw new NullReferenceException("Server ČSSZ nevrátil žádnou odpověď. Zkontrolujte svoje připojení k síti a internetu.");
            }
            w.WriteStartElement(elementName);

            w.WriteAttributeString("ContentType", Input.ContentType);

            w.WriteStartElement("RawData");

            // Calculating hash better save on dataset not on real data because of alignments.
            using (MemoryStream ms2 = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(ms2))
                {
                    // The Body's children are serialized into a separate stream and reloaded as an
                    // XElement. This lets namespaces be stripped from a standalone tree without
                    // changing XmlDocument.
                    foreach (XmlNode node in XmlDocument.SelectSingleNode("/soapenv:Envelope/soapenv:Body", NameSpaceManager).ChildNodes)
                        node.WriteTo(xmlWriter);

                    xmlWriter.Close();
                    // Close flushes the writer into ms2, and rewinding lets XElement.Load read
                    // from the start.
                    ms2.Position = 0;
                }

                XElement xel = XElement.Load(ms2, LoadOptions.None);

                // Namespaces are removed unless a core exists whose AisType is "DENTIST", in which
                // case the payload keeps them.
                if (ComStarter.Core == null || ComStarter.Core?.AisType != "DENTIST")
                    XmlTool.RemoveAllNamespaces(xel);

                xel.WriteTo(w);

                xel.RemoveAll();
                xel = null;
            }

            w.WriteEndElement();

            w.WriteEndElement();
        }

        /// <summary>
        /// Same output, but no epnResult is filled on failure.
        /// </summary>
        public void ToXml(string elementName, XmlWriter w)
        {
            ToXml(elementName, w, null);
        }

        #endregion

        /// <summary>
        /// Trace switch passed to most Logger calls in this class, enabled by default through the
        /// value "1".
        /// </summary>
        internal static BooleanSwitch ssIntf = new BooleanSwitch(
      // ReSharper disable once RedundantNameQualifier
      typeof(ResultSender).Name.ToLowerInvariant(),
      // ReSharper disable once RedundantNameQualifier
      $"Protokoluje rozhraní {typeof(ResultSender)}", "1");

    }
}
