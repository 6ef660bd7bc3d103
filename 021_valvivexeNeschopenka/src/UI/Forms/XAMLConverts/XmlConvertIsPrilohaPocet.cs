/*
 * Counts the direct Priloha children of the bound XmlElement and returns the count as a string;
 * the parameter is ignored.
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
    class XmlConvertIsPrilohaPocet : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tPocet = "0";

            // The relative path "Priloha" matches only direct children. No match gives an empty
            // list, so the result is "0". A value that is not an XmlElement makes the cast throw.
            XmlNodeList tXmlNodeList = ((XmlElement)value).SelectNodes($"Priloha");

            if (tXmlNodeList != null)
            {
                // The count is formatted with ToString; the "0" set above remains if SelectNodes
                // returns null.
                tPocet = tXmlNodeList.Count.ToString();
            }

            return tPocet;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
