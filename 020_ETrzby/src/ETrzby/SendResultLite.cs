/*
 * Holds one string result that round-trips through XML under a SendResultLite root element.
 * FillFromXml and ToXml both hand off to an XmlPersistor built around this instance. The class
 * also implements IXmlSerializable, and its ReadXml and WriteXml handle the element content.
 * Writing emits only a pok element, while reading accepts either pok or fik into the same
 * property.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;

using VALVIVEX.Tools.XML;
using VALVIVEX.Tools.Exceptions;

using VALVIVEX.Tools.Helpers;

namespace ETrzby
{
    /// <summary>
    /// Data for reporting sales cancellation, sales (simple) receipts and verified reports.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "SendResultLite", Namespace = "", IsNullable = false)]
    public sealed class SendResultLite : ISendResultLite, IXmlSerializable
    {
        #region Construction

        /// <summary>
        /// This constructors is neccessary to deserialize
        /// </summary>
        internal SendResultLite() { }

        #endregion

        #region Properties

        /// <summary>
        /// Only ReadXml in this class assigns the value.
        /// </summary>
        public string pok { get; internal set; }

        #endregion

        #region Methods

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(this.pok);
        }

        internal void FillFromXml(string xml)
        {
            // Whitespace-only input is rejected too, with ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(xml))
            {
                throw new ArgumentNullException("xml");
            }

            this.GetXmlPersistor().FromXml(xml);
        }

        public string ToXml()
        {
            return GetXmlPersistor().ToXml();
        }

        internal IXmlPersist GetXmlPersistor()
        {
            return new XmlPersistor<SendResultLite>(this);
        }

        #endregion

        #region IXmlSerializable implemetation

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Null and empty both write an empty root, which reads back as null, so the two cannot
            // be told apart after a round trip.
            if (!String.IsNullOrEmpty(this.pok))
            {
                writer.WriteElementString("pok", this.pok);
            }
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            var nodeType = reader.MoveToContent();
            if (nodeType != XmlNodeType.Element)
            {
                throw new InvalidDataException(String.Format("Invalid start node type '{0}', name '{1}'.", nodeType, reader.LocalName));
            }

            // Both values are read before ReadStartElement moves past the root; for
            // <SendResultLite/>, isEmpty is true and the loop never runs.
            var isEmpty = reader.IsEmptyElement;
            var rootDepth = reader.Depth;
            // Cleared first so a reused instance keeps no old value when the XML has no matching
            // child.
            this.pok = null;
            reader.ReadStartElement();

            if (!isEmpty)
            {
                // ReadElementContentAsString and Skip already leave the reader on the next node,
                // so Read runs only when that node is not an element; otherwise a sibling element
                // would be lost.
                while (reader.Depth > rootDepth && (reader.NodeType == XmlNodeType.Element || reader.Read()))
                {
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    switch (reader.LocalName)
                    {
                        // If both pok and fik appear, the later one wins.
                        case "pok":
                        case "fik":
                            this.pok = reader.ReadElementContentAsString();
                            continue;

                        default:
                            reader.Skip();
                            continue;
                    }
                }

                // Consumes the root's end tag so the caller's reader continues after this element.
                nodeType = reader.MoveToContent();
                if (nodeType == XmlNodeType.EndElement)
                {
                    reader.ReadEndElement();
                }
            }
        }

        #endregion
    }
}
