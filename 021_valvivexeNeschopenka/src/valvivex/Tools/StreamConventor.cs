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

		/// <summary>
		/// Převádí IStream obsahující XmlDocument na string. Pokud je inStream null, bude jako návratová hodnota
		/// nastavena hodnota null.
		/// </summary>
		/// <param name="inStream"></param>
		/// <returns></returns>
		public static string toString(IStream inStream) {
			var document = toXmlDocument(inStream);
			return document?.OuterXml.ToString();
		}

		/// <summary>
		/// Převádí IStream obsahující XmlDocument na XmlDocument. Pokud je inStream null, bude jako návratová hodnota
		/// nastavena hodnota null. 
		/// </summary>
		public static XmlDocument toXmlDocument(IStream inStream) {
			XmlDocument result = null;

			if(inStream != null) { //Není přípustná práce s null
				XmlReaderSettings xmlSettings = new XmlReaderSettings();
				xmlSettings.Async = true;
				xmlSettings.CheckCharacters = false;
				xmlSettings.IgnoreProcessingInstructions = true;
				xmlSettings.IgnoreWhitespace = true;

				using(MemoryStream ms = new MemoryStream()) {
					UnmanagedStreamWrapper mswrap = new UnmanagedStreamWrapper(ms);

					(inStream as DOMDocument).save(mswrap);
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
