/*
 * Turns a three-digit insurance administrator code into display text made of the code, a dash and
 * the administrator's name. Six codes are recognized: 101 to 105 and 199. The text comes from
 * XmlConvertString and the result is logged.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertSpravcePojisteni : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            string tStringResult;

            // Matching is exact against the whole text. Element content is not trimmed, so "101 "
            // with a trailing space is not recognized.
            switch (tValueString)
            {
                case "101":
                    tStringResult = "101 - Česká správa sociálního zabezpečení";
                    break;
                case "102":
                    tStringResult = "102 - Ministerstvo vnitra - bezpečností sbory ČR";
                    break;
                case "103":
                    tStringResult = "103 - Ministerstvo obrany";
                    break;
                case "104":
                    tStringResult = "104 - Vězeňská skužba ČR";
                    break;
                case "105":
                    tStringResult = "105 - Generální ředitelství cel";
                    break;
                case "199":
                    tStringResult = "199 - Zahraniční správce";
                    break;
                default:
                    // This placeholder also covers empty or missing input, so an absent code shows
                    // "????" instead of a blank.
                    tStringResult = "????";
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
