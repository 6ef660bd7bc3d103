// A COM IStream over a .NET stream, as the native host hands the parts (also as VALVIVEX.Tools' declaration of it).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Host
{
    public class ManagedIStream : IStream, VALVIVEX.Tools.ComTypes.IStream
    {
        readonly Stream stream;

        public ManagedIStream(Stream stream)
        {
            this.stream = stream;
        }

        public static void CopyTo(IStream source, Stream target)
        {
            var buffer = new byte[8192];
            IntPtr read = Marshal.AllocHGlobal(4);
            try
            {
                source.Seek(0, 0, IntPtr.Zero);
                while (true)
                {
                    source.Read(buffer, buffer.Length, read);
                    int n = Marshal.ReadInt32(read);
                    if (n <= 0) break;
                    target.Write(buffer, 0, n);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(read);
            }
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int n = stream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, n);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero) Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero) Marshal.WriteInt64(plibNewPosition, position);
        }

        public void SetSize(long libNewSize) => stream.SetLength(libNewSize);

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            var buffer = new byte[cb];
            int n = stream.Read(buffer, 0, (int)cb);
            pstm.Write(buffer, n, IntPtr.Zero);
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt64(pcbRead, n);
            if (pcbWritten != IntPtr.Zero) Marshal.WriteInt64(pcbWritten, n);
        }

        public void Commit(int grfCommitFlags) => stream.Flush();

        public void Revert() { }

        public void LockRegion(long libOffset, long cb, int dwLockType) { }

        public void UnlockRegion(long libOffset, long cb, int dwLockType) { }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { cbSize = stream.Length, type = 2 };
        }

        public void Clone(out IStream ppstm) => ppstm = new ManagedIStream(stream);
    }
}
