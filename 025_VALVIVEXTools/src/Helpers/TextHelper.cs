using System;
using System.Text;

namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// Text formatting helpers.
    /// </summary>
    public static class TextHelper
    {
        /// <summary>
        /// Formats the message of an exception and of all its inner exceptions, one per line,
        /// each prefixed by the exception's type name.
        /// </summary>
        public static string FormatExceptionMessage(Exception ex)
        {
            if (ex == null) return null;
            var sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (sb.Length > 0) sb.AppendLine();
                sb.Append(e.GetType().FullName).Append(": ").Append(e.Message);
            }
            return sb.ToString();
        }
    }
}
