/*
 * Lets a .NET Stream be handed to native code as a COM IStream: reads, writes and seeks pass
 * straight to the wrapped stream, and Stat fills in its length and the current time. Clone,
 * CopyTo, region locking, Revert and SetSize throw NotImplementedException, so a native caller
 * sees those calls fail. Commit does nothing because every write already goes directly to the
 * inner stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Dialog
{
    public class UnmanagedStreamWrapper : IStream
    {
        /// <summary>
        /// The wrapped stream is never disposed here, so whoever created it keeps ownership of it.
        /// </summary>
        private Stream innerStream;

        public UnmanagedStreamWrapper(Stream inner)
        {
            this.innerStream = inner;
        }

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

        /// <summary>
        /// The count actually read may be below cb near the end of the stream. It is written back
        /// as a 32-bit value only when the caller passed a non-null pcbRead pointer.
        /// </summary>
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            long rr = innerStream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, (int)rr);
            }
        }

        public void Revert()
        {
            throw new NotImplementedException("IStream: Revert");
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long rr = 0;
            // A stream that cannot seek is left where it is, and the reported new position is 0.
            if (innerStream.CanSeek)
            {
                SeekOrigin pos = SeekOrigin.Begin;
                // IStream origin codes 0, 1 and 2 match SeekOrigin Begin, Current and End, so they
                // are compared directly; any other code is treated as Begin.
                if (dwOrigin == (int)System.IO.SeekOrigin.Current)
                    pos = System.IO.SeekOrigin.Current;
                else if (dwOrigin == (int)System.IO.SeekOrigin.End)
                    pos = System.IO.SeekOrigin.End;

                rr = innerStream.Seek(dlibMove, pos);
            }

            if (plibNewPosition != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.WriteInt64(plibNewPosition, rr);
            }
        }

        public void SetSize(long libNewSize)
        {
            throw new NotImplementedException("IStream: SetSize");
        }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();

            DateTime now = DateTime.Now;
            long dtm = now.ToFileTime();

            pstatstg.cbSize = innerStream.Length;
            pstatstg.type = 2; // file
            pstatstg.grfMode = 0;
            pstatstg.grfLocksSupported = 2; // LOCK_EXCLUSIVE

            // The 64-bit FILETIME is split into halves: the upper 32 bits go to dwHighDateTime and
            // the lower 32 bits to dwLowDateTime. The access time then copies the same value.
            pstatstg.mtime.dwHighDateTime = (int)(dtm >> 32);
            pstatstg.mtime.dwLowDateTime = (int)(dtm & 4294967295);
            pstatstg.atime = pstatstg.mtime;
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("IStream: UnlockRegion");
        }

        /// <summary>
        /// Stream.Write either writes all cb bytes or throws, so cb itself is reported as the
        /// written count.
        /// </summary>
        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        private void Write(byte[] buf, int offset, int len)
        {
            innerStream.Write(buf, offset, len);
        }
    }
}
