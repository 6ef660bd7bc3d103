using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using VALVIVEX.Tools.XML;

namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// Persists one bound instance of <typeparamref name="T"/> as XML through <see cref="XmlSerializer"/>
    /// (which hands over to the type's own <see cref="IXmlSerializable"/> code where it has one).
    /// Loading fills the bound instance: an <see cref="IXmlSerializable"/> instance reads the XML itself,
    /// any other type is deserialized and its public read/write properties and fields are copied over, and the
    /// items of its read-only collection properties.
    /// </summary>
    [ComVisible(false)]
    public class XmlPersistor<T> : IXmlPersist where T : class
    {
        private readonly T _instance;
        private string _docTypeName, _docTypePubId, _docTypeSysId, _docTypeSubset;

        public XmlPersistor(T instance)
        {
            _instance = instance ?? throw new ArgumentNullException(nameof(instance));
        }

        /// <summary>
        /// When true, the XML declaration (&lt;?xml ...?&gt;) is not written.
        /// </summary>
        public bool OmitXmlDeclaration { get; set; }

        /// <summary>
        /// Creates a new instance of <typeparamref name="T"/> from its XML text.
        /// </summary>
        public static T CreateObjectFromXml(string xml)
        {
            if (xml == null) throw new ArgumentNullException(nameof(xml));
            using (var reader = XmlReader.Create(new StringReader(xml), ReaderSettings))
                return (T)CreateSerializer().Deserialize(reader);
        }

        #region saving

        public void SetDocType(string name, [Optional] string pubid, [Optional] string sysid, [Optional] string subset)
        {
            _docTypeName = name;
            _docTypePubId = pubid;
            _docTypeSysId = sysid;
            _docTypeSubset = subset;
        }

        public void SaveToFile(string filePath, int codePage = 65001)
        {
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                SaveToStream(stream, GetEncoding(codePage));
        }

        public void SaveToComStream(VALVIVEX.Tools.ComTypes.IStream stream, int codePage = 65001)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            using (var dataStream = new DataStreamFromComStream(stream))
                SaveToStream(dataStream, GetEncoding(codePage));
        }

        public void SaveToStream(Stream stream, [Optional] Encoding encoding)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            using (var writer = XmlWriter.Create(stream, CreateWriterSettings(encoding ?? new UTF8Encoding(false))))
                Write(writer, true);
        }

        public void SaveToTextWriter(TextWriter writer)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            using (var xmlWriter = XmlWriter.Create(writer, CreateWriterSettings(null)))
                Write(xmlWriter, true);
        }

        /// <summary>
        /// Writes the instance as one element into a writer that may be inside another document.
        /// </summary>
        public void SaveToWriter(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            Write(writer, writer.WriteState == WriteState.Start);
        }

        public string ToXml()
        {
            var sb = new StringBuilder();
            using (var writer = new StringWriter(sb))
                SaveToTextWriter(writer);
            return sb.ToString();
        }

        private void Write(XmlWriter writer, bool wholeDocument)
        {
            if (wholeDocument && _docTypeName != null)
                writer.WriteDocType(_docTypeName, _docTypePubId, _docTypeSysId, _docTypeSubset);
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            CreateSerializer().Serialize(writer, _instance, namespaces);
            writer.Flush();
        }

        private XmlWriterSettings CreateWriterSettings(Encoding encoding)
        {
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = OmitXmlDeclaration,
                CloseOutput = false,
            };
            if (encoding != null) settings.Encoding = encoding;
            return settings;
        }

        #endregion

        #region loading

        public void LoadFromFile(string filePath, int codePage = 65001)
        {
            LoadFromFile(filePath, GetEncoding(codePage));
        }

        public void LoadFromFile(string filePath, [Optional] Encoding encoding)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                LoadFromStream(stream, encoding);
        }

        public void LoadFromComStream(VALVIVEX.Tools.ComTypes.IStream stream, int codePage = 65001)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            using (var dataStream = new DataStreamFromComStream(stream))
                LoadFromStream(dataStream, GetEncoding(codePage));
        }

        /// <summary>
        /// Loads from a stream; without an encoding the XML declaration (or byte order mark) decides it.
        /// </summary>
        public void LoadFromStream(Stream stream, [Optional] Encoding encoding)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (encoding == null)
            {
                using (var reader = XmlReader.Create(stream, ReaderSettings))
                    LoadFromReader(reader);
            }
            else
            {
                using (var textReader = new StreamReader(stream, encoding, true, 4096, true))
                    LoadFromTextReader(textReader);
            }
        }

        public void LoadFromTextReader(TextReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            using (var xmlReader = XmlReader.Create(reader, ReaderSettings))
                LoadFromReader(xmlReader);
        }

        public void FromXml(string xml)
        {
            if (xml == null) throw new ArgumentNullException(nameof(xml));
            using (var reader = new StringReader(xml))
                LoadFromTextReader(reader);
        }

        /// <summary>
        /// Fills the bound instance from the element the reader stands on (or the next one) and
        /// leaves the reader after that element.
        /// </summary>
        public void LoadFromReader(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            if (reader.MoveToContent() != XmlNodeType.Element)
                throw new InvalidDataException(string.Format("Invalid start node type '{0}', name '{1}'.", reader.NodeType, reader.LocalName));

            if (_instance is IXmlSerializable serializable)
            {
                serializable.ReadXml(reader);
            }
            else
            {
                T loaded = (T)CreateSerializer().Deserialize(reader);
                CopyMembers(loaded, _instance);
            }
        }

        private static void CopyMembers(T source, T target)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            foreach (PropertyInfo property in target.GetType().GetProperties(flags))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                    && property.GetSetMethod() != null && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                    property.SetValue(target, property.GetValue(source, null), null);
                // XmlSerializer fills a read-only collection property in place: its items are copied
                else if (property.CanRead && !property.CanWrite && property.GetIndexParameters().Length == 0
                    && typeof(System.Collections.IList).IsAssignableFrom(property.PropertyType) && !property.PropertyType.IsArray
                    && !property.IsDefined(typeof(XmlIgnoreAttribute), true)
                    && property.GetValue(target, null) is System.Collections.IList to && property.GetValue(source, null) is System.Collections.IList from)
                {
                    to.Clear();
                    foreach (object item in from)
                        to.Add(item);
                }
            }
            foreach (FieldInfo field in target.GetType().GetFields(flags))
            {
                if (!field.IsInitOnly && !field.IsLiteral && !field.IsDefined(typeof(XmlIgnoreAttribute), true))
                    field.SetValue(target, field.GetValue(source));
            }
        }

        #endregion

        private static XmlReaderSettings ReaderSettings => new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Ignore,
            XmlResolver = null,
            IgnoreComments = true,
            CloseInput = false,
        };

        private static XmlSerializer CreateSerializer() => new XmlSerializer(typeof(T));

        private static Encoding GetEncoding(int codePage) => codePage == 65001 ? new UTF8Encoding(false) : Encoding.GetEncoding(codePage);
    }
}
