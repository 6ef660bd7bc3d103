using System.Runtime.InteropServices;
using System.Xml;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Výsledek volání služby, který se umí zapsat do XML.
    /// </summary>
    [ComVisible(false)]
    public interface IResult
    {
        bool IsSuccessful { get; }
        bool NeedFillFailMessage { get; }
        void ToXml(string elementName, XmlWriter w);
    }
}
