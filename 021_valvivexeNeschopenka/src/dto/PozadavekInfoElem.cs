/*
 * Produces the PozadavekInfo element of a request header: a timestamp, a purpose, a client
 * description and the input and output channel identifiers. The element sits in the
 * IkreDpnMessages namespace and its children in IkrMessageTypes. Values that are null or empty are
 * omitted.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace valvivex.eNeschopenka.dto
{
    [ComVisible(false)]
    [Guid("0D119736-8EFB-471C-86FD-C9EB5561AB61")]
    public class PozadavekInfoElem
    {
        private XNamespace nsp = "urn:cz:isvs:cssz:schemas:IkrMessageTypes:v1";
        private XNamespace rootNsp = "urn:cz:isvs:cssz:schemas:IkreDpnMessages:v1";
        /// <summary>
        /// The timestamp is taken once, when the object is created, not when ToXElement runs. It is
        /// local time with milliseconds and the UTC offset from the K specifier.
        /// </summary>
        public string Cas { get; set; } = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffK");
        public string DuvodUcel { get; set; }
        /// <summary>
        /// Fixed description text followed by an underscore and ComStarter.Core.ThisVersion.
        /// </summary>
        public string Popis { get; set; } = string.Format("Example Software s.r.o.;AIS;0.0.0.0_{0}", ComStarter.Core.ThisVersion);
        public string VstupniKanalId { get; set; } = "B2B";
        public string PozadovanyVystupniKanalId { get; set; } = "B2B";

        public XElement ToXElement(string version)
        {
            return new XElement(rootNsp + "PozadavekInfo",
                Element("Cas", Cas),
                Element("DuvodUcel", DuvodUcel),
                Element("Popis", Popis),
                Element("VstupniKanalId", VstupniKanalId),
                Element("PozadovanyVystupniKanalId", PozadovanyVystupniKanalId)
            );
        }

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
