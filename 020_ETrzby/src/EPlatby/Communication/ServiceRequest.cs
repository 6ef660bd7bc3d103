using System;
using System.Xml;
using System.Xml.Serialization;

namespace EPlatby.Communication
{
    /// <summary>Request for service regarding pos diagnosis and test transaction</summary>
    [XmlRoot("ServiceRequest", Namespace = "", IsNullable = false)]
    public class ServiceRequest : IXmlSerializable
    {
        /// <summary>creates ServiceRequest object which represents ServiceTransportLayer.ServiceRequest XML outside of ServiceTransportLayer namespace
        /// for XML serialization</summary>
        public ServiceRequest()
        {
            this.RequestType = ServiceRequestTypeEnum.Diagnosis;
            this.POSData = new ServiceRequestPOSData();
        }

        [XmlAttribute]
        public ServiceRequestTypeEnum RequestType { get; set; }

        [XmlAttribute]
        public string ApplicationSender { get; set; }

        [XmlAttribute]
        public string WorkstationID { get; set; }

        [XmlAttribute]
        public string RequestID { get; set; }

        [XmlAttribute]
        public string ReferenceNumber { get; set; }

        [XmlElement]
        public ServiceRequestPOSData POSData { get; set; }

        [XmlElement]
        public ServiceRequestTotalAmount TotalAmount { get; set; }

        [XmlElement]
        public ServiceRequestAgent Agent { get; set; }

        [XmlElement]
        public object PrivateData { get; set; }

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteAttributeString("RequestType", this.RequestType.ToString());
            if (this.ApplicationSender != null)
            {
                writer.WriteAttributeString("ApplicationSender", ApplicationSender);
            }
            writer.WriteAttributeString("WorkstationID", this.WorkstationID ?? string.Empty);
            writer.WriteAttributeString("RequestID", this.RequestID ?? string.Empty);
            if (ReferenceNumber != null)
            {
                writer.WriteAttributeString("ReferenceNumber", ReferenceNumber.ToString());
            }

            Helper.XmlSerializeObjectToWriter(this.POSData, writer);

            if (TotalAmount != null)
            {
                Helper.XmlSerializeObjectToWriter(this.TotalAmount, writer);
            }

            if (Agent != null)
            {
                Helper.XmlSerializeObjectToWriter(this.Agent, writer);
            }

            if (PrivateData != null)
            {
                writer.WriteStartElement("PrivateData");
                Helper.XmlSerializeObjectToWriter(this.PrivateData, writer);
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>Data concerning POS and person initiated ServiceRequest
    /// implemented separately ... because of IXmlSerializable interface
    /// needed for proper Timestamp format</summary>
    [XmlRoot("POSData", Namespace = "", IsNullable = false)]
    public class ServiceRequestPOSData : IXmlSerializable
    {
        /// <summary>creates ServiceRequestPOSData object which represents ServiceTransportLayer.ServiceRequestPOSData XML outside of ServiceTransportLayer namespace
        /// for XML serialization</summary>
        public ServiceRequestPOSData()
        {
            this.POSTimeStamp = DateTime.Now;
        }

        [XmlElement]
        public DateTime POSTimeStamp { get; set; }

        [XmlElement]
        public string ClerkID { get; set; }

        /// <summary>optional: allows "local" value to be sent that will cause system to generate the transaction locally</summary>
        [XmlElement]
        public string DiagnosisMethod { get; set; }

        [XmlElement]
        public string TransactionNumber { get; set; }

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteElementString("POSTimeStamp", XmlConvert.ToString(this.POSTimeStamp, "yyyy-MM-ddTHH:mm:ss"));
            if (this.ClerkID != null)
            {
                writer.WriteElementString("ClerkID", this.ClerkID);
            }
            if (this.DiagnosisMethod != null)
            {
                writer.WriteElementString("DiagnosisMethod", this.DiagnosisMethod);
            }
            if (this.TransactionNumber != null)
            {
                writer.WriteElementString("TransactionNumber", this.TransactionNumber);
            }
        }
    }

    /// <summary>Request total amount.
    /// Serializable class containing one XML element</summary>
    [XmlRoot("TotalAmount", Namespace = "", IsNullable = false)]
    public class ServiceRequestTotalAmount : IXmlSerializable
    {
        /// <summary>Currency Code defined by ISO 4217.</summary>
        [XmlAttribute]
        public string Currency { get; set; }

        /// <summary>amount of this phase of transaction.</summary>
        [XmlText]
        public Decimal? Value { get; set; }

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            if (this.Currency != null)
            {
                writer.WriteAttributeString("Currency", this.Currency);
            }
            if (Value != null)
            {
                writer.WriteValue(Helper.XmlFormatDecimal(this.Value.Value));
            }
        }
    }
    /// <summary> Obsahuje požadavek na vyfakturování služby pro operátora protistranou
    /// 
    /// </summary>
    [XmlRoot("Agent", Namespace = "", IsNullable = false)]
    public class ServiceRequestAgent
    {
        /// <summary> Název (ID) služby odpovídající servisní klientu </summary>
        [XmlElement]
        public string ServiceName { get; set; }

        /// <summary> Operátor (poskytovatel) služby </summary>
        [XmlElement]
        public string OperatorName { get; set; }

        /// <summary> samotný požadavek, číslo, na které chci zavolat
        /// </summary>
        [XmlElement]
        public string PhoneNumber { get; set; }

        /// <summary> číslo, které je nutné vydat jako důkaz o nákupu (na které mi operátor musí zavolat)
        /// </summary>
        [XmlElement]
        public string ConfirmationNumber { get; set; }

        /// <summary> část ceny nebo cena kreditu, které chci nakoupit
        /// </summary>
        [XmlElement]
        public string Amount { get; set; }

        /// <summary> datum toho, kdy byl požadavek na nákup přijat
        /// </summary>
        [XmlElement]
        public string POSTimeStamp { get; set; }
    }

    //==============================================================================

    /// <summary>ServiceResponse object which represents ServiceTransportLayer.ServiceResponse XML outside of ServiceTransportLayer namespace
    /// for XML deserialization</summary>
    [Serializable]
    [XmlRoot("ServiceResponse", Namespace = "", IsNullable = false)]
    public class ServiceResponse
    {
        [XmlAttribute]
        public ServiceRequestTypeEnum RequestType { get; set; }

        [XmlAttribute]
        public string ApplicationSender { get; set; }

        [XmlAttribute]
        public string WorkstationID { get; set; }

        [XmlAttribute]
        public string RequestID { get; set; }

        /// <summary>optional attribute</summary>
        [XmlAttribute]
        public string ReferenceNumber { get; set; }

        [XmlAttribute]
        public string OverallResult { get; set; }

        [XmlElement]
        public ServiceResponseTerminal Terminal { get; set; }

        [XmlElement]
        public ServiceResponseTender Tender { get; set; }
        
        [XmlElement]
        public ServiceResponseAgent Agent { get; set; }

        [XmlIgnore]
        public byte[] OriginalData { get; set; }

        [XmlIgnore]
        public string OriginalXML
        {
            get
            {
                if (this.OriginalData != null)
                {
                    return Helper.ConvertBytesToString(this.OriginalData);
                }
                else
                {
                    return null;
                }
            }
        }
    }

    /// <summary>container for terminal element</summary>
    [Serializable]
    [XmlRoot("Terminal", Namespace = "", IsNullable = false)]
    public class ServiceResponseTerminal
    {
        /// <summary>attribute term id</summary>
        [XmlAttribute]
        public string TerminalID { get; set; }

        /// <summary>attribute terminal batch</summary>
        [XmlAttribute]
        public string TerminalBatch { get; set; }

        /// <summary>Systems trace audit number</summary>
        [XmlAttribute]
        public string STAN { get; set; }
    }

    /// <summary>container for tender element</summary>
    [Serializable]
    [XmlRoot("Tender", Namespace = "", IsNullable = false)]
    public class ServiceResponseTender
    {
        public ServiceResponseTenderAuthorisation Authorisation { get; set; }
    }

    /// <summary>container for authorisation element</summary>
    [Serializable]
    [XmlRoot("Authorisation", Namespace = "", IsNullable = false)]
    public class ServiceResponseTenderAuthorisation
    {
        /// <summary>acquirer identification</summary>
        [XmlAttribute]
        public string AcquirerID { get; set; }
        /// <summary>authorisation timestamp</summary>
        [XmlAttribute]
        public DateTime TimeStamp { get; set; }
        /// <summary>response code</summary>
        [XmlAttribute]
        public string ResponseCode { get; set; }
    }

    [Serializable]
    [XmlRoot("Agent", Namespace = "", IsNullable = false)]
    public class ServiceResponseAgent
    {
        /// <summary> Název (ID) služby odpovídající servisní klientu </summary>
        [XmlElement]
        public string ServiceName { get; set; }

        /// <summary> Operátor (poskytovatel) služby </summary>
        [XmlElement]
        public string OperatorName { get; set; }

        /// <summary> samotný požadavek, číslo, na které chci zavolat
        /// </summary>
        [XmlElement]
        public string PhoneNumber { get; set; }

        /// <summary> číslo, které je nutné vydat jako důkaz o nákupu (na které mi operátor musí zavolat)
        /// </summary>
        [XmlElement]
        public string ConfirmationNumber { get; set; }

        /// <summary> část ceny nebo cena kreditu, které chci nakoupit
        /// </summary>
        [XmlElement]
        public string Amount { get; set; }

        [XmlElement]
        public ServiceResponseAgentAuthorisation Authorisation { get; set; }

    }

    [Serializable]
    [XmlRoot("Authorisation", Namespace = "", IsNullable = false)]
    public class ServiceResponseAgentAuthorisation
    {
        [XmlAttribute]
        public string SystemCode { get; set; }
        [XmlAttribute]
        public string OperatorTimestamnp { get; set; }
        [XmlAttribute]
        public string ApprovalCode { get; set; }
        [XmlAttribute]
        public string ResponseCode { get; set; }

    }


}
