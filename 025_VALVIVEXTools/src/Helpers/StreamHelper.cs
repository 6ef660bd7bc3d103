using System;
using System.IO;

namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// Stream helpers.
    /// </summary>
    public static class StreamHelper
    {
        /// <summary>
        /// Reads exactly <paramref name="count"/> bytes; throws <see cref="EndOfStreamException"/>
        /// when the stream ends before that.
        /// </summary>
        public static byte[] ReadExactBytes(Stream stream, int count)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));
            byte[] result = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(result, offset, count - offset);
                if (read <= 0)
                    throw new EndOfStreamException(string.Format("The stream ended after {0} of {1} bytes.", offset, count));
                offset += read;
            }
            return result;
        }
    }
}
