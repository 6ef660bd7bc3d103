using System.Xml.Serialization;


namespace EPlatby.Communication
{
    /// <remarks/>
    [XmlRoot("DeviceResponse", Namespace="", IsNullable=false)]
    public class DeviceResponse {

        public DeviceResponse() {
            this.Output = new DeviceResponseOutput();
        }

        [XmlAttributeAttribute()]
        public DeviceRequestTypeEnum RequestType {
            get;
            set;
        }

        /// <summary>
        ///Client Application/device which sent the request to icount service.
        /// </summary>
        [XmlAttribute()]
        public string ApplicationSender
        {
            get;
            set;
        }

        /// <summary>
        ///Worstation number where request was issued
        /// </summary>
        [XmlAttributeAttribute()]
        public string WorkstationID
        {
            get;
            set;
        }

        /// <summary>
        ///Terminal identification
        /// </summary>
        [XmlAttributeAttribute()]
        public string TerminalID
        {
            get;
            set;
        }

        /// <summary>
        ///Unique Request identification (GUID)
        /// </summary>
        [XmlAttributeAttribute()]
        public string RequestID
        {
            get;
            set;
        }

        /// <summary>
        /// Sequentional number of message iniside of request. Provides proper order of messages in response.
        /// </summary>
        [XmlAttributeAttribute()]
        public string SequenceID
        {
            get;
            set;
        }

        /// <summary>
        /// Transaction reference number. Transaction key for restart after S-FIS-SERVICE SW Fail.
        /// </summary>
        [XmlAttributeAttribute()]
        public string ReferenceNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Shows if whole request is executed successfully or not. Failed means that first fatal error occured.
        /// Terminates further processing
        /// All error codes ought to be documented
        /// </summary>
        [XmlAttributeAttribute()]
        public DeviceResponseOverallResultEnum OverallResult {
            get;
            set;
        }

        [XmlElement()]
        public DeviceResponseOutput Output {
            get;
            set;
        }

        [XmlElement()]
        public DeviceResponseInput Input {
            get;
            set;
        }
    }

    /// <remarks/>
    [XmlRoot("Output", Namespace="", IsNullable=false)]
    public class DeviceResponseOutput {
        [XmlAttributeAttribute()]
        public DeviceResponseOutputOutDeviceTargetEnum OutDeviceTarget
        {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public DeviceResponseOutputOutResultEnum OutResult
        {
            get;
            set;
        }
    }

    /// <remarks/>
    [XmlRoot("Input", Namespace="", IsNullable=false)]
    public class DeviceResponseInput {
        [XmlAttributeAttribute()]
        public DeviceResponseInputInDeviceTargetEnum InDeviceTarget
        {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public DeviceResponseInputInResultEnum InResult
        {
            get;
            set;
        }

        [XmlElement()]
        public DeviceResponseInputValue InputValue
        {
            get;
            set;
        }
    }

    /// <remarks/>
    [XmlRoot("InputValue", Namespace="", IsNullable=false)]
    public class DeviceResponseInputValue
    {
        [XmlAttribute("InNumber")]
        public string InNumberAttribute
        {
            get;
            set;
        }

        [XmlElement("InNumber")]
        public string InNumberElement
        {
            get;
            set;
        }

        [XmlElement()]
        public string InString
        {
            get;
            set;
        }

        [XmlElement()]
        public string InBoolean
        {
            get;
            set;
        }
    }

}
