/*
 * Pairs a submission type code with its XML document as public fields.
 */
using System.Xml;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    public class CsszPodani
    {
        public string TypPodani;
        public XmlDocument XmlPodani;
    }
}
