/*
 * Spaces out a personal identification number one character at a time, with " / " after the sixth
 * character. Only 9- or 10-character values are formatted; every other length gives "".
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertRodneCislo : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            string tStringResult = "";

            // "1234567890" becomes "1 2 3 4 5 6 / 7 8 9 0", and "123456789" becomes "1 2 3 4 5 6 /
            // 7 8 9". The characters are not checked to be digits. Element content is not trimmed,
            // so surrounding whitespace changes the length and gives "".
            if (tValueString.Length == 10)
            {
                tStringResult = $"{tValueString[0]} {tValueString[1]} {tValueString[2]} {tValueString[3]} {tValueString[4]} {tValueString[5]} / {tValueString[6]} {tValueString[7]} {tValueString[8]} {tValueString[9]}";
            } else if (tValueString.Length == 9)
            {
                tStringResult = $"{tValueString[0]} {tValueString[1]} {tValueString[2]} {tValueString[3]} {tValueString[4]} {tValueString[5]} / {tValueString[6]} {tValueString[7]} {tValueString[8]}";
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
