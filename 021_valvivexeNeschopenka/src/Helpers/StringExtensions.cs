using System.Globalization;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Helpers
{
    /// <summary>
    /// Převody hodnot elementů z XML uživatele.
    /// </summary>
    [ComVisible(false)]
    public static class StringExtensions
    {
        /// <summary>Hodnota (text nebo číslo) jako int; co nelze převést, dá výchozí hodnotu.</summary>
        public static int ToInt(this object value, int defaultValue)
        {
            return int.TryParse(System.Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        /// <summary>"1", "true", "ano" (bez ohledu na velikost písmen) je true, jinak false.</summary>
        public static bool ToBool(this string value)
        {
            switch (value?.Trim().ToLowerInvariant())
            {
                case "1":
                case "true":
                case "ano":
                    return true;
                default:
                    return false;
            }
        }
    }
}
