using System;
using System.IO;
using System.Linq;
using System.Text;
using Dialog;
using Xunit;

namespace dialogfrmtools.Tests
{
    public class TextStreamTests
    {
        // Plain objects in place of the COM objects a script hands in (a late-bound target, an MSXML
        // document, ADODB fields and recordsets).
        public class Source
        {
            public string Text { get; set; } = "first\r\nsecond";
            public int Number => 7;
            public string Join(string a, string b) => a + "+" + b;
        }

        public class XmlDocumentLike
        {
            public string Loaded;
            public bool loadXML(string xml) { Loaded = xml; return xml.StartsWith("<"); }
        }

        public class Field
        {
            readonly MemoryStream data;
            public Field(byte[] bytes) { data = new MemoryStream(bytes); }
            public object GetChunk(long size)
            {
                var buffer = new byte[Math.Min(size, data.Length - data.Position)];
                data.Read(buffer, 0, buffer.Length);
                return buffer.Length == 0 ? (object)DBNull.Value : buffer;
            }
        }

        public class Recordset
        {
            public string GetString(int format, long rows, string columnDelimiter) => "a" + columnDelimiter + "b|" + format + "|" + rows;
        }

        [Fact]
        public void FillFromMethodAndProperty_ThenRead()
        {
            var stream = new ComHelperTextStream();
            stream.FillFromMethod("", new Source(), "Join", "x", "y", System.Reflection.Missing.Value);
            Assert.Equal("x+y", stream.AsString);

            stream.FillFromProperty("", new Source(), "Text", System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            Assert.False(stream.EOF);
            Assert.Equal(13, stream.Length);
            Assert.Equal("first", stream.ReadLine);
            Assert.Equal("second", stream.ReadToEnd());
            Assert.True(stream.EOF);
        }

        [Fact]
        public void Fill_WithAResultThatIsNoText_IsRefusedWithItsCode()
        {
            var stream = new ComHelperTextStream("kept");
            var e = Assert.Throws<ApplicationErrNoException>(() =>
                stream.FillFromProperty("", new Source(), "Number", System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value));
            Assert.Equal(unchecked((int)0x80040001), e.ErrorCode);
            Assert.Equal(-1, stream.Length);
            Assert.True(stream.EOF);

            var missing = Assert.Throws<ApplicationErrNoException>(() =>
                stream.FillFromMethod("", new Source(), "NoSuchMethod", System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value));
            Assert.Equal(unchecked((int)0x80040002), missing.ErrorCode);
        }

        [Fact]
        public void SaveToFile_WritesTheGivenCodePage()
        {
            string file = Path.GetTempFileName();
            try
            {
                new ComHelperTextStream("čž").SaveToFile(file);
                Assert.Equal(new byte[] { 0xE8, 0x9E }, File.ReadAllBytes(file));
                new ComHelperTextStream("čž").SaveToFile(file, 65001);
                Assert.Equal(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("čž")), File.ReadAllBytes(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Builder_BuildBase64InACodePage_DecodesBackWithTheSame()
        {
            var builder = new ComHelperTextStreamBuilder();
            builder.Append("Žluťoučký");
            builder.AppendLine(" kůň");
            Assert.Equal("Žluť", builder.ToString(4));
            Assert.Equal("Žluťoučký kůň\r\n".Replace("\r\n", Environment.NewLine), builder.Build.ReadToEnd());

            var encoded = builder.BuildBase64(1250);
            Assert.Equal(Convert.ToBase64String(Encoding.GetEncoding(1250).GetBytes(builder.ToString(-1))), encoded.AsString);

            encoded = builder.BuildBase64(1250);
            encoded.DecodeBase64();
            Assert.Equal(builder.ToString(-1), encoded.ReadToEnd());

            string file = Path.GetTempFileName();
            try
            {
                builder.BuildBase64(1250).DecodeBase64AndSaveToFile(file);
                Assert.Equal(Encoding.GetEncoding(1250).GetBytes(builder.ToString(-1)), File.ReadAllBytes(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void DecodeBase64_OfNoBase64_IsReportedAndRefused()
        {
            var e = Assert.Throws<ApplicationErrNoException>(() => new ComHelperTextStream("not base64!").DecodeBase64(1250));
            Assert.Equal(unchecked((int)0x80040002), e.ErrorCode);
            Assert.IsType<FormatException>(e.InnerException);
        }

        [Fact]
        public void PushToPropertyAndMsxmlDocument()
        {
            var target = new Source();
            new ComHelperTextStream("pushed").PushToProperty(target, "Text");
            Assert.Equal("pushed", target.Text);

            var doc = new XmlDocumentLike();
            Assert.Equal(-1, new ComHelperTextStream("<a/>").PushToMsxmlDocument(doc));
            Assert.Equal("<a/>", doc.Loaded);
            Assert.Equal(0, new ComHelperTextStream("no xml").PushToMsxmlDocument(doc));
        }

        [Fact]
        public void AdodbField_IsDumpedChunkByChunk_AndRecordsetGivesItsString()
        {
            var bytes = new byte[4096 + 10];
            new Random(1).NextBytes(bytes);
            string file = Path.GetTempFileName();
            try
            {
                new ComHelperTextStream().ADODBDumpFieldToFile(new Field(bytes), file);
                Assert.Equal(bytes, File.ReadAllBytes(file));
            }
            finally
            {
                File.Delete(file);
            }
            Assert.Equal("a;b|2|-1", new ComHelperTextStream().ADODBRsGetString(new Recordset(), 2, -1, ";"));

            // A file that cannot be created is reported, not passed over as done.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "field.bin");
            var e = Assert.Throws<ApplicationErrNoException>(() => new ComHelperTextStream().ADODBDumpFieldToFile(new Field(bytes), missing));
            Assert.Equal(unchecked((int)0x80040002), e.ErrorCode);
        }
    }
}
