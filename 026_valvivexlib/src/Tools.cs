using System;
using System.Globalization;
using System.Net.Mail;
using System.Text;

namespace valvivex.lib
{
    /// <summary>
    /// Small string helpers of the program.
    /// </summary>
    public static class Tools
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True for one plain address such as name@domain.cz.
        /// </summary>
        public static bool IsValidEmail(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            try
            {
                var address = new MailAddress(value.Trim());
                return address.Address == value.Trim() && address.Host.Contains(".");
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// The text without accents ("Příliš žluťoučký" gives "Prilis zlutoucky").
        /// </summary>
        public static string WithoutDiacritics(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var sb = new StringBuilder(value.Length);
            foreach (char c in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
