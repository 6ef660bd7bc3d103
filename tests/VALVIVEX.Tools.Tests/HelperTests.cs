using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VALVIVEX.Tools.Helpers;
using Xunit;

namespace VALVIVEX.Tools.Tests
{
    public class ConversionHelperTests
    {
        [Fact]
        public void WindowGeometry_RoundTripsWhateverTheCurrentCulture()
        {
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("cs-CZ"); // decimal comma
                var bounds = new Rectangle(-8, 12, 1024, 768);
                var dpi = new SizeF(120.5f, 96f);

                string boundsText = ConversionHelper.ToString(bounds);
                string dpiText = ConversionHelper.ToString(dpi);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                Assert.Equal(bounds, ConversionHelper.ToRectangle(boundsText));
                Assert.Equal(dpi, ConversionHelper.ToSizeF(dpiText));
                Assert.Equal(FormWindowState.Maximized, ConversionHelper.ToFormWindowState(ConversionHelper.ToString(FormWindowState.Maximized)));
                Assert.True(ConversionHelper.ToBoolean(ConversionHelper.ToString(true)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        [Fact]
        public void DamagedValues_AreRejected()
        {
            Assert.Throws<FormatException>(() => ConversionHelper.ToRectangle("1;2;3"));
            Assert.Throws<FormatException>(() => ConversionHelper.ToSizeF("96;x"));
            Assert.Throws<FormatException>(() => ConversionHelper.ToBoolean("maybe"));
            Assert.ThrowsAny<ArgumentException>(() => ConversionHelper.ToFormWindowState("Huge"));
        }
    }

    public class PEHelperTests
    {
        [Fact]
        public void BuildTime_IsTheLinkerTimeStampOfThePEHeader()
        {
            string path = Path.GetTempFileName();
            try
            {
                var image = new byte[0x100];
                image[0] = (byte)'M'; image[1] = (byte)'Z';
                BitConverter.GetBytes(0x80).CopyTo(image, 0x3C);
                new byte[] { (byte)'P', (byte)'E', 0, 0 }.CopyTo(image, 0x80);
                BitConverter.GetBytes(1577836800u).CopyTo(image, 0x88); // 2020-01-01T00:00:00Z
                File.WriteAllBytes(path, image);

                DateTime buildTime = PEHelper.GetBuildTimeUtcFromPEHeader(path);

                Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), buildTime);
                Assert.Equal(DateTimeKind.Utc, buildTime.Kind);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AFileWithoutPEHeader_IsRejected()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, new byte[0x100]);
                Assert.Throws<BadImageFormatException>(() => PEHelper.GetBuildTimeUtcFromPEHeader(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class ObjectClonerTests
    {
        [Serializable]
        public class Rule
        {
            public string Eic { get; set; }
            public List<string> Tags { get; set; } = new List<string>();
        }

        [Fact]
        public void Clone_IsADeepCopy()
        {
            var original = new Rule { Eic = "CZ1212121218", Tags = { "a" } };

            Rule clone = original.Clone<Rule>();
            clone.Eic = "CZ00000019";
            clone.Tags.Add("b");

            Assert.NotSame(original, clone);
            Assert.Equal("CZ1212121218", original.Eic);
            Assert.Equal(new[] { "a" }, original.Tags);
            Assert.Null(ObjectCloner.Clone<Rule>(null));
        }
    }

    public class StreamHelperTests
    {
        [Fact]
        public void ReadExactBytes_ReadsAcrossShortReads_AndFailsAtTheEnd()
        {
            var stream = new OneByteStream(new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2 }, StreamHelper.ReadExactBytes(stream, 2));
            Assert.Throws<EndOfStreamException>(() => StreamHelper.ReadExactBytes(stream, 2));
        }

        private sealed class OneByteStream : MemoryStream
        {
            public OneByteStream(byte[] data) : base(data) { }
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
        }
    }

    public class TextHelperTests
    {
        [Fact]
        public void FormatExceptionMessage_NamesEveryInnerException()
        {
            var ex = new InvalidOperationException("outer", new IOException("inner"));
            string text = TextHelper.FormatExceptionMessage(ex);
            Assert.Contains("System.InvalidOperationException: outer", text);
            Assert.Contains("System.IO.IOException: inner", text);
        }
    }
}
