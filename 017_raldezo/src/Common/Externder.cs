using System;

namespace raldezo.Common
{
    /// <summary>
    /// Class for object exLibrary - extender library
    /// </summary>
    static class Externder
    {
        /// <summary>
        /// extention of string for converting to int
        /// </summary>
        /// <param name="value">value for converting</param>
        /// <param name="defaultValue">value use when error by conversion</param>
        /// <returns></returns>
        internal static int ToInt(this string value, int defaultValue)
        {
            if (int.TryParse(value, out int result))
            {
                return result;
            }
            return defaultValue;
        }
        /// <summary>
        /// extention for string IsNullOrEmpty
        /// </summary>
        /// <param name="value">value for testing</param>
        /// <returns></returns>
        internal static bool IsNullOrEmpty(this String value)
         => String.IsNullOrEmpty(value);
    }
}
