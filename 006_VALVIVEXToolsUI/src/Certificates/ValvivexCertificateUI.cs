/*
 * Public entry point that creates selector objects, converts them to and from a small XML form,
 * and opens the personal-store or repository pickers. SaveCertificateSelector writes a
 * CertificateSelector root with optional Issuer, SerialNumber and Thumbprint children.
 * LoadCertificateSelector reads the same shape and skips unknown children, so a saved string loads
 * back to equal values. The personal-store method turns a selector into a preselection for
 * CertificateUI, preferring the thumbprint, and wraps the result in Certificate. Repository
 * selection is delegated to SelectServerCertificateForm.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using VALVIVEX.Tools.Certificates;
using valvivex.lib.Certificates;

namespace VALVIVEX.Tools.UI.Certificates
{
	public class ValvivexCertificateUI : IValvivexCertificateUI2, IValvivexCertificateUI
	{
		public ICertificateFormSettings CreateCertificateFormSettings()
		{
			return new CertificateFormSettings();
		}
		/// <summary>
		/// A new selector has all three properties null, so saving it writes only the empty root
		/// element.
		/// </summary>
		public ICertificateSelector CreateCertificateSelector()
		{
			return new CertificateSelector();
		}

		public ICertificateSelector LoadCertificateSelector(string serializedCertificateSelector)
		{
			// Null, empty and whitespace-only input all raise ArgumentNullException.
			if (string.IsNullOrWhiteSpace(serializedCertificateSelector))
			{
				throw new ArgumentNullException("serializedCertificateSelector");
			}
			CertificateSelector res = null;
			using (var reader = XmlReader.Create(new StringReader(serializedCertificateSelector)))
			{
				// MoveToContent skips any declaration, comments and whitespace, so the first real
				// node must be an element named CertificateSelector.
				var state = reader.MoveToContent();
				if (state != XmlNodeType.Element)
				{
					throw new InvalidDataException(string.Format("Invalid start node type '{0}', name '{1}'.", state, reader.LocalName));
				}
				if (reader.LocalName != "CertificateSelector")
				{
					throw new InvalidDataException(string.Format("Invalid name '{0}' of the root node, expected 'CertificateSelector'.", reader.LocalName));
				}
				// The empty flag and depth are read before ReadStartElement moves past the root.
				// An empty root element yields a selector with all properties null.
				bool isEmpty = reader.IsEmptyElement;
				int depth = reader.Depth;
				res = new CertificateSelector();
				reader.ReadStartElement();
				if (!isEmpty)
				{
					// The loop runs while the reader is inside the root. An element already under
					// the reader is handled without calling Read, because
					// ReadElementContentAsString and Skip already advance to the next node. For a
					// root holding an unknown element and then a Thumbprint of AB, the unknown
					// element is skipped, Thumbprint becomes AB, and the reader reaches the root
					// end tag at the root depth, which ends the loop. If an element repeats, the
					// last value wins.
					while (reader.Depth > depth && (reader.NodeType == XmlNodeType.Element || reader.Read()))
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.LocalName)
							{
								case "Issuer":
									res.Issuer = reader.ReadElementContentAsString();
									continue;
								case "SerialNumber":
									res.SerialNumber = reader.ReadElementContentAsString();
									continue;
								case "Thumbprint":
									res.Thumbprint = reader.ReadElementContentAsString();
									continue;
								default:
									reader.Skip();
									continue;
							}
						}
					}
					// The root end tag is consumed only when the reader is positioned on it.
					state = reader.MoveToContent();
					if (state == XmlNodeType.EndElement)
					{
						reader.ReadEndElement();
					}
				}
			}
			return res;
		}
		public string SaveCertificateSelector(ICertificateSelector certificateSelector)
		{
			if (certificateSelector == null)
			{
				throw new ArgumentNullException("certificateSelector");
			}

			// Null properties are omitted, while empty strings are written as empty elements and
			// load back as empty strings. The output is indented and has no XML declaration.
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(sb, settings))
			{
				writer.WriteStartElement("CertificateSelector");
				if (certificateSelector.Issuer != null)
				{
					writer.WriteElementString("Issuer", certificateSelector.Issuer);
				}
				if (certificateSelector.SerialNumber != null)
				{
					writer.WriteElementString("SerialNumber", certificateSelector.SerialNumber);
				}
				if (certificateSelector.Thumbprint != null)
				{
					writer.WriteElementString("Thumbprint", certificateSelector.Thumbprint);
				}
				writer.WriteEndElement();
			}
			return sb.ToString();
		}

		public ICertificateDescriptor2 SelectCertificateFromPersonalStore(IntPtr dlgOwner, ICertificateSelector initCertificate)
		{
			X509Certificate2 cert = null;
			if (initCertificate != null)
			{
				// A non-blank thumbprint wins. Otherwise issuer and serial number are passed as
				// CertificateInfo, even when both are null.
				if (!string.IsNullOrWhiteSpace(initCertificate.Thumbprint))
				{
					cert = CertificateUI.SelectCertificateFromPersonalStore(initCertificate.Thumbprint, dlgOwner);
				}
				else
				{
					cert = CertificateUI.SelectCertificateFromPersonalStore(new CertificateInfo(initCertificate.Issuer, initCertificate.SerialNumber), dlgOwner);
				}
			}
			else
			{
				// The string cast picks the thumbprint overload, so nothing is preselected by
				// thumbprint.
				cert = CertificateUI.SelectCertificateFromPersonalStore((string)null, dlgOwner);
			}
			if (cert != null)
			{
				return new Certificate(cert);
			}
			return null;
		}
		public ICertificateDescriptor SelectCertificateFromRepository(IntPtr dlgOwnerHandle, ICertificateFormSettings certificateFormSettings,
			ICertificateSelector initCertificate, ICertificateRepository catalog, string caption)
		{
			if (catalog == null)
			{
				throw new ArgumentNullException("catalog");
			}
			// Only the catalog is checked; the selector, settings and caption are passed through
			// as given.
			return SelectServerCertificateForm.SelectCertificate(UIHelper.WindowFromHandle(dlgOwnerHandle), catalog, initCertificate, certificateFormSettings, caption);
		}

		public ICertificateDescriptor SelectCertificateFromServerStore(IntPtr dlgOwnerHandle, ICertificateFormSettings certificateFormSettings,
			ICertificateSelector initCertificate, ICertificateRepository catalog)
		{
			// Same as SelectCertificateFromRepository with a null caption.
			return this.SelectCertificateFromRepository(dlgOwnerHandle, certificateFormSettings, initCertificate, catalog, null);
		}
	}
}
