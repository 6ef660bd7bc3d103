using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using valvivex.eNeschopenka;
using NETMSXML2;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

namespace valvivex.Tools {
	/// <summary>
	/// Třída, která se chová jako pomocné kolečko, které zařizuje převody XMLDocument, XMLDOMDocument do IStream a naopak
	/// </summary>
	[ComVisible(false)]
	public static class StreamConventor {
		/// <summary>
		/// Zaplní IStream obsahem řetězce s XML dokumentem v kódování UTF-8
		/// </summary>
		/// <param name="outStream">Výstupní IStream, který bude zaplněn</param>
		/// <param name="inString">String s XML dokumentem</param>
		public static void stringToIStream(IStream outStream, string inString) {
			
			byte[] data = new byte[0];

			if(!string.IsNullOrEmpty(inString))
				data = System.Text.Encoding.UTF8.GetBytes(inString);

			MemoryStream ms = new MemoryStream(data);
			toIStream(outStream, ms.ToArray());
		}

		/// <summary>
		/// Obdoba první metody s tím, že převádí XmlDocument na string
		/// </summary>
		public static void xmlDocumentToIStream(IStream outStream, XmlDocument inXml) {
			stringToIStream(outStream, inXml?.OuterXml);
		}

		/// <summary>
		/// Metoda, kterou lze použít s primitivním datovým typem byte[]
		/// </summary>
		public static void toIStream(IStream outStream, byte[] data) {
			XMLDOMDocumentManipulator manipulator = new XMLDOMDocumentManipulator(outStream);
			if(manipulator.IsXMLDOMDocumentSupported()) {
				manipulator.SaveToXMLDOMDocument(data);
			} else {
				outStream.Write(data, data.Length, IntPtr.Zero);
			}
		}

		/// <summary>Zapíše text do výstupního IStream (volá stringToIStream).</summary>
		public static void ToIStream(string inString, IStream outStream) => stringToIStream(outStream, inString);

		/// <summary>Zapíše XmlDocument do výstupního IStream (volá xmlDocumentToIStream).</summary>
		public static void ToIStream(XmlDocument inXml, IStream outStream) => xmlDocumentToIStream(outStream, inXml);

		/// <summary>Zapíše data do výstupního IStream (volá toIStream).</summary>
		public static void ToIStream(byte[] data, IStream outStream) => toIStream(outStream, data);

		/// <summary>
		/// Převádí IStream obsahující XmlDocument na string. Pokud je inStream null, bude jako návratová hodnota
		/// nastavena hodnota null.
		/// </summary>
		/// <param name="inStream"></param>
		/// <returns></returns>
		public static string ToStr(IStream inStream) {
			var document = ToXmlDocument(inStream);
			return document?.OuterXml.ToString();
		}

		/// <summary>
		/// Převádí IStream obsahující XmlDocument na XmlDocument. Pokud je inStream null, bude jako návratová hodnota
		/// nastavena hodnota null. 
		/// </summary>
		public static XmlDocument ToXmlDocument(IStream inStream) {
			XmlDocument result = null;

			if(inStream != null) { //Není přípustná práce s null
				XmlReaderSettings xmlSettings = new XmlReaderSettings();
				xmlSettings.Async = true;
				xmlSettings.CheckCharacters = false;
				xmlSettings.IgnoreProcessingInstructions = true;
				xmlSettings.IgnoreWhitespace = true;

				using(MemoryStream ms = new MemoryStream()) {
					UnmanagedStreamWrapper mswrap = new UnmanagedStreamWrapper(ms);

					if(inStream is DOMDocument domDocument)
						domDocument.save(mswrap);
					else { //IStream, který není dokumentem MSXML, se čte celý od začátku a na začátek se vrátí (jako save dokumentu)
						inStream.Seek(0, 0, IntPtr.Zero);
						new StreamAdaptor(inStream).CopyTo(ms);
						inStream.Seek(0, 0, IntPtr.Zero);
					}
					ms.Seek(0, SeekOrigin.Begin);

					using(XmlReader xr = XmlReader.Create(ms, xmlSettings)) {
						result = new XmlDocument();
						result.XmlResolver = null; //Potlačuje chybu - Provider of external XML schema awareness.
						result.Load(xr);
					}
				}
			}

			return result;
		}
	}
}
