/*
 * Converts text to and from Base64 by way of UTF-8 bytes, and PodaniHandler uses Decode to turn a
 * stored document back into XML text. Decode throws when the input is not valid Base64.
 */
namespace valvivex.eNeschopenka {
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    [ComVisible(false)]
    public static class Base64 {

        public static string Encode(string plainText) {

            var textBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            return Convert.ToBase64String(textBytes);
        }

        public static string Decode(string base64EncodedData) {

            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);

            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
