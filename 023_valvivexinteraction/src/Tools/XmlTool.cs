/*
 * Provides static helpers for XmlDocument and XDocument. They convert between the two models,
 * strip namespaces, perform XPath lookups that swallow errors, search recursively by attribute,
 * remove elements and format XML with indentation. Conversions go through readers, XmlNodeReader
 * in one direction and XDocument.CreateReader in the other, so content is parsed again rather than
 * shared.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

using ListDictionary = System.Collections.Specialized.ListDictionary;
using System.Xml.Linq;

// Class for working with xml documents

namespace valvivex.interaction.Tools
{
	[ComVisible(false)]
	public static class XmlTool
	{
		internal static void RemoveAllNamespaces(XElement xEl)
		{
			// Covers the root and every descendant. Namespace-prefixed attributes that are not
			// declarations keep their namespace.
			foreach (XElement el in xEl.DescendantsAndSelf())
			{
				el.Name = el.Name.LocalName;
				if (!el.HasAttributes)
				{
					continue;
				}

				// ToList fixes the set of attributes before any is removed, so removal does not
				// disturb the enumeration. The declarations must go, because a default xmlns left
				// on an element now in no namespace cannot be written back out.
				foreach (var att in el.Attributes().Where(n => n.IsNamespaceDeclaration).ToList())
				{
					att.Remove();
				}
			}
		}

		public static XmlDocument RemoveNamespace(string xmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xmlString);
			// Malformed input throws XmlException from LoadXml.
			var xEl = ToXDocument(doc);
			RemoveAllNamespaces(xEl.Root);
			return ToXmlDocument(xEl);
		}

		public static XmlDocument ToXmlDocument(this XDocument xDocument)
		{
			var xmlDocument = new XmlDocument { XmlResolver = null };
			using (var xmlReader = xDocument.CreateReader())
			{
				xmlDocument.Load(xmlReader);

				var documentElement = xmlDocument.DocumentElement;
				xmlDocument.AppendChild(documentElement);
			}

			return xmlDocument;
		}

		public static Xml ToXml(this XDocument xDocument)
		{
			var xmlDocument = new Xml();
			using (var xmlReader = xDocument.CreateReader())
			{
				xmlDocument.Load(xmlReader);

				var documentElement = xmlDocument.DocumentElement;
				xmlDocument.AppendChild(documentElement);
			}

			return xmlDocument;
		}

		/// <summary>
		/// MoveToContent jumps to the root element, so the declaration and any leading comments are
		/// not copied.
		/// </summary>
		public static XDocument ToXDocument(this XmlDocument xmlDocument)
		{
			using (var nodeReader = new XmlNodeReader(xmlDocument))
			{
				nodeReader.MoveToContent();
				return XDocument.Load(nodeReader);
			}
		}

		/// <summary>
		/// Returns "" rather than null when the node is missing or the XPath is invalid, unlike
		/// Xml.SelectSingleValue.
		/// </summary>
		public static string SelectSingleValue(XmlNode xml, string nodeName)
		{
			string temps = "";
			try
			{
				XmlNode tempnode = xml.SelectSingleNode(nodeName);
				if (tempnode != null)
				{
					temps = tempnode.InnerText;
				}
			}
			catch
			{
			}

			return temps;
		}

		/// <summary>
		/// Returns NULL, if node is not found.
		/// </summary>
		public static XmlNode SelectSingleNode(XmlDocument xml, string nodeName)
		{
			XmlNode tempnode = null;
			try
			{
				// An invalid XPath or a null document is caught and also yields null.
				tempnode = xml.SelectSingleNode(nodeName);
			}
			catch
			{
			}

			return tempnode;
		}

		/// <summary>
		/// Searches depth-first, checking each node before its children, and returns the first
		/// match. GetAttribute returns "" for a missing attribute, so an attrValue of "" matches
		/// any element that lacks it.
		/// </summary>
		public static XmlElement FindNodeWithAttributeValueIn(XmlNodeList data, string attrName, string attrValue)
		{
			if ((data != null) && (data.Count > 0))
			{
				foreach (XmlNode c in data)
				{
					XmlElement e = c as XmlElement;
					if ((e != null) && attrValue.Equals(e.GetAttribute(attrName)))
					{
						return e;
					}

					e = FindNodeWithAttributeValueIn(c.ChildNodes, attrName, attrValue);
					if (e != null)
					{
						return e;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Removes element from xml document.
		/// Found element will be removed from document xmlRemoved without report.
		/// </summary>
		/// <param name="xmlRemoved">XmlDocument for delete</param>
		/// <param name="path">root element path in xml document</param>
		public static void RemoveElementFromXml(XmlDocument xmlRemoved, string path)
		{
			// Only the first match is removed, and a path that matches nothing changes nothing.
			var removeChild = xmlRemoved.SelectSingleNode(path);
			try
			{
				if (removeChild != null)
				{
					removeChild.ParentNode.RemoveChild(removeChild);
				}
			}
			finally
			{
			}
		}

		public static XmlDocument RemoveElement(XmlDocument sourceXml, string path)
		{
			// The caller's document is reloaded from its own markup, edited in place and returned.
			sourceXml.LoadXml(sourceXml.OuterXml);
			RemoveElementFromXml(sourceXml, path);
			return sourceXml;
		}

		public static XmlDocument XmlNodeToDocument(XmlNode ele)
		{
			XmlDocument xml = new XmlDocument();
			// Works only when the node's markup is a well-formed document by itself, such as a
			// single element.
			xml.LoadXml(ele.OuterXml);

			return xml;
		}

		/// <summary>
		/// Formats xml source without encoding to human readable form, with locale-specific encoding
		/// change.
		/// </summary>
		/// <param name="xml">source</param>
		/// <returns>formatted xml in human readable form, string type</returns>
		public static string FormatXML(string xml)
		{
			// Any failure, including malformed input, returns the input unchanged. For example,
			// "<a><b/></a>" comes back with "<b />" indented on its own line under <a>.
			string formattedXml = "";
			// Create a TextWriter and a TextReader
			var mStream = new MemoryStream();
			var writer = new XmlTextWriter(mStream, System.Text.Encoding.Unicode);
			var xmlDoc = new XmlDocument();
			try
			{
				//Load the Xml file in to the Document Object
				xmlDoc.LoadXml(xml);
				writer.Formatting = Formatting.Indented;
				xmlDoc.WriteContentTo(writer);
				writer.Flush();
				mStream.Flush();
				mStream.Position = 0;

				formattedXml = new StreamReader(mStream).ReadToEnd();
				mStream.Close();
				writer.Close();
			}
			catch
			{
				return xml;
			}
			return formattedXml;
		}
	}
}
