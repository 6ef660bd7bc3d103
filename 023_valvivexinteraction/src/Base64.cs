/*
 * Converts text to and from Base64 through UTF-8, for example "abc" to "YWJj". Both methods return
 * an empty string for null or empty input and for any failure, so an empty result does not say
 * which of these happened.
 */
using System;
using System.Text;

namespace valvivex.interaction
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Base64
    {
        public static string Encode(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                return "";

            try
            {
                var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(plainTextBytes);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string Decode(string base64EncodedData)
        {

            if (string.IsNullOrEmpty(base64EncodedData))
                return "";

            try
            {
                // Text that is not valid Base64 throws here and comes back as an empty string.
                var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
                return Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
