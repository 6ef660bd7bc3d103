/*
 * Extension helpers that decode a stream's bytes as UTF-8 text and check strings for null or
 * empty.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace valvivex.HttpServiceHelpers
{

    /// <summary>
    /// Rožšířeníí metod
    /// </summary>
    [ComVisible(false)]
    public static class HttpNetSenderExtension
    {

        /// <summary>
        /// Převod obsahu streamu na string
        /// </summary>
        public static string StreamToString(this Stream obj)
        {
            if (obj is null) return null;
            string content = null;
            try
            {
                // Any exception inside is swallowed and yields null, for example a stream that
                // cannot be read.
                switch (obj)
                {
                    // ToArray returns the whole buffer regardless of Position, so a MemoryStream
                    // is always decoded from its first byte and its Position is left at 0.
                    case MemoryStream message:
                        obj.Position = 0;
                        content = System.Text.Encoding.UTF8.GetString(message.ToArray());
                        break;
                    default:
                        using (MemoryStream message = new MemoryStream())
                        {
                            // Copies from the current position to the end, then rewinds a seekable
                            // stream so the caller can read it again.
                            obj.CopyTo(message);
                            if (obj.CanSeek) obj.Seek(0, SeekOrigin.Begin);
                            content = Encoding.UTF8.GetString(message.ToArray());
                        }
                        break;
                }
                
            }
            catch
            {

            }
            return content;
        }

        /// <summary>
        /// Kontrola, zda není obsah této stringové instance prázdný
        /// </summary>
        public static bool IsNotNullOrEmpty(this String value)
        {
            // As an extension method it can be called on a null reference: a null string gives
            // false here and true in IsNullOrEmpty.
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Kontrola, zda je obsah této stringové instance prázdný
        /// </summary>
        public static bool IsNullOrEmpty(this String value)
        {
            return string.IsNullOrEmpty(value);
        }

    }

}
