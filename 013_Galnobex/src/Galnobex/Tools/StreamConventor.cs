/*
 * Moves XML text between .NET strings or documents and COM stream objects. Writing goes through
 * StringToIStream to ToIStream. That method either loads the bytes into the target through
 * XMLDOMDocumentManipulator, when the target exposes the DOM document interface, or writes them
 * raw into the stream. Reading casts the COM object to the DOM document type, has it save into a
 * MemoryStream through UnmanagedStreamWrapper, and parses the result with external resolution
 * disabled.
 */
using Galnobex.Tools.logger;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Xml;

namespace Galnobex.Tools
{
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    [Description("Statická třída pro převody IStream (XMLDOMDocument 2.0)")]
    public static class StreamConventor
    {
        /// <summary>
        /// převod C# string do COM IStream
        /// </summary>
        /// <param name="inString"></param>
        /// <param name="outStream"></param>
        public static void StringToIStream(IStream outStream, string inString)
        {
            Logger.Method(new LoggerParams("inString", inString));

            // Null or empty input becomes a zero-length array, so the target still receives an
            // empty load or write.
            byte[] byteArray = new byte[0];
            if (!string.IsNullOrEmpty(inString))
            {
                byteArray = Encoding.UTF8.GetBytes(inString);
            }
            var stream = new MemoryStream(byteArray);
            ToIStream(outStream, stream.ToArray());
        }

        public static void XmlDocumentToIStream(IStream outStream, XmlDocument inXml)
        {
            StringToIStream(outStream, inXml?.OuterXml);
        }

        /// <summary>
        /// převede data do Istream
        /// </summary>
        public static void ToIStream(IStream outStream, byte[] data)
        {
            Logger.Method(new LoggerParams("data", Encoding.UTF8.GetString(data)));
            XMLDOMDocumentManipulator xmlDOMDocumentManipulator = new XMLDOMDocumentManipulator(outStream);
            if (xmlDOMDocumentManipulator.IsXMLDOMDocumentSupported())
            {
                xmlDOMDocumentManipulator.SaveToXMLDOMDocument(data);
            }
            else
            {
                // This is a raw write at the stream's current position; passing IntPtr.Zero asks
                // for no written-byte count.
                outStream.Write(data, data.Length, IntPtr.Zero);
            }
        }
        public static string ToString(IStream inStream)
        {
            return ToXmlDocument(inStream)?.OuterXml;
        }
        public static XmlDocument ToXmlDocument(IStream inStream)
        {
            Logger.Method();
            XmlDocument doc = null;

            try
            {
                // A null stream returns null rather than throwing. An object that is not the DOM
                // document type throws InvalidCastException, which is logged and rethrown.
                if (inStream != null)
                {
#pragma warning disable CA1416 // Ověřit kompatibilitu platformy
                    using (MemoryStream output = new MemoryStream())
                    {
                        NETMSXML2.DOMDocument dom = (NETMSXML2.DOMDocument)inStream;
                        UnmanagedStreamWrapper wrapper = new UnmanagedStreamWrapper(output);
                        dom.save(wrapper);
                        output.Seek(0, SeekOrigin.Begin);//musi se nastavit zpet na pozici 0 jinak XmlReader nic nenacte
                        using (XmlReader reader = XmlReader.Create(output))
                        {
                            doc = new XmlDocument() { XmlResolver = null };
                            doc.Load(reader);
                        }
                    }
#pragma warning restore CA1416 // Ověřit kompatibilitu platformy
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                throw;
            }
            return doc;
        }

        public static IStream FromString(string source)
        {
            // The COM class is created by ProgID and cast with as, so the result is null when the
            // object does not expose IStream.
            Type xmlDoc = Type.GetTypeFromProgID("Msxml2.DOMDocument.6.0");
            IStream ist = Activator.CreateInstance(xmlDoc) as IStream;
            if (!string.IsNullOrEmpty(source))
            {
                // The text is parsed by XmlDocument first, so malformed XML throws here before the
                // COM object sees it. The COM side then receives the normalised OuterXml through a
                // late-bound loadXML call.
                XmlDocument tmp = new XmlDocument() { XmlResolver = null };
                tmp.LoadXml(source);
                xmlDoc.InvokeMember("loadXML", BindingFlags.InvokeMethod, null, ist, new object[] { tmp.OuterXml });
                tmp?.RemoveAll();
            }
            return ist;
        }

        #region Old conventor
        /// <summary>
        /// převod XmlDocument do IStream
        /// </summary>
        /// <param name="inXml"></param>
        /// <returns></returns>
        public static void xmlDocumentToIStream(this XmlDocument inXml, IStream outStream)
        {
            // Extension form of XmlDocumentToIStream, with the arguments in reverse order.
            StringToIStream(outStream, inXml?.OuterXml);
        }
        #endregion
    }
}
