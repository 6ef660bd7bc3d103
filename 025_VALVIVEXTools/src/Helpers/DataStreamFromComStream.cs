using System;
using System.IO;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.ComTypes;

namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// A .NET <see cref="Stream"/> that reads from and writes to a COM <see cref="IStream"/>.
    /// Disposing the wrapper leaves the COM stream to its owner.
    /// </summary>
    public class DataStreamFromComStream : Stream
    {
        private const int STREAM_SEEK_SET = 0;
        private const int STREAM_SEEK_CUR = 1;
        private const int STREAM_SEEK_END = 2;
        private const int STATFLAG_NONAME = 1;

        private IStream _comStream;

        public DataStreamFromComStream(IStream comStream)
        {
            _comStream = comStream ?? throw new ArgumentNullException(nameof(comStream));
        }

        private IStream ComStream
        {
            get
            {
                if (_comStream == null) throw new ObjectDisposedException(GetType().Name);
                return _comStream;
            }
        }

        public override bool CanRead => _comStream != null;
        public override bool CanSeek => _comStream != null;
        public override bool CanWrite => _comStream != null;

        public override long Length
        {
            get
            {
                ComStream.Stat(out var stat, STATFLAG_NONAME);
                return stat.cbSize;
            }
        }

        public override long Position
        {
            get => Seek(0, SeekOrigin.Current);
            set => Seek(value, SeekOrigin.Begin);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null) throw new ArgumentNullException(nameof(buffer));
            if (offset < 0 || count < 0 || offset + count > buffer.Length) throw new ArgumentOutOfRangeException(nameof(count));
            if (count == 0) return 0;

            byte[] data = offset == 0 ? buffer : new byte[count];
            IntPtr pcbRead = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                Marshal.WriteInt32(pcbRead, 0);
                ComStream.Read(data, count, pcbRead);
                int read = Marshal.ReadInt32(pcbRead);
                if (offset != 0) Buffer.BlockCopy(data, 0, buffer, offset, read);
                return read;
            }
            finally
            {
                Marshal.FreeHGlobal(pcbRead);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null) throw new ArgumentNullException(nameof(buffer));
            if (offset < 0 || count < 0 || offset + count > buffer.Length) throw new ArgumentOutOfRangeException(nameof(count));
            if (count == 0) return;

            byte[] data = buffer;
            if (offset != 0)
            {
                data = new byte[count];
                Buffer.BlockCopy(buffer, offset, data, 0, count);
            }
            ComStream.Write(data, count, IntPtr.Zero);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            int dwOrigin = origin == SeekOrigin.Begin ? STREAM_SEEK_SET : origin == SeekOrigin.Current ? STREAM_SEEK_CUR : STREAM_SEEK_END;
            IntPtr newPosition = Marshal.AllocHGlobal(sizeof(long));
            try
            {
                Marshal.WriteInt64(newPosition, 0);
                ComStream.Seek(offset, dwOrigin, newPosition);
                return Marshal.ReadInt64(newPosition);
            }
            finally
            {
                Marshal.FreeHGlobal(newPosition);
            }
        }

        public override void SetLength(long value)
        {
            ComStream.SetSize(value);
        }

        public override void Flush()
        {
            ComStream.Commit(0);
        }

        protected override void Dispose(bool disposing)
        {
            _comStream = null;
            base.Dispose(disposing);
        }
    }
}
