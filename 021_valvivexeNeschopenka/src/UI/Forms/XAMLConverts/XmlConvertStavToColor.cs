/*
 * Maps a one-letter status code to a WPF brush for colouring a status display. Six codes (O, S, F,
 * E, B, X) each get their own colour. Any other value gets white. The text comes from
 * XmlConvertString.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Windows.Media;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    [ValueConversion(typeof(string), typeof(string))]
    [ComVisible(false)]
    class XmlConvertStavToColor : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tValueString = new XmlConvertString().Convert(value, targetType, parameter, culture).ToString();
            // A new SolidColorBrush is created on every call; none is shared between bindings.
            Brush tBrush;

            // Matching is exact and case-sensitive on the whole text, so lowercase codes or
            // element content with whitespace fall to the default.
            switch (tValueString)
            {
                case "O":
                    tBrush = new SolidColorBrush(Colors.DarkGreen);
                    break;
                case "S":
                    tBrush = new SolidColorBrush(Colors.DarkGray);
                    break;
                case "F":
                    tBrush = new SolidColorBrush(Colors.Red);
                    break;
                case "E":
                    tBrush = new SolidColorBrush(Colors.DarkBlue);
                    break;
                case "B":
                    tBrush = new SolidColorBrush(Colors.Black);
                    break;
                case "X":
                    tBrush = new SolidColorBrush(Colors.DarkRed);
                    break;
                default:
                    // Empty text also lands here, so a missing status is painted white.
                    tBrush = new SolidColorBrush(Colors.White);
                    break;
            }
            // The brush is written into the log through its ToString text.
            WriteLog($"hodnota={tValueString}|parametr={parameter}|return={tBrush}");
            return tBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
