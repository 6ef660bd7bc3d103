/*
 * Extends XmlDocument with constructors that accept markup, file paths, IStreams, XmlDocuments or
 * XDocuments, each clearing XmlResolver. It adds XPath helpers that read, create or edit element
 * text relative to the root. Missing elements are appended directly under the root and named after
 * the last XPath step. The static string overloads wrap a temporary instance, apply the edit and
 * return the new markup, or return the input unchanged if anything throws.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using System.Xml.Linq;

namespace valvivex.interaction.Tools
{
	public class Xml : XmlDocument, IDisposable
	{
		public Xml(string xml)
		{
			XmlResolver = null;
			if (string.IsNullOrEmpty(xml))
			{
				return;
			}

			// Text counts as markup only if its first character is '<'; otherwise it is treated as
			// a file path. Input such as " <a/>" is neither, so the document stays empty.
			if (xml.StartsWith("<"))
			{
				LoadXml(xml);
				return;
			}

			if (File.Exists(xml))
			{
				Load(xml);
			}
		}

		public Xml(IStream xml)
		{
			XmlResolver = null;
			// The stream is read through StreamConventor; a null stream or empty text leaves the
			// document empty.
			var source = StreamConventor.ToString(xml);
			if (string.IsNullOrEmpty(source))
			{
				return;
			}
			LoadXml(source);
		}

		public Xml()
		{
			XmlResolver = null;
		}

		public Xml(XmlDocument xml)
		{
			XmlResolver = null;
			if (xml == null)
			{
				return;
			}

			// A source without a root element leaves this document empty. Copying through
			// serialized markup means no nodes are shared with the source.
			if ((xml.DocumentElement == null))
			{
				return;
			}
			LoadXml(xml.OuterXml);
		}

		public Xml(XDocument xml)
		{
			XmlResolver = null;
			if (xml == null)
			{
				return;
			}

			if ((xml.Root == null))
			{
				return;
			}
			LoadXml(xml.ToString());
		}

		public bool IsEmpty
		{
			get
			{
				// True only when there are no child nodes at all; a document holding just a
				// declaration counts as not empty.
				return (ChildNodes.Count == 0);
			}
		}

		public void Dispose()
		{
			RemoveAll();
		}

		/// <summary>
		/// The new modifier hides Object.ToString, so this runs only when the static type is Xml.
		/// </summary>
		public new string ToString()
		{
			return OuterXml;
		}

		public void Assign(XmlDocument newXml)
		{
			Assign(newXml.OuterXml);
		}

		public void Assign(string newXml)
		{
			RemoveAll();
			LoadXml(newXml);
		}

		public string SelectSingleValue(string xpath)
		{
			// The root element must exist, or this throws; a missing match returns null.
			return (DocumentElement.SelectSingleNode(xpath)?.InnerText);
		}

		public int? SelectSingleInt(string xpath, int? defaultValue = null)
		{
			var temp = SelectSingleValue(xpath);
			// For example, "12" returns 12, while missing text or "x" returns defaultValue.
			if (int.TryParse(temp, out var result))
			{
				return result;
			}

			return defaultValue;
		}

		public bool SelectSingleBool(string xpath, bool defaultValue = false)
		{
			var temp = SelectSingleValue(xpath);
			// The text is lowercased and matched against the list; for example, "ANO" gives true
			// and "yes" gives false. A missing node uses the default's "true" or "false", so the
			// default itself comes back.
			return (new[] { "true", "1", "ano", "t", "a" }.Contains(temp?.ToLower() ?? defaultValue.ToString().ToLower()));
		}

		public string SelectSingleValue(string xpath, XmlNamespaceManager nsp)
		{
			return (DocumentElement.SelectSingleNode(xpath, nsp)?.InnerText);
		}

		/// <summary>
		/// Vlozi uzel na danou cestu
		/// Jdou vytvaret i nove hodnoty do xml. 
		/// </summary>
		/// <param name="xpath">hledana xpath</param>
		/// <param name="value">vkladana hodnota</param>
		/// <returns>nove vytvoreny uzel</returns>
		public XmlNode InsertChild(string xpath, object value)
		{
			XmlNode node = null;
			try
			{
				// If the matched node already has a first child, that child is returned and value
				// is not written. Only a missing or childless node leads to a new element.
				node = DocumentElement.SelectSingleNode(xpath)?.FirstChild;
				if ((node == null))
				{
					// vytvoreni nove hodnoty
					int sep = xpath.LastIndexOf('/') + 1;
					if (sep < 0)
					{
						sep = 0;
					}

					// The new name is the text after the last '/': "a/b/c" gives index 3+1=4 and
					// the name "c", which is appended to the root rather than under a or b. A name
					// that is not a valid element name, such as "x[@y]", throws and returns null.
					var newNodeName = xpath.Substring(sep, xpath.Length - sep);
					node = CreateElement(newNodeName);
					node.InnerText = value.ToString();
					DocumentElement.AppendChild(node);
				}
			}
			catch
			{
				return null;
			}

			return node;
		}

		/// <summary>
		/// Any failure, including input that cannot be parsed, returns xmlOuter unchanged.
		/// </summary>
		public static string InsertChild(string xmlOuter, string xpath, object value)
		{
			try
			{
				using (var x = new Xml(xmlOuter))
				{
					x.InsertChild(xpath, value);
					return x.ToString();
				}
			}
			catch
			{
				return xmlOuter;
			}
		}

		/// <summary>
		/// Metoda vytvori nebo edituje soucasny stav v dokumentu
		/// </summary>
		/// <param name="xpath">hledana xpath</param>
		/// <param name="value">vkladana hodnota</param>
		/// <returns>Vraci true pokud se zdari operace nebo false pokud nastane chyba</returns>
		public bool CreateOrEditSingleValue(string xpath, object value)
		{
			try
			{
				// Setting InnerText on a found node replaces all of its children. A null value
				// throws inside the try and gives false.
				var node = DocumentElement.SelectSingleNode(xpath);
				if ((node == null))
				{
					// vytvoreni nove hodnoty
					int sep = xpath.LastIndexOf('/') + 1;
					if (sep < 0)
					{
						sep = 0;
					}

					var newNodeName = xpath.Substring(sep, xpath.Length - sep);
					node = CreateElement(newNodeName);
					DocumentElement.AppendChild(node);
				}

				node.InnerText = value.ToString();
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// vytvori nebo edituje soucasny stav v dokumentu
		/// </summary>
		/// <param name="xpath">hledana xpath</param>
		/// <param name="value">vkladana</param>
		/// <returns>vraci true pokud se zdari operace nebo false pokud nastane chyba</returns>
		public bool CreateSingleValue(string xpath, object value)
		{
			try
			{
				// Returns true without writing when the node already has content. An existing
				// empty node like <b/> counts as missing, so a second element is appended under
				// the root.
				var node = DocumentElement.SelectSingleNode(xpath)?.FirstChild;
				if ((node == null))
				{
					// vytvoreni nove hodnoty
					int sep = xpath.LastIndexOf('/') + 1;
					if (sep < 0)
					{
						sep = 0;
					}

					var newNodeName = xpath.Substring(sep, xpath.Length - sep);
					node = CreateElement(newNodeName);
					node.InnerText = value.ToString();
					DocumentElement.AppendChild(node);
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// nakopiruje obsah xml dokumentu do streamu
		/// </summary>
		/// <param name="stream">cilovy stream</param>
		public void ToIStream(IStream stream)
		{
			// An empty document writes nothing to the stream.
			if (!string.IsNullOrEmpty(ToString()))
			{
				StreamConventor.StringToIStream(stream, ToString());
			}
		}

		/// <summary>
		/// Returns the edited markup, or xmlOuter unchanged if parsing or editing fails.
		/// </summary>
		public static string CreateOrEditSingleValue(string xmlOuter, string xpath, object value)
		{
			try
			{
				using (var x = new Xml(xmlOuter))
				{
					x.CreateOrEditSingleValue(xpath, value);
					return x.ToString();
				}
			}
			catch
			{
				return xmlOuter;
			}
		}

		/// <summary>
		/// Same wrapping as CreateOrEditSingleValue, but an existing non-empty node is left as it
		/// is.
		/// </summary>
		public static string CreateSingleValue(string xmlOuter, string xpath, object value)
		{
			try
			{
				using (var x = new Xml(xmlOuter))
				{
					x.CreateSingleValue(xpath, value);
					return x.ToString();
				}
			}
			catch
			{
				return xmlOuter;
			}
		}

		/// <summary>
		/// Rebuilds the document through an XDocument using local names only, so elements lose
		/// their namespaces while attribute names keep their case. For example,
		/// &lt;Config&gt;&lt;ServerName&gt; becomes &lt;config&gt;&lt;servername&gt;. Only the root
		/// element is reloaded, so the declaration and any nodes outside the root are dropped.
		/// </summary>
		public void TagNameToLower()
		{
			var xelement = XmlTool.ToXDocument(this);
			xelement.Root.Name = xelement.Root.Name.LocalName.ToLower();
			foreach (var child in xelement.Descendants().Elements())
			{
				child.Name = child.Name.LocalName.ToLower();
			}
			LoadXml(xelement.Root.ToString());
		}
	}
}
