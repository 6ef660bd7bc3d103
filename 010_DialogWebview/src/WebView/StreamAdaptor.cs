/*
 * Gives a COM IStream as a .NET Stream (UpdateDom reads its XML message through it): the stream is
 * Dialog.Goblin.StreamAdaptor.
 */
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace WebView
{
    internal static class StreamAdaptor
    {
        public static Stream CreateFromIStream(IStream stream)
        {
            return new Dialog.Goblin.StreamAdaptor(stream);
        }
    }
}
