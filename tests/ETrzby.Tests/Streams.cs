using System.IO;
using System.Text;
using Host;

namespace ETrzby.Tests
{
    static class Streams
    {
        /// <summary>The XML text as the host's stream (UTF-8; the module's own ToXml declares UTF-16, so its declaration is dropped).</summary>
        public static ManagedIStream Of(string text) =>
            new ManagedIStream(new MemoryStream(Encoding.UTF8.GetBytes(System.Text.RegularExpressions.Regex.Replace(text, @"^<\?xml[^>]*\?>", ""))));

        public static string Text(MemoryStream stream) => Encoding.UTF8.GetString(stream.ToArray());
    }
}
