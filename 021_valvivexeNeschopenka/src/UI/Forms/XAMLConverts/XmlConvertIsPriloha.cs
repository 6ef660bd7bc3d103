/*
 * Shows "X" when the bound XmlElement has a direct Priloha child whose DruhPrilohy child equals
 * the converter parameter, otherwise "". It reads the element directly, without XmlConvertString
 * or logging.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Xml;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertIsPriloha : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tValue = "";
            string tPriloha = "";

            // A null parameter returns "" without touching the value.
            if (parameter != null)
            {
                tValue = parameter.ToString();

                // The value must be an XmlElement, or the cast throws. The parameter is placed
                // inside single quotes in the XPath, so a parameter containing an apostrophe
                // produces an invalid expression.
                XmlNode tXmlNode = ((XmlElement)value).SelectSingleNode($"Priloha[DruhPrilohy='{tValue}']");
                if (tXmlNode != null)
                {
                    tPriloha = "X";
                }
            }

            return tPriloha;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
