/*
 * Writing helpers for the hand-written IXmlSerializable classes: nillable elements as XmlSerializer writes them
 * (xsi:nil="true" for a null value).
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace ETrzby.Helpers
{
    internal static class XmlSerializationHelper
    {
        /// <summary>Declares the XML Schema instance namespace under the prefix on the current element.</summary>
        public static void WriteXsiNamespaceAttribute(XmlWriter writer, string prefix)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            if (writer.LookupPrefix(XmlSchema.InstanceNamespace) == null)
                writer.WriteAttributeString("xmlns", prefix, null, XmlSchema.InstanceNamespace);
        }

        /// <summary>Writes the element with the value, or an xsi:nil element when the value is null.</summary>
        public static void WriteNillableElementString(XmlWriter writer, string localName, string value)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            if (value == null)
                WriteNilElement(writer, localName);
            else
                writer.WriteElementString(localName, value);
        }

        public static void WriteNilElement(XmlWriter writer, string localName)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            writer.WriteStartElement(localName);
            writer.WriteAttributeString("nil", XmlSchema.InstanceNamespace, "true");
            writer.WriteEndElement();
        }
    }
}
