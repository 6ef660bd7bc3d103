using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace VALVIVEX.Tools.XML
{
    /// <summary>
    /// Saves an object to XML and loads (fills) it from XML in various sources and targets.
    /// </summary>
    [ComVisible(false)]
    public interface IXmlPersist
    {
        [DispId(1)]
        bool OmitXmlDeclaration { get; set; }

        void SetDocType(string name, [Optional] string pubid, [Optional] string sysid, [Optional] string subset);
        void SaveToFile(string filePath, int codePage = 65001);
        void SaveToComStream(VALVIVEX.Tools.ComTypes.IStream stream, int codePage = 65001);
        void SaveToStream(Stream stream, [Optional] Encoding encoding);
        void SaveToTextWriter(TextWriter writer);
        [ComVisible(false)]
        void SaveToWriter(XmlWriter writer);
        string ToXml();
        void LoadFromFile(string filePath, int codePage = 65001);
        [ComVisible(false)]
        void LoadFromFile(string filePath, [Optional] Encoding encoding);
        void LoadFromComStream(VALVIVEX.Tools.ComTypes.IStream stream, int codePage = 65001);
        void LoadFromStream(Stream stream, [Optional] Encoding encoding);
        void LoadFromTextReader(TextReader reader);
        [ComVisible(false)]
        void LoadFromReader(XmlReader reader);
        void FromXml(string xml);
    }
}
