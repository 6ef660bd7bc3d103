using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace valvivex.eNeschopenka.Tools
{
    /// <summary>
    /// Drobné převody textů a dat.
    /// </summary>
    [ComVisible(false)]
    public static class Tool
    {
        public static bool IsNullOrEmpty(string value) => string.IsNullOrEmpty(value);

        public static bool IsNotNullOrEmpty(string value) => !string.IsNullOrEmpty(value);

        /// <summary>Zda text je pole JSON (začíná '[').</summary>
        public static bool IsJsonArray(string value) => value != null && value.TrimStart().StartsWith("[");

        /// <summary>Text bez diakritiky; znaky mimo ASCII, které nejdou rozložit, nahradí '?' (pro hlavičky HTTP).</summary>
        public static string ToAscii(string value)
        {
            if (value == null)
                return null;
            var sb = new StringBuilder();
            foreach (char c in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;
                sb.Append(c < 128 ? c : '?');
            }
            return sb.ToString();
        }

        public static int ToInt(string value) => int.Parse(value.Trim(), CultureInfo.InvariantCulture);

        public static DateTime ToDateTime(string value, string format) => DateTime.ParseExact(value.Trim(), format, CultureInfo.InvariantCulture);

        /// <summary>Zda datum leží v intervalu [od, do]; chybějící mez interval neomezuje.</summary>
        public static bool DateBetween(DateTime date, DateTime? from, DateTime? to)
        {
            return (from == null || date >= from.Value) && (to == null || date <= to.Value);
        }
    }
}
