/*
 * Exposes a .NET Stream to COM code as an IStream. Read, Write, Seek and Stat pass through to the
 * wrapped stream and report counts or positions through optional native pointers. Commit does
 * nothing, and the remaining members throw NotImplementedException. The wrapper never disposes the
 * stream it was given.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace valvivex.interaction
{
    public class UnmanagedStreamWrapper: IStream
    {
        Stream innerStream;


        public UnmanagedStreamWrapper(Stream inner) { innerStream = inner; }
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
            int bytesRead = innerStream.Read(pv, 0, cb);
            // COM callers may pass a null pointer when they do not want the count. Otherwise the
            // actual number read is written, which is smaller than cb near the end of the stream.
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, bytesRead);
            }
        }

        public void Revert()
        {
            throw new NotImplementedException("IStream: Revert");
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // Stays 0 when the stream cannot seek, so a non-seekable stream reports position 0
            // without moving.
            long newPosition = 0;
            if (innerStream.CanSeek)
            {
                var seekOrigin = SeekOrigin.Begin;
                // Origin values 1 and 2 mean the current position and the end. 0 and any other
                // value seek from the beginning.
                switch (dwOrigin)
                {
                    case 1:
                        seekOrigin = SeekOrigin.Current;
                        break;
                    case 2:
                        seekOrigin = SeekOrigin.End;
                        break;
                }
                newPosition = innerStream.Seek(dlibMove, seekOrigin);
            }
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, newPosition);
            }
        }

        public void SetSize(long libNewSize)
        {
            throw new NotImplementedException("IStream: SetSize");
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG();
            var dateTime = DateTime.Now;
            var dateAsLong = dateTime.ToFileTime();
            const int STGTY_STREAM = 2;
            const int STGM_DIRECT = 0x00000000;
            const int STGM_READ = 0x00000000;
            const int LOCK_EXCLUSIVE = 0x2;

            // Stream.Length throws NotSupportedException on a stream that cannot seek.
            pstatstg.cbSize = innerStream.Length;
            pstatstg.type = STGTY_STREAM;
            pstatstg.grfMode = STGM_DIRECT | STGM_READ;
            pstatstg.grfLocksSupported = LOCK_EXCLUSIVE;
            // FILETIME holds the 64-bit value as two 32-bit halves: the high word takes the upper
            // 32 bits and the low word the lower 32. Both the modified and access times report the
            // moment of the call, while the creation time stays zero.
            pstatstg.mtime.dwHighDateTime = (int)(dateAsLong >> 32);
            pstatstg.mtime.dwLowDateTime = (int)(dateAsLong & 0xFFFFFFFF);
            pstatstg.atime = pstatstg.mtime;
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("IStream: UnlockRegion");
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                // Reports the full cb, since Stream.Write either writes every byte or throws.
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }
        void Write(byte[] buf, int offset, int len)
        {
            innerStream.Write(buf, offset, len);
        }

        #endregion
    }
}
