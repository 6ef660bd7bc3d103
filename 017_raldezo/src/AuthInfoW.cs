/*
 * Exposes one user entry from a directory search reply as IAuthInfo by reading child elements of
 * the wrapped XML node on every property access. The namespace manager built in the constructor
 * maps the prefix c to the reply's namespace, and every lookup relies on it. Nothing is cached, so
 * a change to the node shows up on the next read.
 */
using System;
using System.Xml;

namespace raldezo
{
    class AuthInfoW : IAuthInfo
    {
        public AuthInfoW(XmlNode authInfoElement) {
            this.authInfoElement = authInfoElement;
            // Built on the owner document's name table so that prefixed XPath names match the
            // document's atoms. This needs a node that belongs to a document.
            mgr = new XmlNamespaceManager(this.authInfoElement.OwnerDocument.NameTable);
            mgr.AddNamespace("s", @"http://schemas.xmlsoap.org/soap/envelope/");
            mgr.AddNamespace("c", @"http://cz.valvivex.com/");
            mgr.AddNamespace("m", @"http://schemas.datacontract.org/2004/07/System.ServiceModel");
        }

        XmlNode authInfoElement;
        XmlNamespaceManager mgr;

        public XmlNode Element { get => authInfoElement; }

        public string Email
        {
            get
            {
                string res = null;
                // Reads only the first text child and trims it. A missing element, or one with no
                // text child, gives null rather than an empty string.
                XmlNode node = authInfoElement.SelectSingleNode("c:Email/text()", mgr);
                if (node != null)
                {
                    res = node.InnerText.Trim();
                }
                return res;
            }
        }

        public string FirstName
        {
            get
            {
                string res = null;
                XmlNode node = authInfoElement.SelectSingleNode("c:FirstName/text()", mgr);
                if (node != null)
                {
                    res = node.InnerText.Trim();
                }
                return res;
            }
        }

        public string FullName
        {
            get
            {
                string res = null;
                XmlNode node = authInfoElement.SelectSingleNode("c:FullName/text()", mgr);
                if (node != null)
                {
                    res = node.InnerText.Trim();
                }
                return res;
            }
        }

        /// <summary>
        /// Null when the element is absent or holds only whitespace. Any other text that is not a
        /// valid GUID makes the Guid constructor throw FormatException.
        /// </summary>
        public Guid? Guid
        {
            get
            {
                Guid? lastGuid = null;
                XmlNode node = authInfoElement.SelectSingleNode("c:Guid/text()", mgr);
                if (node != null)
                {
                    string id_text = node.Value;
                    if (id_text != null)
                    {
                        string hodnota = id_text.Trim();
                        if (hodnota.Length > 0)
                            lastGuid = new Guid(hodnota);
                    }
                }
                return lastGuid;
            }
        }

        public string LastName
        {
            get
            {
                string res = null;
                XmlNode node = authInfoElement.SelectSingleNode("c:LastName/text()", mgr);
                if (node != null)
                {
                    res = node.InnerText.Trim();
                }
                return res;
            }
        }

    }
}
