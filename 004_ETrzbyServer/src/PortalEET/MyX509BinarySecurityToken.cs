using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace ETrzbyServer.PortalEET
{
    /// <summary>
    /// The wsse:BinarySecurityToken that carries the signing certificate (X.509 v3, base64) under a wsu:Id.
    /// </summary>
    internal class MyX509BinarySecurityToken
    {
        private readonly X509Certificate2 _certificate;
        private readonly string _id;

        public MyX509BinarySecurityToken(X509Certificate2 certificate, string id)
        {
            if (certificate == null) throw new ArgumentNullException("certificate");
            if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException("id");

            _certificate = certificate;
            _id = id;
        }

        public XmlElement GetXml(XmlDocument document)
        {
            var element = document.CreateElement("wsse", "BinarySecurityToken", SoapMessageConstants.SecurityOasisNamespace);
            element.SetAttribute("EncodingType", SoapMessageConstants.Base64EncodingType);
            element.SetAttribute("ValueType", SoapMessageConstants.X509TokenValueType);
            var id = document.CreateAttribute("wsu", "Id", SoapMessageConstants.SecurityUtilityNamespace);
            id.Value = _id;
            element.Attributes.Append(id);
            element.InnerText = Convert.ToBase64String(_certificate.RawData);
            return element;
        }
    }
}
