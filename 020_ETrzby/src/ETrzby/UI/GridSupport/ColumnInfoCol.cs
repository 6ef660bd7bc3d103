/*
 * Holds the per-column layout entries that the grid produces and applies, plus the DPI at which
 * their widths were taken. Its XML form is written by hand: an optional DPI attribute on the root,
 * then one ColumnInfoObj element per entry, each written and read through XmlPersistor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VALVIVEX.Tools.Collections;
using VALVIVEX.Tools.Helpers;

namespace ETrzby.UI.GridSupport
{
    [XmlRoot("ArrayOfColumnInfoObj", Namespace = "", IsNullable = false)]
	public sealed class ColumnInfoCol : SortedCollection<ColumnInfoObj>, IXmlSerializable
    {
		// dpi & scaling factor must be saved too, as it tells how the following sizes was perception by human eye while set for the first time (sizing of any control starts from system's dpi)
		[XmlAttribute]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public SizeF? DPI { get; set; }

		/// <summary>
		/// Linear search comparing names with ordinal, case-sensitive equality.
		/// </summary>
		internal bool Exists(string name)
		{
			foreach (ColumnInfoObj cio in this)
				if (cio.Name == name) return true;
			return false;
		}

		#region IXmlSerializable members

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			if (writer == null) throw new ArgumentNullException("writer");
		    // The DPI attribute is omitted when DPI is null; reading such XML leaves DPI null, and
		    // ApplyColumnInfo then applies widths unscaled.
		    if (DPI != null)
		        writer.WriteAttributeString("DPI", ConversionHelper.ToString(DPI.Value));
            foreach (ColumnInfoObj cio in this)
				new XmlPersistor<ColumnInfoObj>(cio).SaveToWriter(writer);
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			// The reader must stand on the root element, not on text or an end tag, or the data is
			// rejected.
			XmlNodeType nodeType = reader.MoveToContent();
			if (nodeType != XmlNodeType.Element)
				throw new System.IO.InvalidDataException(string.Format("Invalid start node type '{0}', name '{1}'.", nodeType, reader.LocalName));

			// IsEmptyElement and Depth are read before ReadStartElement moves past the start tag.
			// An empty root has no end tag and no children to read.
			bool isEmptyElement = reader.IsEmptyElement;
			int depth = reader.Depth;

			// Clearing first makes loading replace the entries rather than append to them.
			this.Clear();

		    DPI = null;
		    string dpiText = reader.GetAttribute("DPI");
		    if (!string.IsNullOrWhiteSpace(dpiText))
		        DPI = ConversionHelper.ToSizeF(dpiText);
            reader.MoveToElement();

			reader.ReadStartElement();
			if (!isEmptyElement)
			{
				// The loop stays inside the root by depth. When the reader already stands on an
				// element after the previous entry was loaded, no extra Read is done, so a
				// directly following sibling is not skipped. Elements with other names are
				// skipped.
				while (reader.Depth > depth && (reader.NodeType == XmlNodeType.Element || reader.Read()))
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.LocalName == "ColumnInfoObj")
						{
							ColumnInfoObj cio = new ColumnInfoObj();
							new XmlPersistor<ColumnInfoObj>(cio).LoadFromReader(reader);
							Add(cio);
						}
						else reader.Skip();
					}
				}

				// Consumes the root end tag so the outer reader continues after this element.
				nodeType = reader.MoveToContent();
				if (nodeType == XmlNodeType.EndElement) reader.ReadEndElement();
			}

		}

		#endregion
	}
}
