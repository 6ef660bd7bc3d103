using System.IO;
using System.Net;
using Dialog;
using Dialog.Goblin;
using raldezo.NCC;
using raldezo.PCDR;
using Xunit;

namespace raldezo.Tests
{
    /// <summary> Cases the mends of issue 28 put right: each failed before its mend. </summary>
    public class MendsH1Tests
    {
        [Fact]
        public void TheHostStreamWritesASliceKeepsTheRestOfTheBufferAndTellsThePosition()
        {
            var ms = new MemoryStream();
            var stream = new StreamAdaptor(new UnmanagedStreamWrapper(ms));
            stream.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 4, 2);
            Assert.Equal(new byte[] { 5, 6 }, ms.ToArray());
            Assert.Equal(0, stream.Seek(0, SeekOrigin.Begin));
            var buffer = new byte[] { 9, 9, 9, 9 };
            Assert.Equal(2, stream.Read(buffer, 0, 2));
            Assert.Equal(new byte[] { 5, 6, 9, 9 }, buffer);
            Assert.Equal(1, stream.Seek(-1, SeekOrigin.End));
        }
    }
}
