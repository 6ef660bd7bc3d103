using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;
using Xunit;

namespace VALVIVEX.Tools.Tests
{
    // Shaped like the parts' own persisted classes: a plain [XmlRoot] settings object (020 UserSettings),
    // an IXmlSerializable record (020 Trzba, InitParams) and a collection that writes and reads its
    // entries through nested persistors (020 ColumnInfoCol).
    [Serializable]
    [XmlRoot("Settings", Namespace = "", IsNullable = false)]
    public class PlainSettings
    {
        public string Name { get; set; }
        public int Count { get; set; }
        [XmlIgnore]
        public string Transient { get; set; }
        private readonly List<Entry> _lines = new List<Entry>();
        [XmlArray("Output")]
        public List<Entry> Lines => _lines; // a read-only collection (020 PrintRequest)
    }

    [XmlRoot("Record", Namespace = "", IsNullable = false)]
    public sealed class Record : IXmlSerializable
    {
        public string Text { get; set; }
        public decimal Amount { get; set; }

        public IXmlPersist GetXmlPersistor() => new XmlPersistor<Record>(this);

        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Text", Text);
            writer.WriteElementString("Amount", XmlConvert.ToString(Amount));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            Text = reader.ReadElementContentAsString("Text", "");
            Amount = XmlConvert.ToDecimal(reader.ReadElementContentAsString("Amount", ""));
            reader.ReadEndElement();
        }
    }

    [Serializable]
    public class Entry
    {
        [XmlAttribute]
        public string Name { get; set; }
        public int Width { get; set; }
    }

    [XmlRoot("Entries", Namespace = "", IsNullable = false)]
    public sealed class EntryList : List<Entry>, IXmlSerializable
    {
        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (Entry e in this)
                new XmlPersistor<Entry>(e).SaveToWriter(writer);
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            bool isEmptyElement = reader.IsEmptyElement;
            int depth = reader.Depth;
            Clear();
            reader.ReadStartElement();
            if (isEmptyElement) return;
            while (reader.Depth > depth && (reader.NodeType == XmlNodeType.Element || reader.Read()))
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    var e = new Entry();
                    new XmlPersistor<Entry>(e).LoadFromReader(reader);
                    Add(e);
                }
            }
            if (reader.MoveToContent() == XmlNodeType.EndElement) reader.ReadEndElement();
        }
    }

    public class XmlPersistorTests
    {
        [Fact]
        public void FromXml_FillsTheBoundInstance_AndToXmlRoundTrips()
        {
            var original = new PlainSettings { Name = "Ordinace Příliš žluťoučký", Count = 7 };
            original.Lines.Add(new Entry { Name = "Účtenka" });
            string xml = new XmlPersistor<PlainSettings>(original).ToXml();

            var target = new PlainSettings { Transient = "kept" };
            IXmlPersist persistor = new XmlPersistor<PlainSettings>(target);
            persistor.FromXml(xml);

            Assert.Equal("Ordinace Příliš žluťoučký", target.Name);
            Assert.Equal(7, target.Count);
            Assert.Equal("kept", target.Transient); // [XmlIgnore] members are not overwritten
            Assert.Equal("Účtenka", Assert.Single(target.Lines).Name);
        }

        [Fact]
        public void IXmlSerializableTypes_WriteAndReadThemselves()
        {
            var record = new Record { Text = "a<b & c", Amount = 1234.5m };
            var persistor = new XmlPersistor<Record>(record) { OmitXmlDeclaration = true };
            string xml = persistor.ToXml();

            Assert.Equal("<Record><Text>a&lt;b &amp; c</Text><Amount>1234.5</Amount></Record>", xml);

            var loaded = new Record();
            loaded.GetXmlPersistor().FromXml(xml);
            Assert.Equal("a<b & c", loaded.Text);
            Assert.Equal(1234.5m, loaded.Amount);

            Record created = XmlPersistor<Record>.CreateObjectFromXml(xml);
            Assert.Equal("a<b & c", created.Text);
        }

        [Fact]
        public void ToXml_WritesTheDeclarationUnlessOmitted()
        {
            var record = new Record { Text = "x" };
            Assert.StartsWith("<?xml", new XmlPersistor<Record>(record).ToXml());
            Assert.StartsWith("<Record>", new XmlPersistor<Record>(record) { OmitXmlDeclaration = true }.ToXml());
        }

        [Fact]
        public void NestedPersistors_WriteEntriesInsideTheParentAndReadThemBack()
        {
            var list = new EntryList { new Entry { Name = "GUID", Width = 120 }, new Entry { Name = "eic_popl", Width = -1 } };
            string xml = ((IXmlPersist)new XmlPersistor<EntryList>(list)).ToXml();

            Assert.Equal(1, CountOccurrences(xml, "<?xml"));

            EntryList loaded = XmlPersistor<EntryList>.CreateObjectFromXml(xml);
            Assert.Equal(2, loaded.Count);
            Assert.Equal("GUID", loaded[0].Name);
            Assert.Equal(120, loaded[0].Width);
            Assert.Equal("eic_popl", loaded[1].Name);
            Assert.Equal(-1, loaded[1].Width);
        }

        [Fact]
        public void ComStream_IsWrittenAndReadInTheGivenCodePage()
        {
            var settings = new PlainSettings { Name = "Příliš žluťoučký kůň", Count = 3 };
            var comStream = new MemoryComStream();
            new XmlPersistor<PlainSettings>(settings).SaveToComStream(comStream, 1250);

            byte[] bytes = comStream.Stream.ToArray();
            string text = Encoding.GetEncoding(1250).GetString(bytes);
            Assert.Contains("<Name>Příliš žluťoučký kůň</Name>", text);
            Assert.Contains("windows-1250", text);

            var loaded = new PlainSettings();
            new XmlPersistor<PlainSettings>(loaded).LoadFromComStream(new MemoryComStream(bytes), 1250);
            Assert.Equal("Příliš žluťoučký kůň", loaded.Name);
            Assert.Equal(3, loaded.Count);
        }

        [Fact]
        public void LoadFromStream_WithoutEncoding_TakesItFromTheDeclaration()
        {
            string xml = "<?xml version=\"1.0\" encoding=\"windows-1250\"?><Settings><Name>Žďár</Name><Count>2</Count></Settings>";
            var loaded = new PlainSettings();
            new XmlPersistor<PlainSettings>(loaded).LoadFromStream(new MemoryStream(Encoding.GetEncoding(1250).GetBytes(xml)));
            Assert.Equal("Žďár", loaded.Name);
        }

        [Fact]
        public void Loading_RejectsTextThatIsNoXmlDocument()
        {
            var persistor = new XmlPersistor<PlainSettings>(new PlainSettings());
            Assert.Throws<XmlException>(() => persistor.FromXml("   "));
            var ex = Assert.Throws<InvalidOperationException>(() => persistor.FromXml("<Settings><Name>x</Settings>"));
            Assert.IsType<XmlException>(ex.InnerException); // XmlSerializer wraps the parse error
        }

        private static int CountOccurrences(string text, string value)
        {
            int count = 0;
            for (int i = text.IndexOf(value, StringComparison.Ordinal); i >= 0; i = text.IndexOf(value, i + 1, StringComparison.Ordinal))
                count++;
            return count;
        }
    }
}
