/*
 * Moves XML text between .NET strings or XmlDocuments and COM IStream objects backed by an MSXML
 * DOM document. Writing turns the text into UTF-8 bytes and passes them to ToIStream. ToIStream
 * loads them into the DOM through XMLDOMDocumentManipulator when that is supported, and otherwise
 * writes the raw bytes. Reading casts the stream to an MSXML DOMDocument, saves it into a
 * MemoryStream and parses the result into an XmlDocument without a resolver.
 */
using valvivex.interaction.logger;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Xml;
using Galnobex.Tools;

namespace valvivex.interaction.Tools
{
	[ComVisible(false)]
	[ClassInterface(ClassInterfaceType.None)]
	[System.ComponentModel.Description("Statická třída pro převody IStream (XMLDOMDocument 2.0)")]
	public static class StreamConventor
	{
		public static void StringToIStream(IStream outStream, string inString)
		{
			Logger.Method(new LoggerParams("inString", inString));
			// Null or empty input becomes zero bytes, so the target is still written, just with no
			// content.
			byte[] inData = new byte[] { };
			if(!string.IsNullOrEmpty(inString))
			{
				inData = Encoding.UTF8.GetBytes(inString);
			}

			var mStream = new MemoryStream(inData);
			ToIStream(outStream, mStream.ToArray());
		}

		public static void XmlDocumentToIStream(IStream outStream, XmlDocument inXml)
		{
			StringToIStream(outStream, inXml?.OuterXml);
		}

		public static void ToIStream(IStream outStream, byte[] data)
		{
			Logger.Method(new LoggerParams("data", Encoding.UTF8.GetString(data)));

			XMLDOMDocumentManipulator xmlDOMDocumentManipulator = new XMLDOMDocumentManipulator(outStream);
			// This check chooses between loading the bytes as a DOM document and writing them raw.
			// On the raw path, IntPtr.Zero tells IStream.Write not to report the number of bytes
			// written.
			if (xmlDOMDocumentManipulator.IsXMLDOMDocumentSupported())
			{
				// here is inData an byte array, which contains the binary representation of the XML string/document
				xmlDOMDocumentManipulator.SaveToXMLDOMDocument(data);
			}
			else
			{
				// xmldom not supported => for example embedded systems are targets wherefore there isn't an xmldom available
				outStream.Write(data, data.Length, IntPtr.Zero);
			}
		}

		/// <summary>
		/// Returns null when the stream is null, because ToXmlDocument then yields no document.
		/// </summary>
		public static string ToString(IStream inStream)
		{
			return ToXmlDocument(inStream)?.OuterXml;
		}

		/// <summary>
		/// Gets XMLDocument from IStream
		/// </summary>
		/// <param name="inStream">IStream containing XML object</param>
		/// <returns>XMLDocument object</returns>
		/// <exception cref="System.Xml.XmlException">The current ComType doesn't contain the valid XML</exception>
		/// <exception cref="System.ArgumentException">There is issue with the XML encoding</exception>
		public static XmlDocument ToXmlDocument(IStream inStream)
		{
			Logger.Method();
			XmlDocument document = null;

			try
			{
				// A null stream returns null without an exception; parse or encoding errors are
				// logged and then rethrown to the caller.
				if (inStream != null)
				{
					using (MemoryStream stream = new MemoryStream())
					{
						// The wrapper lets the COM save call write into the managed MemoryStream.
						UnmanagedStreamWrapper unmanagedStreamWrapper = new UnmanagedStreamWrapper(stream);

						((NETMSXML2.DOMDocument)inStream).save(unmanagedStreamWrapper);
						// Rewinding is required; without it the reader would start at the end and
						// find no content.
						stream.Seek(0, SeekOrigin.Begin);
						using (XmlReader reader = XmlReader.Create(stream))
						{
							document = new XmlDocument { XmlResolver = null };
							document.Load(reader);
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.Exception(ex, false);
				throw;
			}
			return document;
		}

		/// <summary>
		/// Creates an MSXML 6.0 DOM through its ProgID and returns it typed as IStream. An empty
		/// source returns an empty DOM. Otherwise the text is first parsed by XmlDocument, so
		/// malformed input throws XmlException before MSXML sees it. The normalized markup is then
		/// passed to loadXML by late binding.
		/// </summary>
		public static IStream FromString(string source)
		{
			var type = Type.GetTypeFromProgID("Msxml2.DOMDocument.6.0");

			var target = Activator.CreateInstance(type) as IStream;

			if (!string.IsNullOrEmpty(source))
			{
				var document = new XmlDocument { XmlResolver = null };
				document.LoadXml(source);
				type.InvokeMember("loadXML", BindingFlags.InvokeMethod, null, target, new object[] { document.OuterXml });

				document?.RemoveAll();
			}

			return target;
		}

		/// <summary>
		/// Extension-method form of XmlDocumentToIStream, taking the document first.
		/// </summary>
		public static void xmlDocumentToIStream(this XmlDocument inXml, IStream outStream)
		{
			StringToIStream(outStream, inXml?.OuterXml);
		}
	}
}
