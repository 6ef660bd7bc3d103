/*
 * Wraps an XML element and looks up the text of the first textDefinition/textValue child whose
 * name attribute matches a zone, returning null when none matches.
 */
using System.Xml;

namespace Dialog.Advert2
{
    public class TextPar
    {
        XmlElement xe;

        public TextPar(XmlElement xmlElement)
        {
            xe = xmlElement;
        }

        public string GetTextValueForZone(string zoneName)
        {
            string retVal = null;
            var nd = xe.SelectSingleNode("textDefinition/textValue[@name='" + zoneName + "']");
            if (nd != null)
            {
                if (nd.InnerText == null)
                {
                    retVal = string.Empty;
                }
                else
                {
                    // Surrounding whitespace is dropped, so a value of only spaces yields an empty
                    // string rather than null.
                    retVal = nd.InnerText.Trim();
                }
            }
            return retVal;
        }
    }
}
