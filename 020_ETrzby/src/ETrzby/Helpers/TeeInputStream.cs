/*
 * A read-only stream over another one that also writes every byte read into a second stream (to log the input
 * that was parsed).
 */
using System;
using System.IO;

namespace ETrzby.Helpers
{
    internal sealed class TeeInputStream : Stream
    {
        private readonly Stream _input;
        private readonly Stream _copy;

        public TeeInputStream(Stream input, Stream copy)
        {
            _input = input ?? throw new ArgumentNullException(nameof(input));
            _copy = copy ?? throw new ArgumentNullException(nameof(copy));
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = _input.Read(buffer, offset, count);
            if (read > 0)
                _copy.Write(buffer, offset, read);
            return read;
        }

        public override void Flush() => _copy.Flush();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
