/*
 * Exposes a .NET Stream through the COM IStream interface, so native code can read, write and seek
 * it. Read, Write and Seek forward to the wrapped stream and report counts through caller-supplied
 * pointers when those are non-null. Stat fills in size, type and the current time, and Commit does
 * nothing. The remaining IStream members throw NotImplementedException.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.IO;

namespace valvivex.eNeschopenka
{


    [System.Runtime.InteropServices.ComVisible(false)]
    public class UnmanagedStreamWrapper : IStream
    {
        /// <summary>
        /// Not owned: nothing here closes or disposes it.
        /// </summary>
        private Stream innerStream;

        /// <summary>
        /// Creates  a wrapper around the inner stream object.
        /// </summary>
        /// <param name="inner">The Stream object that we are wrapping.</param>
        public UnmanagedStreamWrapper(Stream inner)
        {
            innerStream = inner;
        }

        public void Clone(out IStream ppstm)
        {
            throw new NotImplementedException("IStream: Clone");
        }

        /// <summary>
        /// A no-op, since writes go straight to the inner stream.
        /// </summary>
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
        /// A null pcbRead means the caller does not want the count, so the write is skipped.
        /// </summary>
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = innerStream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Revert()
        {
            throw new NotImplementedException("IStream: Revert");
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long newPos = 0;
            // A stream that cannot seek is left alone, and 0 is reported as the new position.
            if (innerStream.CanSeek)
            {
                SeekOrigin orig = SeekOrigin.Begin;
                // Codes 1 and 2 map to Current and End; 0 and any other value fall back to Begin.
                switch (dwOrigin)
                {
                    case 1:
                        orig = SeekOrigin.Current;
                        break;
                    case 2:
                        orig = SeekOrigin.End;
                        break;
                }
                newPos = innerStream.Seek(dlibMove, orig);
            }
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, newPos);
            }

        }

        public void SetSize(long libNewSize)
        {
            throw new NotImplementedException("IStream: SetSize");
        }

        /// <summary>
        /// ctime stays zero; mtime and atime are set to the time of the call, not to the stream's
        /// real history.
        /// </summary>
        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
            DateTime now = DateTime.Now;
            long cTime = now.ToFileTime();

            // Reads the inner stream's Length, so this call fails on streams that cannot report
            // it.
            pstatstg.cbSize = innerStream.Length;
            pstatstg.type = 2; // STGTY_STREAM
            pstatstg.grfMode = 0;
            pstatstg.grfLocksSupported = 2; //LOCK_EXCLUSIVE = 2

            // The 64-bit FILETIME is split into its upper and lower 32 bits, and the cast keeps
            // the bit pattern of the low half.
            pstatstg.mtime.dwHighDateTime = (int)(cTime >> 32);      //dwHighDateTime
            pstatstg.mtime.dwLowDateTime = (int)(cTime & 0xFFFFFFFF);      //dwLowDateTime

            pstatstg.atime = pstatstg.mtime;

        }


        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("IStream: UnlockRegion");
        }

        /// <summary>
        /// The count reported is always the requested cb, because a .NET Write either writes all
        /// bytes or throws.
        /// </summary>
        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        private void Write(byte[] buf, int offset, int len)
        {
            innerStream.Write(buf, offset, len);
        }


    }



}
