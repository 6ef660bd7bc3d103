/*
 * Copies input to output in 32 KB chunks until Read returns zero; neither stream is rewound,
 * flushed or closed.
 */
using System.IO;

namespace raldezo
{
    public class StreamToolbox
    {
        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[32768];
            int bytesRead;
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }
    }
}
