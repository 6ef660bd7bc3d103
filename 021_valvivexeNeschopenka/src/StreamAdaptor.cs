/*
 * Presents a COM IStream as a .NET Stream that cannot seek by position property and does not
 * report its length. Reads and writes go straight to the inner IStream; the byte counts and new
 * positions it returns are passed back through small blocks of unmanaged memory that each call
 * allocates and frees.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace valvivex.eNeschopenka
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class StreamAdaptor : Stream
    {
        /// <summary>
        /// The wrapped COM stream; every member works on it directly.
        /// </summary>
        public IStream inner;

        public StreamAdaptor(IStream stream)
        {
            inner = stream;
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override void Flush()
        {
            // Commit flag 0 asks the COM stream for a default commit.
            inner.Commit(0);
        }

        public override long Length => throw new NotImplementedException();

        public override long Position
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Only offset 0 is supported, because the inner Read always fills from the start of the
        /// buffer.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (offset != 0) throw new ArgumentException("musi byt nula", nameof(offset));
            IntPtr bytesRead = Marshal.AllocCoTaskMem(sizeof(int));
            // Cleared so that bytes the inner stream did not write stay zero for the fallback
            // below.
            Array.Clear(buffer, 0, count);
            int nBytesRead;
            try
            {
                Marshal.WriteInt32(bytesRead, 0);
                inner.Read(buffer, count, bytesRead);
                nBytesRead = Marshal.ReadInt32(bytesRead);
            }
            finally
            {
                Marshal.FreeCoTaskMem(bytesRead);
            }
            // If the stream reports 0 bytes read, the length is taken as the position of the first
            // zero byte; for count 8 with three non-zero bytes written, the result is 3, and with
            // no zero byte it is count.
            if (nBytesRead == 0)
            {
                nBytesRead = Array.IndexOf<byte>(buffer, 0, 0, count);
                if (nBytesRead == -1) nBytesRead = count;
            }
            return nBytesRead;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // The values 0, 1 and 2 are the COM STREAM_SEEK_SET, STREAM_SEEK_CUR and
            // STREAM_SEEK_END codes.
            int nOrigin;
            switch (origin)
            {
                case SeekOrigin.Begin: nOrigin = 0; break;
                case SeekOrigin.Current: nOrigin = 1; break;
                case SeekOrigin.End: nOrigin = 2; break;
                default: throw new ArgumentException("Neplatný parametr origin", nameof(origin));
            }
            IntPtr pNewPos = Marshal.AllocCoTaskMem(sizeof(long));
            try
            {
                Marshal.WriteInt64(pNewPos, 0);
                inner.Seek(offset, nOrigin, pNewPos);
                return Marshal.ReadInt64(pNewPos);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pNewPos);
            }
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (count > 0)
            {
                // A non-zero offset copies the slice into a new array, since the inner Write takes
                // no offset; a null pointer skips the written-count report.
                if (offset > 0)
                {
                    byte[] buf = new byte[count];
                    Array.Copy(buffer, offset, buf, 0, buf.Length);
                    inner.Write(buf, buf.Length, IntPtr.Zero);
                }
                else
                {
                    inner.Write(buffer, count, IntPtr.Zero);
                }
            }
        }
    }
}
