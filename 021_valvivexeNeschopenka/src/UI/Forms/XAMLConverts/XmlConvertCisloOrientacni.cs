/*
 * Formats a bound XML value as a suffix that follows a preceding number. Non-empty text gets a "/
 * " prefix, so "12" becomes "/ 12"; empty text stays empty.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
	class XmlConvertCisloOrientacni : XmlConvertBase, IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			string tResult = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();

            WriteLog($"hodnota={tResult}|parametr={parameter}");

            // Without this guard a missing value would still render a bare "/ " separator. The log
            // line above records the value before the prefix is added.
            if (tResult != "")
			{
				tResult = "/ " + tResult;
			}

			return tResult;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
