/*
 * Groups a bound postal-code text as three digits, a space and two digits, so "11000" becomes "110
 * 00". The text comes from XmlConvertString and the result is logged.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertPSC : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            string tStringResult = tValueString;

            // Reformats only when the trimmed text is longer than 4 characters, and then uses its
            // first 5: "123456" becomes "123 45". Shorter text is returned unchanged and
            // untrimmed, so "1234" stays "1234".
            if (tValueString.Trim().Length > 4)
            {
                tStringResult = $"{tValueString.Trim().Substring(0, 3)} {tValueString.Trim().Substring(3, 2)}";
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
