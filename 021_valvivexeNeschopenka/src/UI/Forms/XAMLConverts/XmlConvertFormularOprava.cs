/*
 * Maps a one-letter form-type code to a Czech label in parentheses. "N" and "A" have their own
 * labels, and every other value, including empty text, gets an unknown-form-type message.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertFormularOprava : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            string tStringResult;

            // Matching is exact and case-sensitive. Element content is not trimmed by
            // XmlConvertString, so " N" or "n" falls to the default.
            switch (tValueString)
            {
                case "N":
                    tStringResult = "(Nové podání)";
                    break;
                case "A":
                    tStringResult = "(Opravné podání)";
                    break;
                default:
                    tStringResult = "Neznámý typ formuláře";
                    break;
            }

            WriteLog($"hodnota={tValueString}|parametr={parameter}|return={tStringResult}");
            return tStringResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
