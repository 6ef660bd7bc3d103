using System.Runtime.InteropServices;
using System.Xml;

namespace valvivex.eNeschopenka.Helpers {
  [ComVisible(false)]
  [Guid("599CBAAF-C431-40C6-9AFF-67912AACCDFD")]
  public static class XmlHelper {
    /// <summary>
    /// Nastaví obálku nad SelectSingleNode
    /// </summary>
    /// <param name="xml">xml document</param>
    /// <param name="nodeName">jméno uzlu</param>
    /// <returns>node</returns>
    public static XmlNode SelectSingleNode(this XmlDocument xml, string nodeName) {
      return xml.SelectSingleNode(nodeName);
    }

    /// <summary>
    /// Nastaví obálku nad SelectSingleNode
    /// </summary>
    /// <param name="xml">xml document</param>
    /// <param name="nodeName">jméno uzlu</param>
    /// <param name="nsmngr">namespace manager</param>
    /// <returns>node</returns>
    public static XmlNode SelectSingleNode(this XmlDocument xml, string nodeName, XmlNamespaceManager nsmngr) {
      return xml.SelectSingleNode(nodeName, nsmngr);
    }

    /// <summary>
    /// Pozná jestli element existuje anaplní jeho hodnotou
    /// </summary>
    /// <param name="xml">Xml</param>
    /// <param name="elementPath">cesta k elementu</param>
    /// <param name="Hodnota">Vystupní hodnota</param>
    /// <returns>Existuje true or false</returns>
    public static bool ElementExists(this XmlDocument xml, string elementPath, out string Hodnota) {
      Hodnota = xml?.SelectSingleNode(elementPath)?.InnerText;

      return Hodnota != null;
    }

    /// <summary>
    /// Zjistí jestli node existuje
    /// </summary>
    /// <param name="xml"></param>
    /// <param name="elementPath"></param>
    /// <returns></returns>
    public static bool ElementExists(this XmlDocument xml, string elementPath) {
      return xml?.SelectNodes(elementPath)?.Count > 0;
    }

    /// <summary>
    /// Pozná jestli element existuje a naplní jeho hodnotou
    /// </summary>
    /// <param name="xml">Xml</param>
    /// <param name="elementPath">cesta k elementu</param>
    /// <param name="Hodnota">Vystupní hodnota</param>
    /// <returns>Existuje true or false</returns>
    public static bool ElementExists(this XmlDocument xml, string elementPath, out int? Hodnota) {
      string text = xml.SelectSingleNode(elementPath)?.InnerText;
      Hodnota = text == null ? (int?)null : Tool.ToInt(text);

      return Hodnota != null;
    }

    /// <summary>
    /// Předá hodnotu elementu podle Xpath, pokud element existuje
    /// </summary>
    /// <param name="xml">xml</param>
    /// <param name="xpath">xpath</param>
    /// <param name="assign">akce, které se předá oříznutá hodnota elementu</param>
    public static void AssignIfExists(this XmlDocument xml, string xpath, System.Action<string> assign) {
      if (xml.ElementExists(xpath, out string Hodnota))
        assign(Hodnota.Trim());
    }

    /// <summary>
    /// Překryje část XmlText vybranou maskChar stejně dlouhou
    /// </summary>
    /// <param name="xml">plny nactene xml</param>
    /// <param name="xpath">cesta k aktualizaci</param>
    /// <param name="maskChar">znak kterym přepíšeme value</param>
    public static void CoverValue(this XmlDocument xml, string xpath, char maskChar)
    {
      var node = xml.SelectSingleNode(xpath);

      if (node != null) {
        node.InnerText = new string(maskChar, node.InnerText?.Length ?? 0);
      }
    }
    
    public static void UpdateSingleNode(this XmlDocument xml, string xpath, string value)
    {
      var node = xml.SelectSingleNode(xpath);

      if (node != null) {
        node.InnerText = value;
      }
    }

  }
}
