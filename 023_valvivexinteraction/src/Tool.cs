using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace valvivex.interaction
{
    /// <summary>
    /// Drobné převody řetězců, které moduly volají (prázdnost, bool, int, Base64, odstranění diakritiky).
    /// </summary>
    [ComVisible(false)]
    public static class Tool
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary> "1" nebo "true" (bez ohledu na velikost písmen) </summary>
        public static bool IsBool(string value)
        {
            return value != null && (value.Trim() == "1" || value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        public static int ToInt(string value, int defaultValue)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        public static string ToBase64(string value)
        {
            return Base64.Encode(value);
        }

        public static string RemoveDiacritics(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var builder = new StringBuilder(value.Length);
            foreach (char c in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    builder.Append(c);
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
