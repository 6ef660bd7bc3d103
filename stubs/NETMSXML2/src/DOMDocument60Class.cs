// Stands in for the MSXML 6 DOMDocument COM object (ProgID Msxml2.DOMDocument.6.0), which does not exist here:
// a managed document that a host (or a test) hands to the parts where the native host hands an MSXML
// DOMDocument. It is both NETMSXML2.DOMDocument and a COM IStream over its XML, kept in a System.Xml document.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Xml;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace NETMSXML2
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DOMDocument60Class : DOMDocument, IStream
    {
        private XmlDocument document = new XmlDocument { XmlResolver = null };
        private MemoryStream stream = new MemoryStream();
        private ParseError lastError;

        public string xml => document.DocumentElement == null ? string.Empty : document.OuterXml;

        public dynamic parseError => lastError ?? new ParseError(null);

        public bool loadXML(string bstrXML)
        {
            return Parse(() => document.LoadXml(bstrXML));
        }

        public bool load(object xmlSource)
        {
            switch (xmlSource)
            {
                case byte[] bytes:
                    return Parse(() => document.Load(new MemoryStream(bytes)));
                case IStream source:
                    var copy = new MemoryStream();
                    var buffer = new byte[8192];
                    IntPtr read = Marshal.AllocHGlobal(4);
                    try
                    {
                        while (true)
                        {
                            source.Read(buffer, buffer.Length, read);
                            int n = Marshal.ReadInt32(read);
                            if (n <= 0) break;
                            copy.Write(buffer, 0, n);
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(read);
                    }
                    copy.Position = 0;
                    return Parse(() => document.Load(copy));
                case string url:
                    return Parse(() => document.Load(url));
                default:
                    lastError = new ParseError(new ArgumentException("Unsupported source " + xmlSource?.GetType()));
                    return false;
            }
        }

        public void save(object destination)
        {
            byte[] data = Encoding.UTF8.GetBytes(xml);
            switch (destination)
            {
                case IStream target:
                    target.Write(data, data.Length, IntPtr.Zero);
                    break;
                case DOMDocument target:
                    target.loadXML(xml);
                    break;
                case string file:
                    File.WriteAllBytes(file, data);
                    break;
                default:
                    throw new ArgumentException("Unsupported destination " + destination?.GetType());
            }
        }

        private bool Parse(Action load)
        {
            var loaded = new XmlDocument { XmlResolver = null };
            var previous = document;
            document = loaded;
            try
            {
                load();
                lastError = null;
                stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
                return true;
            }
            catch (Exception e) when (e is XmlException || e is IOException || e is ArgumentException)
            {
                document = new XmlDocument { XmlResolver = null };
                lastError = new ParseError(e);
                return false;
            }
        }

        // IStream: reading gives the document's XML; what is written is parsed as the new document.
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int n = stream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, n);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            stream.Write(pv, 0, cb);
            var text = stream.ToArray();
            var position = stream.Position;
            if (Parse(() => document.Load(new MemoryStream(text))) == false)
                stream = new MemoryStream(text);
            stream.Position = Math.Min(position, stream.Length);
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

        public void Commit(int grfCommitFlags) { }

        public void Revert() { }

        public void LockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();

        public void UnlockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG { type = 2, cbSize = stream.Length };
        }

        public void Clone(out IStream ppstm)
        {
            var clone = new DOMDocument60Class();
            clone.loadXML(xml);
            ppstm = clone;
        }

        /// <summary> Chyba posledního načtení (IXMLDOMParseError) </summary>
        public class ParseError
        {
            internal ParseError(Exception e)
            {
                reason = e?.Message ?? string.Empty;
                errorCode = e == null ? 0 : unchecked((int)0xC00CE558);
                if (e is XmlException xe)
                {
                    line = xe.LineNumber;
                    linepos = xe.LinePosition;
                    url = xe.SourceUri;
                }
            }

            public int errorCode { get; }
            public string reason { get; }
            public string url { get; }
            public string srcText => string.Empty;
            public int line { get; }
            public int linepos { get; }
            public int filepos => 0;
        }
    }
}
