/*
 * Presents a COM IStream as a .NET Stream by turning each Read, Write, Seek and Flush into the
 * matching IStream call. The static Raw helpers make the same calls for callers holding a bare
 * IStream. IStream.Read and Write always work from the start of the array, so reads demand a zero
 * offset and writes with an offset copy the slice first. Length, Position and SetLength throw, and
 * CanSeek reports false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Dialog.Goblin
{
    /// <summary>
    /// Zpřístupňuje COM stream typu IStream jako .NET Stream.
    /// </summary>
    public class StreamAdaptor : Stream
    {
        private IStream inner;

        public StreamAdaptor(IStream stream)
        {
            inner = stream;
        }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return true; } }

        public override long Length { get { throw new NotImplementedException(); } }

        public override long Position
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Asks for the full buffer.Length bytes. The native stream writes the number read into a
        /// four-byte block of COM task memory, which is read back and then freed before returning.
        /// </summary>
        public static int RawRead(IStream strm, byte[] buffer)
        {
            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
            try
            {
                strm.Read(buffer, buffer.Length, ptr);
                return Marshal.ReadInt32(ptr);
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }
        }

        public static int RawWrite(IStream strm, byte[] buffer)
        {
            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
            try
            {
                strm.Write(buffer, buffer.Length, ptr);

                return Marshal.ReadInt32(ptr);
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }
        }

        /// <summary>
        /// Sends an empty write and then Commit. Any failure is only traced, so Flush never throws.
        /// </summary>
        public override void Flush()
        {
            try
            {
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
            // IStream.Read always fills the array from index 0, so a nonzero offset is refused.
            if (offset != 0)
                throw new ArgumentException("musi byt nula", "offset");

            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
            int ptrRes;
            try
            {
                // The requested region is zeroed first so that the fallback below can find where the data
                // ends.
                Array.Clear(buffer, 0, count);
                inner.Read(buffer, count, ptr);

                ptrRes = Marshal.ReadInt32(ptr);
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }
            // When the native stream reports zero bytes, the count becomes the index of the first
            // zero byte within the requested region, or count if there is none. For example, a buffer that
            // ends up as 5, 7, 0, 0 yields 2.
            if (ptrRes == 0)
            {
                ptrRes = Array.IndexOf<byte>(buffer, 0, 0, count);
                if (ptrRes == -1)
                    ptrRes = count;
            }
            return ptrRes;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            int origintrans;
            // Each SeekOrigin value is mapped to IStream origin code 0, 1 or 2.
            switch (origin)
            {
                case SeekOrigin.Begin: origintrans = 0; break;
                case SeekOrigin.Current: origintrans = 1; break;
                case SeekOrigin.End: origintrans = 2; break;
                default: throw new ArgumentException("Neplatný parametr origin", "origin");
            }
            IntPtr pp = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(long)));
            try
            {
                inner.Seek(offset, origintrans, pp);
                return Marshal.ReadInt64(pp);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pp);
            }
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Nothing is written unless count is greater than zero.
            if (count > 0)
            {
                // IStream.Write takes no offset, so a slice that starts after index 0 is copied
                // into a new array of count bytes, and that array is written.
                if (offset > 0)
                {
                    byte[] outBuffer = new byte[count];
                    Array.Copy(buffer, offset, outBuffer, 0, outBuffer.Length);
                    inner.Write(outBuffer, outBuffer.Length, IntPtr.Zero);
                }
                else
                    inner.Write(buffer, count, IntPtr.Zero);
            }
        }

        /// <summary>
        /// A failed Commit is passed to the logging call together with a stack trace and is not
        /// rethrown.
        /// </summary>
        internal static void RawCommit(IStream strm)
        {
            try
            {
                strm.Commit(0);
            }
            catch (Exception ex)
            {
                valvivex.lib.ValvivexContainer.LogException(ex, "RawCommit failed", new System.Diagnostics.StackTrace(true), null);
            }
        }

        internal static int RawSeek(IStream strm, long dlibMove, int dwOrigin)
        {
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)));
            try
            {
                strm.Seek(dlibMove, dwOrigin, ptr);
                return System.Runtime.InteropServices.Marshal.ReadInt32(ptr);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
            }
        }
    }
}
