/*
 * Pulls plain text from a bound XML node and is the first step of the other text converters here.
 * An XmlAttribute gives its trimmed Value. An XmlElement gives its InnerXml without trimming, and
 * any other value gives its ToString.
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
    class XmlConvertString : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // InnerXml keeps markup, so nested child elements appear as tags and entities stay
            // escaped, for example "&amp;". A null value throws NullReferenceException at
            // value.ToString().
            string retString = value is XmlAttribute
                                ? (((XmlAttribute)value)).Value.Trim()
                                : value is XmlElement
                                    ? (((XmlElement)value)?.InnerXml.ToString())
                                    : value.ToString();

            // The input is not logged; "none" is written in its place.
            WriteLog($"hodnota=none|parametr={parameter}|return={retString}");

            return retString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
