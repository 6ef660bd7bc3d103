/*
 * Extension helpers for strings: null-or-empty checks in both polarities and removal of accent
 * marks.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace raldezo.Helpers
{
    internal static class StringHelper
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value) == false;
        }

        public static string RemoveDiacritics(this string value)
        {
            // FormD splits an accented letter into its base letter plus combining marks, and the
            // loop keeps every char that is not a NonSpacingMark. For example "é" becomes "e"
            // followed by U+0301, and only "e" is kept. The result stays decomposed, and a null
            // value throws when Normalize is called.
            string normalizedString = value.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return stringBuilder.ToString();
        }
    }
}
