/*
 * Lets code that expects a System.IO.Stream read from and write to a COM IStream by forwarding
 * Read, Write, Seek and Flush to the wrapped object held in one field. Read and Seek give the
 * IStream a small block of CoTaskMem to receive a byte count or a new position, read it back and
 * free it in a finally block. Length, Position and SetLength throw NotImplementedException, so
 * callers must not rely on them.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Dialog.Goblin
{
  /// <summary>
  /// Transformuje ComTypes.IStream na .Net Framework - Stream
  /// </summary>
  public class StreamAdaptor : System.IO.Stream
  {
    /// <summary>
    /// The wrapped COM stream, set once in the constructor; every forwarding call goes to it.
    /// </summary>
    IStream inner;

    public StreamAdaptor(IStream stream)
    {
      this.inner = stream;
    }

    public override bool CanRead
    {
      get { return true; }
    }

    public override bool CanSeek
    {
      get { return false; }
    }

    public override bool CanWrite
    {
      get { return true; }
    }

    public override long Length
    {
      get { throw new NotImplementedException(); }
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
      // Passes 0, the value of STREAM_SEEK_SET, as the IStream commit flags.
      this.inner.Commit((int)System.Runtime.InteropServices.ComTypes.STREAM_SEEK.STREAM_SEEK_SET);
    }

    // .dll: #   function read(buffer: tByteBufferPtr; count: Integer; bytesRead: LongWord): HResult; stdcall;
    public override int Read(byte[] buffer, int offset, int count)
    {
      // IStream.Read fills the array from its start, so a nonzero offset is rejected rather than
      // ignored.
      if (offset != 0)
        throw new ArgumentException("musi byt nula", "offset");

      IntPtr ptr = Marshal.AllocCoTaskMem(sizeof(int));
      // Clearing the whole buffer first leaves every byte the stream does not fill at zero, and
      // the fallback below relies on that.
      Array.Clear(buffer, 0, buffer.Length);

      int bytesRead;
      try
      {
        // The stream writes its byte count into this 4-byte slot; starting it at 0 makes a slot
        // the stream never writes read back as 0.
        Marshal.WriteInt32(ptr, 0);
        this.inner.Read(buffer, count, ptr);
        bytesRead = Marshal.ReadInt32(ptr);
      }
      finally
      {
        Marshal.FreeCoTaskMem(ptr);
      }
      if (bytesRead == 0) // .dll fix #
      {
        // When no count is reported, the length is taken as the index of the first zero byte. A
        // buffer holding 41 42 00 gives 2, and a buffer with no zero gives its full length. Data
        // that itself contains a zero byte counts only up to that byte.
        bytesRead = Array.IndexOf(buffer, (byte)0);
        if (bytesRead == -1)
          bytesRead = buffer.Length;
      }

      return bytesRead;
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
      int so; // SeekOrigin
      switch (origin)
      {
        case System.IO.SeekOrigin.Begin:
          so = (int)System.Runtime.InteropServices.ComTypes.STREAM_SEEK.STREAM_SEEK_SET;
          break;
        case System.IO.SeekOrigin.Current:
          so = (int)System.Runtime.InteropServices.ComTypes.STREAM_SEEK.STREAM_SEEK_CUR;
          break;
        case System.IO.SeekOrigin.End:
          so = (int)System.Runtime.InteropServices.ComTypes.STREAM_SEEK.STREAM_SEEK_END;
          break;
        default:
          throw new ArgumentException("Neplatný parametr origin", "origin");
      }
      // An 8-byte slot receives the position the stream reports, and that value is the result; for
      // example, a stream that honours Seek(10, Begin) reports 10.
      IntPtr pos = Marshal.AllocCoTaskMem(sizeof(long));
      try
      {
        Marshal.WriteInt64(pos, 0);
        this.inner.Seek(offset, so, pos);
        return Marshal.ReadInt64(pos);
      }
      finally
      {
        Marshal.FreeCoTaskMem(pos);
      }
    }

    public override void SetLength(long value)
    {
      throw new NotImplementedException();
    }

    // .dll: function write(buffer: tByteBufferPtr; count: Integer; bytesWritten: LongWord): HResult; stdcall;
    public override void Write(byte[] buffer, int offset, int count)
    {
      // The else belongs to the inner if. With count 0 or less nothing is written, and with offset
      // 0 the buffer goes through as it is. IStream.Write takes bytes from the start of the array,
      // so for a nonzero offset the slice is copied first: Write(b, 3, 5) copies b[3] to b[7] into
      // a new 5-byte array. Passing IntPtr.Zero means the written count is not read back.
      if (count > 0)
      if (offset > 0)
      {
        // fix #
        byte[] buf = new byte[count];
        Array.Copy(buffer, offset, buf, 0, buf.Length);
        this.inner.Write(buf, buf.Length, IntPtr.Zero);
      }
      else
        this.inner.Write(buffer, count, IntPtr.Zero);
    }
  }
}
