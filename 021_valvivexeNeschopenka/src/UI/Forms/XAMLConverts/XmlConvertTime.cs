/*
 * Renders a bound XML time as zero-padded HH:mm. The text is parsed as a TimeSpan with the
 * invariant culture, and text that does not parse renders as "".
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
    class XmlConvertTime : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // MinValue marks "not parsed", and the final check turns it into "".
            TimeSpan tTime = TimeSpan.MinValue;
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            if (TimeSpan.TryParse(tValueString, CultureInfo.InvariantCulture, out TimeSpan tLocalTimeSpan))
            {
                tTime = tLocalTimeSpan;
            }
            string tStringResult = "";
            if (tTime != TimeSpan.MinValue)
            {
                // Only the Hours and Minutes components are used, so days and seconds are dropped:
                // "1.02:05:30" gives "02:05", and "7:3" gives "07:03".
                tStringResult = $"{tTime.Hours.ToString().PadLeft(2, '0')}:{tTime.Minutes.ToString().PadLeft(2, '0')}";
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
