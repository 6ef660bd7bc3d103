/*
 * Assembles the PozadavekHlavicka XML element from a service code and the PozadavekInfo and
 * KlientInfo fragments. The constructor creates both fragments with their defaults. The root
 * element and KodSluzby use the IkreDpnMessages namespace, and the child fragments supply their
 * own namespaces.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace valvivex.eNeschopenka.dto
{
    [ComVisible(false)]
    public class PozadavekHlavicka : IDisposable
    {
        private XNamespace nsp = "urn:cz:isvs:cssz:schemas:IkreDpnMessages:v1";
        public string KodSluzby { get; set; }
        public PozadavekInfoElem PozadavekInfoElem { get; set; }
        public KlientInfoElem KlientInfoElem { get; set; }

        public PozadavekHlavicka(string kodSluzby)
        {
            KodSluzby = kodSluzby;
            PozadavekInfoElem = new PozadavekInfoElem();
            KlientInfoElem = new KlientInfoElem();
        }

        /// <summary>
        /// Call ToXElement before Dispose. Dispose clears nsp, which ToXElement needs to name its
        /// elements, and it drops both child objects.
        /// </summary>
        public void Dispose()
        {
            nsp = null;
            PozadavekInfoElem = null;
            KlientInfoElem = null;
        }

        public XElement ToXElement(string version)
        {
            return new XElement(
                nsp + "PozadavekHlavicka",
                Element("KodSluzby", KodSluzby),
                PozadavekInfoElem?.ToXElement(version),
                KlientInfoElem?.ToXElement()
            );
        }

        /// <summary>
        /// A null or empty service code leaves KodSluzby out of the header.
        /// </summary>
        private XElement Element(string tagName, string tagValue)
        {
            if (!string.IsNullOrEmpty(tagValue))
            {
                return new XElement(nsp + tagName, tagValue);
            }
            else
            {
                return null;
            }
        }
    }
}
