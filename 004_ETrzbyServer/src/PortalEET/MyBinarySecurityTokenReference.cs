using System;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace ETrzbyServer.PortalEET
{
    /// <summary>
    /// KeyInfo clause pointing at the wsse:BinarySecurityToken of the message:
    /// wsse:SecurityTokenReference/wsse:Reference URI="#id".
    /// </summary>
    internal class MyBinarySecurityTokenReference : KeyInfoClause
    {
        public MyBinarySecurityTokenReference(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException("id");
            Id = id;
        }

        public string Id { get; private set; }

        public override XmlElement GetXml()
        {
            var document = new XmlDocument();
            var element = document.CreateElement("wsse", "SecurityTokenReference", SoapMessageConstants.SecurityOasisNamespace);
            var reference = document.CreateElement("wsse", "Reference", SoapMessageConstants.SecurityOasisNamespace);
            reference.SetAttribute("URI", "#" + Id);
            reference.SetAttribute("ValueType", SoapMessageConstants.X509TokenValueType);
            element.AppendChild(reference);
            return element;
        }

        public override void LoadXml(XmlElement element)
        {
            if (element == null) throw new ArgumentNullException("element");

            var nsmgr = new XmlNamespaceManager(element.OwnerDocument.NameTable);
            nsmgr.AddNamespace("wsse", SoapMessageConstants.SecurityOasisNamespace);
            var reference = element.SelectSingleNode("wsse:Reference", nsmgr) as XmlElement;
            if (reference == null) throw new ArgumentException("wsse:Reference is missing", "element");
            Id = reference.GetAttribute("URI").TrimStart('#');
        }
    }
}
