/*
 * Holds one schema validation message with its severity, exception and node name. ToXml writes
 * them as child elements of the named element, along with a type attribute naming this class.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    public class XsdVerificationItem : IValidationItem
    {
        public readonly XmlSeverityType Severity;
        public readonly string Message;
        public readonly Exception Exception;
        public readonly string NodeName;

        public XsdVerificationItem(XmlSeverityType severity, string message, Exception exception, string nodeName)
        {
            Severity = severity;
            Message = message;
            Exception = exception;
            NodeName = nodeName;
        }

        public void ToXml(string elementName, XmlWriter w)
        {
            w.WriteStartElement(elementName);
            w.WriteAttributeString("type", GetType().FullName);
            w.WriteElementString(nameof(Severity), Severity.ToString());
            w.WriteElementString(nameof(Message), Message.ToString());
            w.WriteElementString(nameof(Exception), Exception.ToString());
            w.WriteElementString(nameof(NodeName), NodeName.ToString());
            w.WriteEndElement();
        }

        public override string ToString()
        {
            // Pipe-separated summary that leaves out the node name, for example
            // "Error|text|<exception text>".
            return $"{Severity}|{Message}|{Exception}";
        }
    }
}
