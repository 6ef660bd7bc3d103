using System;
using System.Runtime.InteropServices;
using System.Security;
using VALVIVEX.Tools;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;

namespace ETrzby
{
    /// <summary>   
    /// Holds initialization parameters.
    /// This COM-visible class is .NET implementation of IInitParams interface.
    /// Can be populated from XML stream.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("EDECB606-9051-4ACF-ADF0-0F4E4D1F068B")]
    [XmlRoot(ElementName = "InitParams", Namespace = "", IsNullable = false)]
    public sealed class InitParams : IInitParams, IXmlSerializable
    {
        #region Construction

        /// <summary>
        /// Initializes empty instance of the <see cref="InitParams" /> class.
        /// </summary>
        public InitParams()
        {
            FormScalingFactor = 100;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        /// <value>The name of the server.</value>
        public string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the type of the AIS.
        /// </summary>
        /// <value>The type of the AIS.</value>
        public string AisType { get; set; }

        /// <summary>
        /// Gets or sets the AIS URL.
        /// </summary>
        /// <value>The AIS URL.</value>
        public string AisUrl { get; set; }

        /// <summary>
        /// Gets or sets the GUID of the client company.
        /// </summary>
        /// <value>The GUID of the client company.</value>
        public Guid? GUID_Company { get; set; }

        /// <summary>
        /// Gets or sets the username used for authentication
        /// </summary>
        /// <value>The username.</value>
        public string Username { get; set; }

        /// <summary>
        /// Sets the password used for authentication.
        /// </summary>
        /// <param name="value">The password value, or NULL to clear current password.</param>
        public void SetPassword(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                this.SecurePassword = null;
                return;
            }

            var ss = new SecureString();
            Array.ForEach<char>(value.ToCharArray(), (C) => ss.AppendChar(C));
            ss.MakeReadOnly();
            this.SecurePassword = ss;
        }

        /// <summary>
        /// Gets the password used for authentication.
        /// </summary>
        internal SecureString SecurePassword 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// Should default credentials used for authentication(in case that server is configured for it).
        /// </summary>
        /// <value><c>true</c> if default credentials should be used instead of <see cref="Username"/>and <see cref="SecurePassword"/>; 
        /// otherwise, <c>false</c>.</value>
        public bool UseDefaultCredentials { get; set; }

        /// <summary>
        /// Gets or sets the form scaling factor.
        /// </summary>
        /// <value>The form scaling factor.</value>
        public int FormScalingFactor { get; set; }

        /// <summary>
        /// Gets or sets the URL of help file.
        /// </summary>
        /// <value>The default help URL.</value>
        public string DefaultHelpUrl { get; set; }

        /// <summary>
        /// Critical exceptions resolver object, used, when one need to display
        /// custom dialog when app fails on unhandled exception.
        /// </summary>
        /// <value>The critical exception resolver.</value>
        public VALVIVEX.Tools.ICriticalExceptionResolver CriticalExceptionResolver { get; set; }

        /// <summary>
        /// Gets or sets the name of the employee.
        /// </summary>
        /// <value>The name of the employee.</value>
        public string EmployeeName { get; set; }

        /// <summary>
        /// Gets or sets the employee email.
        /// </summary>
        /// <value>The employee email.</value>
        public string EmployeeEmail { get; set; }

        /// <summary>
        /// Gets or sets the HCP code.
        /// </summary>
        /// <value>The HCP code.</value>
        public string HcpCode { get; set; }

        /// <summary>
        /// Gets or sets the licence serial.
        /// </summary>
        /// <value>The licence serial.</value>
        public string LicenceSerial { get; set; }


        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the product version.
        /// </summary>
        /// <value>The product version.</value>
        public string ProductVersion { get; set; }

        /// <summary>
        /// Gets or sets the trial expiration date.
        /// </summary>
        /// <value>The trial expiration.</value>
        public DateTime? TrialExpiration { get; set; }

        /// <summary>
        /// Gets or sets the trial expiration.
        /// </summary>
        /// <value>The trial expiration.</value>
        DateTime IInitParams.TrialExpiration
        {
            get => this.TrialExpiration ?? DateTime.FromOADate(0); // return 1899-12-30 by default
            set => this.TrialExpiration = value != default(DateTime) && value != DateTime.FromOADate(0) ? value : (DateTime?) null;
        }

        /// <summary>
        /// Gets or sets the trial order URL.
        /// </summary>
        /// <value>The trial order URL.</value>
        public string TrialOrderUrl { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Populates this instance from the given XML.
        /// </summary>
        /// <param name="xml">The document in XML</param>
        /// <exception cref="ArgumentNullException">Argument <paramref name="xml"/> must be a non empty string.</exception>
        /// <exception cref="ArgumentException">Argument <paramref name="xml"/> is not a valid XML document. See inner exception for details.</exception>
        public void FillFromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                throw new ArgumentNullException("xml");
            }

            this.GetXmlPersistor().FromXml(xml);
        }

        /// <summary>
        /// Gets a object storing instance to XML.
        /// </summary>
        /// <returns>A string with XML representation of this instance.</returns>
        public string ToXml()
        {
            return this.GetXmlPersistor().ToXml();
        }

        /// <summary>
        /// Returns the XML object persistor.
        /// </summary>
        /// <returns>Instance of IXmlPersistor</returns>
        public IXmlPersist GetXmlPersistor()
        {
            return new XmlPersistor<InitParams>(this);
        }
        #endregion

        #region IXmlSerializable implementation

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (!string.IsNullOrEmpty(this.ServerName))
            {
                writer.WriteElementString("ServerName", this.ServerName);
            }

            if (!string.IsNullOrEmpty(this.AisType))
            {
                writer.WriteElementString("AisType", this.AisType);
            }

            if (!string.IsNullOrEmpty(this.AisUrl))
            {
                writer.WriteElementString("AisUrl", this.AisUrl);
            }

            if (this.GUID_Company.HasValue)
            {
                var guid = this.GUID_Company.GetValueOrDefault();
                writer.WriteElementString("GUID_Company", guid.ToString().ToUpperInvariant());
            }

            if (!string.IsNullOrEmpty(this.Username))
            {
                writer.WriteElementString("Username", this.Username);
            }

            if (this.UseDefaultCredentials)
            {
                writer.WriteElementString("UseDefaultCredentials", XmlConvert.ToString(this.UseDefaultCredentials));
            }

            if (this.FormScalingFactor != 100)
            {
                writer.WriteElementString("FormScalingFactor", XmlConvert.ToString(this.FormScalingFactor));
            }

            if (!string.IsNullOrEmpty(this.DefaultHelpUrl))
            {
                writer.WriteElementString("DefaultHelpUrl", this.DefaultHelpUrl);
            }

            if (this.CriticalExceptionResolver != null)
            {
                writer.WriteElementString("CriticalExceptionResolver", this.CriticalExceptionResolver.GetType().AssemblyQualifiedName);
            }

            if (!string.IsNullOrEmpty(this.EmployeeName))
            {
                writer.WriteElementString("EmployeeName", this.EmployeeName);
            }

            if (!string.IsNullOrEmpty(this.EmployeeEmail))
            {
                writer.WriteElementString("EmployeeEmail", this.EmployeeEmail);
            }

            if (!string.IsNullOrEmpty(this.HcpCode))
            {
                writer.WriteElementString("HcpCode", this.HcpCode);
            }

            if (!string.IsNullOrEmpty(this.LicenceSerial))
            {
                writer.WriteElementString("LicenceSerial", this.LicenceSerial);
            }

            if (!string.IsNullOrEmpty(this.ProductName))
            {
                writer.WriteElementString("ProductName", this.ProductName);
            }

            if (!string.IsNullOrEmpty(this.ProductVersion))
            {
                writer.WriteElementString("ProductVersion", this.ProductVersion);
            }

            if (this.TrialExpiration.HasValue)
            {
                writer.WriteElementString("TrialExpiration", XmlConvert.ToString(this.TrialExpiration.Value, "yyyy-MM-dd"));
            }

            if (!string.IsNullOrEmpty(this.TrialOrderUrl))
            {
                writer.WriteElementString("TrialOrderUrl", this.TrialOrderUrl);
            }
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            var nodeType = reader.MoveToContent();
            if (nodeType != XmlNodeType.Element)
            {
                throw new InvalidDataException(String.Format("Invalid start node type '{0}', name '{1}'.", nodeType, reader.LocalName));
            }

            var isEmpty = reader.IsEmptyElement;
            var rootDepth = reader.Depth;

            this.ServerName = null;
            this.AisType = null;
            this.AisUrl = null;
            this.GUID_Company = null;
            this.Username = null;
            this.SetPassword(null);
            this.UseDefaultCredentials = false;
            this.FormScalingFactor = 100;
            this.DefaultHelpUrl = null;
            this.CriticalExceptionResolver = null;
            this.EmployeeName = null;
            this.EmployeeEmail = null;
            this.HcpCode = null;
            this.LicenceSerial = null;
            this.ProductName = null;
            this.ProductVersion = null;
            this.TrialExpiration = null;
            this.TrialOrderUrl = null;

            reader.ReadStartElement();

            if (!isEmpty)
            {
                while (reader.Depth > rootDepth && (reader.NodeType == XmlNodeType.Element || reader.Read()))
                {
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    switch (reader.LocalName)
                    {
                        case "ServerName":
                            this.ServerName = reader.ReadElementContentAsString();
                            continue;
                        
                        case "AisType" :
                            this.AisType = reader.ReadElementContentAsString();
                            continue;

                        case "AisUrl":
                            this.AisUrl = reader.ReadElementContentAsString();
                            continue;

                        case "GUID_Company":
                            this.GUID_Company = Guid.Parse(reader.ReadElementContentAsString());
                            continue;

                        case "Username":
                            this.Username = reader.ReadElementContentAsString();
                            continue;

                        case "Password":
                            this.SetPassword(reader.ReadElementContentAsString());
                            continue;

                        case "UseDefaultCredentials":
                            this.UseDefaultCredentials = reader.ReadElementContentAsBoolean();
                            continue;

                        case "FormScalingFactor":
                            this.FormScalingFactor = reader.ReadElementContentAsInt();
                            continue;

                        case "DefaultHelpUrl":
                            this.DefaultHelpUrl = reader.ReadElementContentAsString();
                            continue;

                        case "CriticalExceptionResolver":
                            var t = Type.GetType(reader.ReadElementContentAsString(), true);
                            this.CriticalExceptionResolver = (VALVIVEX.Tools.ICriticalExceptionResolver) Activator.CreateInstance(t);
                            continue;

                        case "EmployeeName":
                            this.EmployeeName = reader.ReadElementContentAsString();
                            continue;

                        case "EmployeeEmail":
                            this.EmployeeEmail = reader.ReadElementContentAsString();
                            continue;

                        case "HcpCode":
                            this.HcpCode = reader.ReadElementContentAsString();
                            continue;

                        case "LicenceSerial":
                            this.LicenceSerial = reader.ReadElementContentAsString();
                            continue;

                        case "ProductName":
                            this.ProductName = reader.ReadElementContentAsString();
                            continue;

                        case "ProductVersion":
                            this.ProductVersion = reader.ReadElementContentAsString();
                            continue;

                        case "TrialExpiration":
                            this.TrialExpiration = reader.ReadElementContentAsDateTime();
                            continue;

                        case "TrialOrderUrl":
                            this.TrialOrderUrl = reader.ReadElementContentAsString();
                            continue;

                        default:
                            reader.Skip();
                            continue;
                    }
                }

                nodeType = reader.MoveToContent();
                if (nodeType == XmlNodeType.EndElement)
                {
                    reader.ReadEndElement();
                }
            }
        }

        #endregion
    }
}
