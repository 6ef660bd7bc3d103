/*
 * Wraps a COM IStream as a forward-only managed Stream so that XmlDocument.Load can read a
 * definition the host passes through COM. Read and Write forward to the IStream, which always
 * works from array index zero, so Write copies any offset slice into a new array first. Length,
 * Position and SetLength throw, so only sequential readers can use it. Flush commits the stream
 * and only traces failures.
 */
#define TRACE
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Dialog.Goblin
{
    /// <summary>
    /// Třída převádí rozhraní COM IStream na rozhraní managed Stream, takže nad ním může byt použita knihovna XML
    /// </summary>
    public class StreamAdaptor : Stream
    {
        private IStream inner;

        public StreamAdaptor(IStream stream)
        {
            inner = stream;
        }

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override long Length
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override long Position
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override void Flush()
        {
            try
            {
                // Writes zero bytes and then calls Commit(0), where 0 is the default commit flag.
                // Any COM failure here is traced and swallowed, so Flush never throws.
                inner.Write(new byte[0], 0, IntPtr.Zero);
                inner.Commit(0);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // IStream.Read has no offset argument, so only reads into the start of the buffer are
            // accepted; any other offset throws ArgumentException.
            if (offset != 0)
            {
                throw new ArgumentException("musi byt nula", "offset");
            }

            IntPtr read = Marshal.AllocCoTaskMem(sizeof(int));

            // The whole buffer is cleared before the read.
            Array.Clear(buffer, 0, buffer.Length);

            // read points to unmanaged memory that receives the number of bytes read.
            int res;
            try
            {
                inner.Read(buffer, count, read);
                res = Marshal.ReadInt32(read);
            }
            finally
            {
                Marshal.FreeCoTaskMem(read);
            }
            // The length is the byte count reported by the stream. Only when it is zero is the
            // index of the first zero byte used instead.
            if (res == 0)
            {
                //mozna, ze se nepodarilo precist zadnou bajt, zkusme najit, kde retezec konci
                res = Array.IndexOf(buffer, (byte)0);
                if (res == -1)
                {
                    res = buffer.Length;
                }
            }
            return res;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            int whence;
            // Maps SeekOrigin onto the COM STREAM_SEEK values 0 (set), 1 (current) and 2 (end);
            // any other value throws ArgumentException.
            switch (origin)
            {
                case SeekOrigin.Begin:
                    whence = 0;
                    break;
                case SeekOrigin.Current:
                    whence = 1;
                    break;
                case SeekOrigin.End:
                    whence = 2;
                    break;
                default:
                    throw new ArgumentException("Neplatný parametr origin", "origin");
            }

            nint newPos = Marshal.AllocCoTaskMem(sizeof(long));

            try
            {
                inner.Seek(offset, whence, newPos);

                return Marshal.ReadInt64(newPos);
            }
            finally
            {
                Marshal.FreeCoTaskMem(newPos);
            }
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // A zero count writes nothing. An offset slice is copied because IStream.Write always
            // starts at index zero of the array it receives.
            if (count > 0)
            {
                if (offset > 0)
                {
                    //data musi rohodne zacinat od offsetu 0

                    byte[] data = new byte[count];
                    Array.Copy(buffer, offset, data, 0, data.Length);
                    inner.Write(data, data.Length, IntPtr.Zero);
                }
                else
                {
                    inner.Write(buffer, count, IntPtr.Zero);
                }
            }
        }

    }
}
