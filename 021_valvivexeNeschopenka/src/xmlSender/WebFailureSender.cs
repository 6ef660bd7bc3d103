/*
 * Describes a request that ended in a WebException. When the exception carries a response, the
 * constructor copies the response's content type and body bytes. ToXml writes a status block, the
 * request input and an Output element. Output holds either the SOAP body content of an XML
 * response or the raw body text as CDATA. State hides the base value and reports the WebException
 * status, falling back to UnknownError when the stored exception is not a WebException.
 */
namespace valvivex.eNeschopenka.xmlSender
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using valvivex.eNeschopenka.logger;
    using valvivex.eNeschopenka.Tools.Helpers;

    [ComVisible(false)]
    public class WebFailureSender : GeneralFailureSender
    {
        #region Properties

        /// <summary>Stav WebException, kterou požadavek skončil</summary>
        public new WebExceptionStatus State => (Exception as WebException)?.Status ?? WebExceptionStatus.UnknownError;

        protected string ContentType
        {
            get;
            set;
        }

        protected byte[] Data
        {
            get;
            set;
        }


        /// <summary>
        /// Always true for this result type.
        /// </summary>
        public bool NeedFillFailMessage
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Constructors

        public WebFailureSender(State state, SenderParams input, WebException e)
          : base(state, input, e)
        {
            // Without a response, ContentType and Data stay null. ToXml then takes the
            // raw-response branch and writes an empty RawResponse.
            if (e.Response != null)
            {
                ContentType = e.Response.ContentType;

                using (MemoryStream ms = new MemoryStream())
                {
                    using (Stream stream = e.Response.GetResponseStream())
                    {
                        // The 8192-byte array is only the working buffer handed to
                        // CsszToolbox.Copy. The body collects in ms and is then copied into Data.
                        byte[] data = new byte[8192];
                        CsszToolbox.Copy(stream, ms, data);
                        Data = ms.ToArray();
                    }
                }
            }
        }

        #endregion

        #region IToXml Members

        public void ToXml(string elementName, XmlWriter w)
        {
            ToXml(elementName, w, null);
        }

        /// <summary>
        /// With a result, the status fields are stored on it and the result writes itself as the
        /// VALVIVEX element. Without one, a similar block is written by hand.
        /// </summary>
        public void ToXml(string elementName, XmlWriter w, epnResult result)
        {
            w.WriteStartElement(elementName);
            if(result != null)
            {
                result.HttpStatusCssz = "Failure";
                // Example: a message such as "The remote server returned an error: (500) Internal
                // Server Error." contains "(500)" and gives "500". Any other message gives "404".
                result.HttpStatusCsszCode = Exception.Message.Contains("(500)") == true ? "500" : "404";
                result.HttpStatusCsszState = State.ToString();
                result.HttpStatusCsszException = Exception;
                result.ToXml("VALVIVEX", w, null);

            }
            else
            {
                w.WriteStartElement("VALVIVEX");
                w.WriteStartElement("CSSZ");
                w.WriteElementString("HttpStatusCode", "Failure");
                w.WriteEndElement();

                w.WriteElementString("State", State.ToString());
                if (Exception != null)
                {
                    w.WriteElementString("Message", Exception.Message.ToString());

                    // Stack traces are written only when the ssStackTrace switch is enabled.
                    if (ssStackTrace.Enabled && Exception.StackTrace != null)
                        w.WriteElementString("StackTrace", Exception.StackTrace.ToString());
                }
                w.WriteEndElement();
            }


            input.ToXml("Input", w);

            w.WriteStartElement("Output");
            w.WriteAttributeString("ContentType", ContentType);

            // Only a content type that starts with text/xml after lowercasing is parsed. For
            // example, "Text/XML; charset=utf-8" qualifies, but "text/html" goes to the raw
            // branch.
            if (ContentType != null && ContentType.ToLower().StartsWith("text/xml"))
            {
                w.WriteStartElement("RawData");

                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the parser does not fetch external resources that the response
                // refers to.
                xmlDoc.XmlResolver = null;

                using (MemoryStream ms = new MemoryStream(Data.Length))
                {
                    ms.Write(Data, 0, Data.Length);
                    ms.Position = 0;
                    using (XmlReader xmlReader = XmlReader.Create(ms))
                    {
                        xmlDoc.Load(xmlReader);
                    }
                }

                XmlNamespaceManager nsmgr = new NamespaceManagerBuilder(null).NamespaceManager(xmlDoc.NameTable, null);

                XmlNode body = xmlDoc.SelectSingleNode("/soapenv:Envelope/soapenv:Body", nsmgr);
                // If there is no SOAP Body, the document node is used instead, so all top-level
                // nodes of the response are copied.
                if (body == null) body = xmlDoc.SelectSingleNode("/");
                using (MemoryStream ms2 = new MemoryStream())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(ms2))
                    {
                        foreach (XmlNode node in body.ChildNodes)
                            node.WriteTo(xmlWriter);

                        xmlWriter.Close();
                        ms2.Position = 0;
                    }

                    XElement xel = XElement.Load(ms2, LoadOptions.None);

                    // Same rule as in ResultSender: namespaces are kept only when the core's
                    // AisType is "DENTIST".
                    if (ComStarter.Core == null || ComStarter.Core?.AisType != "DENTIST")
                        XmlTool.RemoveAllNamespaces(xel);

                    xel.WriteTo(w);
                }
                w.WriteEndElement();
            }
            else
            {
                // Non-XML bodies are decoded as UTF-8 and wrapped in CDATA, so markup in them
                // can't break the surrounding XML.
                UTF8Encoding encoding = new UTF8Encoding();

                w.WriteStartElement("RawResponse");
                if (Data != null)
                    w.WriteCData(encoding.GetString(Data));
                w.WriteEndElement(); //Raw Response
            }

            w.WriteEndElement(); //Output

        }
        #endregion

        /// <summary>
        /// Defaults to "0", so stack traces stay out of the output unless the switch is enabled in
        /// configuration.
        /// </summary>
        internal static BooleanSwitch ssStackTrace = new BooleanSwitch(
            // ReSharper disable once RedundantNameQualifier
            typeof(System.Diagnostics.StackTrace).Name.ToLowerInvariant(),
            // ReSharper disable once RedundantNameQualifier
            $"Protokoluje rozhraní {typeof(System.Diagnostics.StackTrace)}", "0");

    }
}
