using System.Runtime.InteropServices;
using System.Xml;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Výsledek volání služby se souhrnem VALVIVEX (epnResult).
    /// </summary>
    [ComVisible(false)]
    public interface IInterubleResult
    {
        bool IsSuccessful { get; }
        bool NeedFillFailMessage { get; }
        void ToXml(string elementName, XmlWriter w, epnResult result);
    }
}
