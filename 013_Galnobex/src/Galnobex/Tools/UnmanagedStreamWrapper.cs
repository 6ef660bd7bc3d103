/*
 * Exposes a .NET Stream through the COM IStream interface so native code can read, write and seek
 * it. StreamConventor.ToXmlDocument passes it to a DOM document's save method to capture the
 * output in a MemoryStream. Read, Write, Seek and Stat forward to the wrapped stream, Commit does
 * nothing because writes land directly in it, and each other member throws
 * NotImplementedException. The wrapper never disposes the inner stream.
 */
using Galnobex.Tools.logger;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Galnobex.Tools
{
    public class UnmanagedStreamWrapper : IStream
    {
        private const int STREAM_SEEK_CUR = 1;
        private const int STREAM_SEEK_END = 2;

        private Stream innerStream;

        public UnmanagedStreamWrapper(Stream inner)
        {
            innerStream = inner;
        }

        #region IStream Members

        public void Clone(out IStream ppstm)
        {
            throw new NotImplementedException("IStream: Clone");
        }

        public void Commit(int grfCommitFlags)
        {
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            throw new NotImplementedException("IStream: CopyTo");
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("IStream: LockRegion");
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // The count actually read is written to pcbRead without a null check, so callers must
            // supply a valid pointer; at end of stream the count is 0.
            Marshal.WriteInt32(pcbRead, innerStream.Read(pv, 0, cb));
        }

        public void Revert()
        {
            throw new NotImplementedException("IStream: Revert");
        }

        /// <summary>
        /// For a stream that cannot seek, nothing moves and 0 is reported. Any origin other than
        /// current or end is treated as the start, so dwOrigin 2 with dlibMove 0 moves to the end
        /// and reports Length.
        /// </summary>
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = 0;
            if (innerStream.CanSeek)
            {
                SeekOrigin origin = SeekOrigin.Begin;
                //From the SDK: These values come from the STREAM_SEEK enumeration.
                //typedef enum {
                //	STREAM_SEEK_SET = 0,
                //	STREAM_SEEK_CUR = 1,
                //	STREAM_SEEK_END = 2
                //}
                switch (dwOrigin)
                {
                    case STREAM_SEEK_CUR:
                        origin = SeekOrigin.Current;
                        break;
                    case STREAM_SEEK_END:
                        origin = SeekOrigin.End;
                        break;
                    default:
                        origin = SeekOrigin.Begin;
                        break;
                }
                position = innerStream.Seek(dlibMove, origin);
            }
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, position);
            }
        }

        public void SetSize(long libNewSize)
        {
            throw new NotImplementedException("IStream: SetSize");
        }

        /// <summary>
        /// grfStatFlag is ignored and no name is filled in. The creation time stays zero, while the
        /// modification and access times are set to now.
        /// </summary>
        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();

            var date = DateTime.Now;

            var ft = date.ToFileTime();

            pstatstg.cbSize = innerStream.Length;
            pstatstg.type = 2; // STGTY_STREAM

            //Shared for reading, non-transacted, direct
            pstatstg.grfMode = 0;

            pstatstg.grfLocksSupported = 2; // LOCK_ONLY

            // The 64-bit file time is split into its high and low 32-bit halves, and the int casts
            // keep the bit pattern.
            pstatstg.mtime.dwHighDateTime = (int)(ft >> 32);
            pstatstg.mtime.dwLowDateTime = (int)(ft & 0xffffffff);

            pstatstg.atime = pstatstg.mtime;
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("IStream: UnlockRegion");
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            // Stream.Write either writes all bytes or throws, so cb is reported as written.
            Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }
        #endregion

        private void Write(byte[] buf, int offset, int len)
        {
            innerStream.Write(buf, offset, len);
        }
    }
}
