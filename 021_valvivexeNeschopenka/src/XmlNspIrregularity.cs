using System;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.UI.Tools.Xml;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    public class XmlNspIrregularity : IDisposable
    {
        public string XPath { get; set; }
        public XNamespace nsp { get; private set; }

        /// <summary>
        /// Tímto příznakem je potřeba nastavit o kterounsp z xml praivdla, že je to root/žádný namespace a data tam schovaná.
        /// To je způsobeno tím, že pokud mám nějaký ns a pracuji s ním jako s jedním nodem, kde ns je ve všech dětských nodech 
        /// data tam nejsou dostupná.
        /// </summary>
        public bool OnlyRoot { get; private set; } = false;

        public bool Disposing { get; private set; }

        public void Dispose()
        {
            if (Disposing) return;
            Disposing = true;
            nsp = null;
        }

        public static XmlNspIrregularity Parse(XmlNamespaceManager nsp, string value)
        {
            var ret = new XmlNspIrregularity();
            Regex regex = new Regex(@"^(?<nsp>[a-zA-Z0-9]+)|(?<xpath>[a-zA-Z0-9.\/*$]+)");
            var collection = regex.Matches(value);
            string prefix = null;
            foreach (Match match in collection)
            {
                if (Tool.IsNotNullOrEmpty(match.Groups["nsp"].Value))
                {
                    prefix = match.Groups["nsp"].Value?.Trim();
                }

                if (Tool.IsNotNullOrEmpty(match.Groups["xpath"].Value))
                {
                    string strpath = match.Groups["xpath"].Value?.Trim();
                    if (strpath.EndsWith("$"))
                    {
                        ret.OnlyRoot = true;
                    }
                    ret.XPath = strpath.Replace("$", "");
                }
            }
            ret.nsp = XmlHelper.XLookupNamespace(nsp, prefix);
            return ret;
        }
    }
}
