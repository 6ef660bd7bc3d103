// Stand-in for the message framing used over the Remote Desktop virtual channel, which this platform
// does not have: each message is a header of two little-endian 32-bit integers (type, data length)
// followed by the data.
using System;
using System.IO;

namespace VALVIVEX.Tools.ValvivexTerminal
{
    public static class RdpTerminalProtocol
    {
        public const int HeaderSize = 8;

        /// <summary>Writes one message of type <see cref="MessageType.NormalData"/>.</summary>
        public static void WriteNormalData(Stream stream, byte[] data)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (data == null) throw new ArgumentNullException(nameof(data));
            var header = new byte[HeaderSize];
            BitConverter.GetBytes((int)MessageType.NormalData).CopyTo(header, 0);
            BitConverter.GetBytes(data.Length).CopyTo(header, 4);
            stream.Write(header, 0, header.Length);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>Reads the next header; <see cref="EndOfStreamException"/> when the stream ends.</summary>
        public static MessageHeader ReadHeader(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            var header = new byte[HeaderSize];
            int offset = 0;
            while (offset < HeaderSize)
            {
                int read = stream.Read(header, offset, HeaderSize - offset);
                if (read <= 0) throw new EndOfStreamException();
                offset += read;
            }
            int length = BitConverter.ToInt32(header, 4);
            if (length < 0) throw new InvalidDataException("Negative message length.");
            return new MessageHeader((MessageType)BitConverter.ToInt32(header, 0), length);
        }
    }
}
