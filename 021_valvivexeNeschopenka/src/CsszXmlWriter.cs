/*
 * Wraps an XmlDocument so it can be written either as raw bytes to a stream for sending, or
 * embedded inside a diagnostic XML record.
 */
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Forms;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CsszXmlWriter : IDisposable
    {
        public readonly XmlDocument xmlMessage;

        public bool Disposing { get; private set; }

        public CsszXmlWriter(XmlDocument message)
        {
            xmlMessage = message;
        }

        #region IDisposable Members
        public void Dispose()
        {
            // Dispose only sets the flag; the wrapped document stays usable.
            if (Disposing)
                return;
            Disposing = true;
        }

        #endregion

        #region toMethods

        public void ToStream(Stream stream)
        {
            // UTF-8 without a byte order mark and without indentation, so no BOM precedes the XML
            // and no whitespace is added.
            var settings = new XmlWriterSettings()
            {
                Indent = false,
                Encoding = new UTF8Encoding(false)
            };
            // Disposing the writer flushes it; the stream stays open because CloseOutput defaults
            // to false.
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                xmlMessage.WriteTo(writer);
            }
        }

        public void ToXml(string elementName, XmlWriter w)
        {
            // The root element is written inside a Body-raw element, whatever name the caller
            // passes.
            w.WriteStartElement("Body-raw");
            xmlMessage.DocumentElement.WriteTo(w);
            w.WriteEndElement();
        }
        #endregion
    }
}
