/*
 * Shows "X" when the bound value yields any text and "" otherwise. This lets the presence of an
 * element be displayed as a checkbox-style mark.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertElementExistsToX : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            // An element that exists but is empty (InnerXml "") counts as absent. Whitespace-only
            // element content counts as present, because XmlConvertString trims only attribute
            // values.
            string tStringResult = string.IsNullOrEmpty(tValueString) ? "" : "X";

            WriteLog($"hodnota={tValueString}|parametr={parameter}|return={tStringResult}");

            return tStringResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
