using VALVIVEX.Tools;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace EPlatby
{
    /// <summary>
    /// Contains application initialization parameters supplied by a calling executable/library in coupled applications
    /// running inside one common eTrzby UI shell bundle.
    /// </summary>
    [Serializable]
    [XmlRoot("InitParams", Namespace = "", IsNullable = false)]
    public sealed class EPlatbyInitParams : IEPlatbyInitParams, IXmlSerializable
    {
        /// <summary>
        /// The default constructor initialized to also apply default values.
        /// </summary>
        public EPlatbyInitParams()
        {
            this.FormScalingFactor = 100;
        }

        /// <summary>
        /// Gets or sets the form scaling factor in percent.
        /// </summary>
        public int FormScalingFactor { get; set; }

        /// <summary>
        /// Gets or sets the default help URL.
        /// </summary>
        public string DefaultHelpUrl { get; set; }

        /// <summary>
        /// Gets or sets the resolver of critical exceptions.
        /// </summary>
        public ICriticalExceptionResolver CriticalExceptionResolver { get; set; }

        /// <summary>
        /// Gets or sets the employee name.
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// Gets or sets the employee e-mail.
        /// </summary>
        public string EmployeeEmail { get; set; }

        /// <summary>
        /// Gets or sets the HCP code.
        /// </summary>
        public string HcpCode { get; set; }

        /// <summary>
        /// Gets or sets the licence serial number.
        /// </summary>
        public string LicenceSerial { get; set; }

        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the product version.
        /// </summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// Deserializes XML, which has been created by the <see cref="M:IExecuteParams.ToXml()" /> method, into this instance.
        /// </summary>
        /// <param name="xml">Non-empty, non-<c>null</c> string containing valid XML, which form corresponds to the form returned by the <see cref="M:IExecuteParams.ToXml()" /> method.</param>
        /// <exception cref="T:System.NotSupportedException">Thrown if the specified <paramref name="xml" /> string cannot be deserialized into this instance.</exception>
        public void FillFromXml(string xml)
        {
            if (String.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException(nameof(xml));

            this.GetXmlPersistor().FromXml(xml);
        }

        /// <summary>
        /// Serializes this instance into XML.
        /// </summary>
        /// <returns>XML form of this instance.</returns>
        /// <exception cref="T:System.NotSupportedException">Thrown if this instance cannot be serialized into XML.</exception>
        public string ToXml()
        {
            IXmlPersist persistor = this.GetXmlPersistor();
            persistor.OmitXmlDeclaration = true;
            return persistor.ToXml();
        }

        /// <summary>
        /// Gets the helper object to use for serializing and deserializing this instance.
        /// </summary>
        /// <returns>Helper object to use for serializing and deserializing this instance.</returns>
        public IXmlPersist GetXmlPersistor()
        {
            return new XmlPersistor<EPlatbyInitParams>(this);
        }

        /// <returns>
        /// The XML schema for the object.
        /// </returns>
        System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Serializes this object instance to an XML node.
        /// </summary>
        /// <param name="writer"><see cref="T:System.Xml.XmlWriter"/> instance to which the XML data are to be written.</param>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="writer"/> parameter is <c>null</c>.</exception>
        void System.Xml.Serialization.IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer is null)
                throw new ArgumentNullException(nameof(writer));

            if (FormScalingFactor != 100)
                writer.WriteElementString("FormScalingFactor", XmlConvert.ToString(FormScalingFactor));
            if (!String.IsNullOrEmpty(DefaultHelpUrl))
                writer.WriteElementString("DefaultHelpUrl", DefaultHelpUrl);

            if (CriticalExceptionResolver != null)
                writer.WriteElementString(nameof(CriticalExceptionResolver), CriticalExceptionResolver.GetType().AssemblyQualifiedName);

            if (!String.IsNullOrEmpty(EmployeeName))
                writer.WriteElementString(nameof(EmployeeName), EmployeeName);
            if (!String.IsNullOrEmpty(EmployeeEmail))
                writer.WriteElementString(nameof(EmployeeEmail), EmployeeEmail);
            if (!String.IsNullOrEmpty(HcpCode))
                writer.WriteElementString(nameof(HcpCode), HcpCode);
            if (!String.IsNullOrEmpty(LicenceSerial))
                writer.WriteElementString(nameof(LicenceSerial), LicenceSerial);
            if (!String.IsNullOrEmpty(ProductName))
                writer.WriteElementString(nameof(ProductName), ProductName);
            if (!String.IsNullOrEmpty(ProductVersion))
                writer.WriteElementString(nameof(ProductVersion), ProductVersion);
        }

        /// <summary>
        /// Deserializes the XML form into this instance.
        /// </summary>
        /// <param name="reader"><see cref="T:System.Xml.XmlReader"/> instance from which the XML data are to be read.</param>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="reader" /> parameter is <c>null</c>.</exception>
        /// <exception cref="T:System.IO.InvalidDataException">Either invalid or incomplete XML form has been detected.</exception>
        void System.Xml.Serialization.IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            XmlNodeType nodeType = reader.MoveToContent();
            if (nodeType != XmlNodeType.Element)
                throw new InvalidDataException(String.Format("Invalid start node type '{0}', name '{1}'.", nodeType, reader.LocalName));

            bool isEmpty = reader.IsEmptyElement;
            int depth = reader.Depth;

            this.FormScalingFactor = 100;
            this.DefaultHelpUrl = null;

            this.CriticalExceptionResolver = null;

            this.EmployeeName = null;
            this.EmployeeEmail = null;
            this.HcpCode = null;
            this.LicenceSerial = null;
            this.ProductName = null;
            this.ProductVersion = null;

            reader.ReadStartElement();

            if (isEmpty)
                return;

            while (reader.Depth > depth && (reader.NodeType == XmlNodeType.Element || reader.Read()))
                if (reader.NodeType == XmlNodeType.Element)
                    switch(reader.LocalName)
                    {
                        case "FormScalingFactor":
                            FormScalingFactor = reader.ReadElementContentAsInt();
                            break;
                        case "DefaultHelpUrl":
                            this.DefaultHelpUrl = reader.ReadElementContentAsString();
                            break;

                        case "CriticalExceptionResolver":
                            Type rType = Type.GetType(reader.ReadElementContentAsString(), throwOnError: true);
                            if (!typeof(ICriticalExceptionResolver).IsAssignableFrom(rType) || !rType.IsClass || rType.IsAbstract)
                                throw new InvalidDataException(String.Format("Type '{0}' does not implement '{1}'.", rType.AssemblyQualifiedName, typeof(ICriticalExceptionResolver).FullName));
                            this.CriticalExceptionResolver = (ICriticalExceptionResolver)Activator.CreateInstance(rType);
                            break;

                        case nameof(EmployeeName):
                            this.EmployeeName = reader.ReadElementContentAsString();
                            break;
                        case nameof(EmployeeEmail):
                            this.EmployeeEmail = reader.ReadElementContentAsString();
                            break;
                        case nameof(HcpCode):
                            this.HcpCode = reader.ReadElementContentAsString();
                            break;
                        case nameof(LicenceSerial):
                            this.LicenceSerial = reader.ReadElementContentAsString();
                            break;
                        case nameof(ProductName):
                            this.ProductName = reader.ReadElementContentAsString();
                            break;
                        case nameof(ProductVersion):
                            this.ProductVersion = reader.ReadElementContentAsString();
                            break;

                        default:
                            reader.Skip();
                            break;
                    }

            nodeType = reader.MoveToContent();
            if (nodeType == XmlNodeType.EndElement)
                reader.ReadEndElement();
        }
    }
}
