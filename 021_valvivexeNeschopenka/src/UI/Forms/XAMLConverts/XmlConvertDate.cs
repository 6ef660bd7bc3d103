/*
 * Renders a bound XML date as dd.MM.yyyy text. The text is parsed with the invariant culture, and
 * text that does not parse renders as "".
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Data;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertDate : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // MinValue marks "not parsed"; a parsed value equal to MinValue also renders "".
            DateTime tDate = DateTime.MinValue;
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            // AssumeLocal treats text without a zone as local time. Text that carries an offset is
            // converted to local time, which can move the displayed day.
            if (DateTime.TryParse(tValueString, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime tLocalTime))
            {
                tDate = tLocalTime;
            }
            string tStringResult = "";
            if (tDate != DateTime.MinValue)
            {
                tStringResult = tDate.ToString("dd.MM.yyyy");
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
