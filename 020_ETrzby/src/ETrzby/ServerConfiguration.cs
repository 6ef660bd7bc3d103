using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VALVIVEX.Tools.ComTypes;
using VALVIVEX.Tools.Helpers;
using XmlSerializationHelper = ETrzby.Helpers.XmlSerializationHelper;
using ETrzbyServerServiceReference = ETrzby.ETrzbyServerServiceReference;

namespace ETrzby
{
    /// <summary>
    /// Configuration provided by server. Can be stored locally.
    /// </summary>
    [Serializable]
    [XmlRoot("ServerConfiguration", Namespace = NAMESPACE, IsNullable = false)]
    public class ServerConfiguration : IServerConfiguration, IXmlSerializable
    {
        #region Constants

        internal const string NAMESPACE = "http://vendor.example/eTrzby/client";

        #endregion

        #region Attributes

        private ETrzbyServerServiceReference.ServerConfigurationType _inner;

        #endregion

        #region Constructor

        /// <summary>Initializaes empty instance of the <see cref="ServerConfiguration" /> class used in serialization.</summary>
        private ServerConfiguration() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConfiguration" /> class from source inner object.
        /// </summary>
        /// <param name="config">The configuration object produced by web service client code.</param>
        /// <exception cref="ArgumentNullException"><paramref name="config"/> is <c>null</c>.</exception>
        internal ServerConfiguration(ETrzbyServerServiceReference.ServerConfigurationType config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            _inner = config;

            // prepare collections
            this.CertificateRules = new CertificateAssignmentRuleCollection(_inner.CertificateRules);
        }

        #endregion

        #region IServerConfiguration implementation

        /// <summary>
        /// Certificate assignment rules.
        /// </summary>
        public CertificateAssignmentRuleCollection CertificateRules 
        { 
            get; 
        }

        /// <summary>
        /// An arbitrary marker assigned by the server. Can serve as a condition for invalidation of client endpoint configuration.
        /// </summary>
        public string Tag
        {
            get { return _inner.Tag; }
        }

        /// <summary>
        /// Converts this instance to XML string representation.
        /// </summary>
        /// <returns>System.String.</returns>
        public string ToXml()
        {
            var xp = new XmlPersistor<ServerConfiguration>(this) {OmitXmlDeclaration = true};
            return xp.ToXml();
        }

        /// <summary>
        /// Saves XML representation of the current instance to IStream.
        /// The content can then be passed to Init function, provided that the codepage is known.
        /// </summary>
        /// <param name="stream">The COM IStream.</param>
        /// <param name="codePage">The encoding codepage in which the XML string shall be saved.</param>
        public void SaveToComStream(IStream stream, int codePage)
        {
            var xp = new XmlPersistor<ServerConfiguration>(this) {OmitXmlDeclaration = true};
            xp.SaveToComStream(stream, codePage);
        }

        #endregion

        #region IServerConfiguration explicit members

        ICertificateAssignmentRuleCollection IServerConfiguration.CertificateRules
        {
            get { return this.CertificateRules; }
        }

        #endregion

        #region IXmlSerilizable members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            XmlSerializationHelper.WriteXsiNamespaceAttribute(writer, "xsi");

            writer.WriteStartElement(CertificateAssignmentRuleCollection.ELEMENT_NAME);
            foreach (var rule in this.CertificateRules)
            {
                var x = new XmlPersistor<CertificateAssignmentRule>(rule);
                x.SaveToWriter(writer);
            }
            writer.WriteEndElement();

            XmlSerializationHelper.WriteNillableElementString(writer, "Tag", this.Tag);
        }

        #endregion
    }

    /// <summary>
    /// Collection of certificate assignment rules. Provides indexed navigation through individual rules.
    /// </summary>
    [Serializable]
    public class CertificateAssignmentRuleCollection : ICertificateAssignmentRuleCollection, IReadOnlyList<CertificateAssignmentRule>
    {
        #region Constants

        internal const string ELEMENT_NAME = "CertificateRules";

        #endregion

        #region Attributes

        private List<CertificateAssignmentRule> _inner;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the <see cref="CertificateAssignmentRuleCollection" /> class.
        /// </summary>
        /// <param name="rules">Array of rules.</param>
        /// <exception cref="ArgumentNullException"><paramref name="rules"/> is <c>null</c>.</exception>
        internal CertificateAssignmentRuleCollection(ETrzbyServerServiceReference.CertificateAssignmentRuleType[] rules)
        {
            if (rules == null)
            {
                throw new ArgumentNullException("rules");
            }

            var inner = new List<CertificateAssignmentRule>(rules.Length);
            foreach (var rule in rules)
            {
                inner.Add(new CertificateAssignmentRule(rule));
            }

            _inner = inner;
        }

        #endregion

        #region ICertificateAssignmentRuleCollection members

        /// <summary>Gets the count of rules.</summary>
        public int Count
        {
            get { return _inner.Count; }
        }

        /// <summary>Gets the indexed rule.</summary>
        /// <param name="index">Zero-based rule index.</param>
        /// <returns>The rule object.</returns>
        public CertificateAssignmentRule this[int index]
        {
            get { return _inner[index]; }
        }
        #endregion

        #region ICertificateAssignmentRuleCollection explicit memebers

        ICertificateAssignmentRule ICertificateAssignmentRuleCollection.this[int index]
        {
            get { return this[index]; }
        }

        System.Collections.IEnumerator ICertificateAssignmentRuleCollection.GetEnumerator()
        {
            return _inner.GetEnumerator();
        }

        IEnumerator<CertificateAssignmentRule> IEnumerable<CertificateAssignmentRule>.GetEnumerator()
        {
            return _inner.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _inner.GetEnumerator();
        }
        #endregion
    }

    /// <summary>
    /// A Certificate assignment rule. Certificate is matched against issued document's envelope to determine, which certificate
    /// shall be used for signing.
    /// </summary>
    [Serializable]
    [XmlRoot("CertificateAssignmentRule", Namespace = ServerConfiguration.NAMESPACE, IsNullable = false)]
    public class CertificateAssignmentRule : ICertificateAssignmentRule, IXmlSerializable
    {
        #region Constants

        internal const string ELEMENT_NAME = "CertificateAssignmentRule";

        #endregion

        #region Attributes

        private ETrzbyServerServiceReference.CertificateAssignmentRuleType _inner;

        #endregion

        #region Constructor

        /// <summary>Initializes empty instance of the <see cref="CertificateAssignmentRule" /> class used in serialization.</summary>
        private CertificateAssignmentRule() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateAssignmentRule" /> class from source inner object.
        /// </summary>
        /// <param name="rule">The rule object.</param> 
        /// <exception cref="ArgumentNullException"><paramref name="rule"/> is <c>null</c>.</exception>
        internal CertificateAssignmentRule(ETrzbyServerServiceReference.CertificateAssignmentRuleType rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }

            _inner = rule;
            this.Certificate = new CertificateInfo(rule.Certificate);
        }

        #endregion

        #region ICertificateAssignmentRule members

        /// <summary>Gets the value of eic_popl element.</summary>
        public string eic_popl 
        { 
            get { return _inner.eic_popl; }
        }

        /// <summary>Gets the value of id_jednotky element.</summary>
        public int? id_jednotky 
        { 
            get { return _inner.id_jednotky; }
        }

        /// <summary>Gets the value of id_pokl element.</summary>
        public string id_pokl 
        { 
            get { return _inner.id_pokl; }
        }

        /// <summary>Gets certificate information.</summary>
        public CertificateInfo Certificate 
        { 
            get; 
        }

        /// <summary>
        /// An arbitrary marker that can be assigned by the server to the certificate assignment rule. 
        /// This marker is then available to the client code.
        /// </summary>
        public string Tag
        {
            get { return _inner.Tag; }
        }
        #endregion

        #region ICertificateAssignmentRule explicit members

        int ICertificateAssignmentRule.id_jednotky
        {
            get { return this.id_jednotky.GetValueOrDefault(-1); }
        }

        bool ICertificateAssignmentRule.id_jednotkySpecified
        {
            get { return this.id_jednotky.HasValue; }
        }

        ICertificateInfo ICertificateAssignmentRule.Certificate
        {
            get { return this.Certificate; }
        }
        #endregion

        #region IXmlSerilizable members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            XmlSerializationHelper.WriteNillableElementString(writer, "eic_popl", this.eic_popl);
            XmlSerializationHelper.WriteNillableElementString(writer, "id_jednotky", this.id_jednotky.HasValue ? XmlConvert.ToString(this.id_jednotky.Value) : null);
            XmlSerializationHelper.WriteNillableElementString(writer, "id_pokl", this.id_pokl);

            if (this.Certificate == null)
                XmlSerializationHelper.WriteNilElement(writer, CertificateInfo.ELEMENT_NAME);
            else
            {
                var persistor = new XmlPersistor<CertificateInfo>(Certificate);
                persistor.SaveToWriter(writer);
            }

            XmlSerializationHelper.WriteNillableElementString(writer, "Tag", this.Tag);
        }

        #endregion
    }

    /// <summary>
    /// Information about a client certificate to be used for document signing.
    /// </summary>
    [Serializable]
    [XmlRoot("CertificateInfo", Namespace = ServerConfiguration.NAMESPACE, IsNullable = false)]
    public class CertificateInfo : ICertificateInfo, IXmlSerializable
    {
        #region Constants

        internal const string ELEMENT_NAME = "CertificateInfo";

        #endregion

        #region Attributes

        private ETrzbyServerServiceReference.CertificateInfoType _inner;

        #endregion

        #region Constructor

        /// <summary>Initializes empty instance of the <see cref="CertificateInfo" /> class used in serialization.</summary>
        private CertificateInfo() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateInfo" /> class with the specified inner certificate file.
        /// </summary>
        /// <param name="ci">The certificate information object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="ci"/> is <c>null</c>.</exception>
        internal CertificateInfo(ETrzbyServerServiceReference.CertificateInfoType ci)
        {
            if (ci == null)
            {
                throw new ArgumentNullException("ci");
            }

            _inner = ci;
        }

        #endregion

        #region ICertificateInfo members

        /// <summary>Gets the value of Thumbprint element. Grid: text.</summary>
        public string Thumbprint
        {
            get { return _inner.Thumbprint; }
        }

        /// <summary>Gets the value of Issuer element. Grid: text.</summary>
        public string Issuer
        {
            get { return _inner.Issuer; }
        }

        /// <summary>Gets the value of SerialNumber element. Grid: text.</summary>
        public string SerialNumber
        {
            get { return _inner.SerialNumber; }
        }

        /// <summary>Gets the value of Subject element. Grid: text.</summary>
        public string Subject
        {
            get { return _inner.Subject; }
        }

        /// <summary>Gets the value of NotAfter element. Grid: text.</summary>
        public DateTime NotAfter  // grid: must have local time
        {
            get { return _inner.NotAfter; }
        }

        /// <summary>Gets the value of FriendlyName element. Grid: text.</summary>
        public string FriendlyName
        {
            get { return _inner.FriendlyName; }
        }

        /// <summary>Gets the value of Exists element</summary>
        public bool? Exists
        {
            get { return _inner.Exists; }
        }

        /// <summary>Gets the value of HasPrivateKey element</summary>
        public bool? HasPrivateKey
        {
            get { return _inner.HasPrivateKey; }
        }

        /// <summary>Gets the value of NotBefore element.</summary>
        public DateTime? NotBefore // grid: must have local time
        {
            get { return _inner.NotBefore; }
        }
        #endregion

        #region ICertificateInfo explicit members
        /// <summary>Gets the value of Exists element</summary>
        bool ICertificateInfo.Exists
        {
            get { return this.Exists.GetValueOrDefault(); }
        }

        /// <summary>Gets wether the value of Exists element is specified</summary>
        bool ICertificateInfo.ExistsSpecified
        {
            get { return this.Exists.HasValue; }
        }

        /// <summary>Gets the value of HasPrivateKey element</summary>
        bool ICertificateInfo.HasPrivateKey
        {
            get { return this.HasPrivateKey.GetValueOrDefault(); }
        }

        /// <summary>Gets wether the value of HasPrivateKey element is specified</summary>
        bool ICertificateInfo.HasPrivateKeySpecified
        {
            get { return this.HasPrivateKey.HasValue; }
        }

        /// <summary>Gets the value of NotBefore element</summary>
        DateTime ICertificateInfo.NotBefore
        {
            get { return this.NotBefore ?? DateTime.FromOADate(0); } // return 1899-12-30 by default
        }

        /// <summary>Gets wether the value of NotBefore element is specified</summary>
        bool ICertificateInfo.NotBeforeSpecified
        {
            get { return this.NotBefore.HasValue; }
        }
        #endregion

        #region IXmlSerilizable members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            XmlSerializationHelper.WriteNillableElementString(writer, "Thumbprint", this.Thumbprint);
            XmlSerializationHelper.WriteNillableElementString(writer, "Issuer", this.Issuer);
            XmlSerializationHelper.WriteNillableElementString(writer, "SerialNumber", this.SerialNumber);
            XmlSerializationHelper.WriteNillableElementString(writer, "Subject", this.Subject);
            XmlSerializationHelper.WriteNillableElementString(writer, "NotAfter", XmlConvert.ToString(this.NotAfter, XmlDateTimeSerializationMode.Local));
            XmlSerializationHelper.WriteNillableElementString(writer, "FriendlyName", this.FriendlyName);
            XmlSerializationHelper.WriteNillableElementString(writer, "Exists", this.Exists.HasValue ? XmlConvert.ToString(this.Exists.Value) : null);
            XmlSerializationHelper.WriteNillableElementString(writer, "HasPrivateKey", this.HasPrivateKey.HasValue ? XmlConvert.ToString(this.HasPrivateKey.Value) : null);
            XmlSerializationHelper.WriteNillableElementString(writer, "NotBefore", this.NotBefore.HasValue ? XmlConvert.ToString(this.NotBefore.Value, XmlDateTimeSerializationMode.Local) : null);
        }
        #endregion
    }
}
