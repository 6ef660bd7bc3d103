using System.Runtime.InteropServices;
using System.Xml;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Vstup volání služby, zapisovaný do výsledku jako element Input.
    /// </summary>
    [ComVisible(false)]
    public interface IParams
    {
        void ToXml(string elementName, XmlWriter w);
    }
}
