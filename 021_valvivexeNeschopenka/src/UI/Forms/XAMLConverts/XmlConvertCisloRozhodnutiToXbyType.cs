/*
 * Shows "X" when the bound value matches a category listed in the string converter parameter,
 * otherwise "". The value text comes from XmlConvertString, and the result is logged.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Linq;

using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertCisloRozhodnutiToXbyType : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            bool IsNumeric = int.TryParse(tValueString, out int tInt);
            // If Tool.IsNullOrEmpty reports the parameter empty, the result is "". If the
            // parameter contains "0" and the value parses as an int, the result is "X". Otherwise
            // the result is "X" only when the value's last character appears in the parameter;
            // with parameter "12", value "AB2" gives "X" and "AB3" gives "". A non-string
            // parameter throws InvalidCastException.
            string tStringReturn = Tool.IsNullOrEmpty((string) parameter) ? "" : ((string) parameter).Contains("0") & IsNumeric ? "X" : tValueString != "" && ((string)parameter).Contains(tValueString.Substring(tValueString.Length-1)) ? "X" : "";

            WriteLog($"hodnota={tValueString}|parametr={parameter}|return={tStringReturn}");

            return tStringReturn;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
