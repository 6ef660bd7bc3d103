using System.Security.Cryptography.Xml;
using System.Xml;

namespace ETrzbyServer.PortalEET
{
    /// <summary>
    /// A <see cref="SignedXml"/> whose references "#id" also find elements by their wsu:Id attribute.
    /// </summary>
    internal class MySignedXml : SignedXml
    {
        public MySignedXml(XmlDocument document)
            : base(document)
        {
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            var element = base.GetIdElement(document, idValue);
            if (element != null)
                return element;

            var nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("wsu", SoapMessageConstants.SecurityUtilityNamespace);
            return document.SelectSingleNode("//*[@wsu:Id='" + idValue.Replace("'", "") + "']", nsmgr) as XmlElement;
        }
    }
}
