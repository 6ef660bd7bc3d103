/*
 * Defines the XML shape of an incoming DeviceRequest message, for XmlSerializer to read. The root
 * carries identifying attributes and up to three optional children: Output with text lines for a
 * device, Input with a command, and PrivateData with card fields. TextLine and Command parse
 * themselves through IXmlSerializable, and their WriteXml throws NotSupportedException, so a
 * request holding either can be read but not written back. DeviceRequestEventArgs carries either a
 * parsed request or the exception raised while getting one.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

namespace EPlatby.Communication
{
	#region Request Contract

    /// <summary>
    /// The empty namespace means the root element is matched without any xmlns, in line with the
    /// empty default namespace that Helper passes to XmlSerializer.
    /// </summary>
    [XmlRoot("DeviceRequest", Namespace="", IsNullable=false)]
    public class DeviceRequest
    {
        
        /// <summary>
        /// Classifies channels in which request was performed.
        /// </summary>
        [XmlAttributeAttribute()]
        public DeviceRequestTypeEnum RequestType
        {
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
        ///Sequentional number of message iniside of request. Provides proper order of messages in response.
        /// </summary>
        [XmlAttributeAttribute()]
        public string SequenceID
        {
            get;
            set;
        }

        /// <summary>
        ///Transaction reference number. Transaction key for restart after S-FIS-SERVICE SW Fail.
        /// </summary>
        [XmlAttributeAttribute()]
        public string ReferenceNumber
        {
            get;
            set;
        }
        /// <summary>
        /// Optional child element; it stays null when the XML has no Output element.
        /// </summary>
        [XmlElement()]
        public DeviceRequestOutput Output
        {
            get;
            set;
        }

        /// <summary>
        /// Optional; null when there is no Input element.
        /// </summary>
        [XmlElement()]
        public DeviceRequestInput Input
        {
            get;
            set;
        }
        
		/// <summary>
		/// Optional; null when there is no PrivateData element.
		/// </summary>
		[XmlElement()]
        public DeviceRequestPrivateData PrivateData
        {
            get;
            set;
        }
    }

    #region Existing Source
    /// <remarks/>
    [XmlRoot("Output", Namespace="", IsNullable=false)]
    public class DeviceRequestOutput
    {
        [XmlAttributeAttribute()]
        public DeviceRequestOutputOutDeviceTargetEnum OutDeviceTarget
        {
            get;
            set;
        }

        /// <summary>
        /// A flag to get device status immediatelly in case 
        /// a device is busy with launch long operation 
        /// that was started with another request session. 
        /// Optional, false by default.
        /// If false then request service should check status
        /// of device and return syncronously response from
        /// error device status for current session
        /// with specific error code. Otherwise it 
        /// should return synchronously response from 
        /// error device status for current session.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Immediate
        {
            get;
            set;
        }

        /// <summary>
        /// XmlElement on an array maps each repeated TextLine element directly under Output to one
        /// entry, with no wrapping element; each entry is built by TextLine's own ReadXml.
        /// </summary>
        [XmlElement()]
        public DeviceRequestOutputTextLine[] TextLine
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Because this type implements IXmlSerializable, XmlSerializer ignores the attribute markings
    /// on its properties and calls ReadXml instead; the markings only record the expected XML
    /// layout.
    /// </summary>
    [XmlRoot("TextLine", Namespace="", IsNullable=false)]
    public class DeviceRequestOutputTextLine : IXmlSerializable
	{
        [XmlAttributeAttribute()]
        public string CharStyle1
        {
            get;
            set;
        }
        [XmlAttributeAttribute()]
        public string CharStyle2
        {
            get;
            set;
        }
        [XmlAttributeAttribute()]
        public string CharStyle3
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable so that a missing attribute stays distinct from an explicit false.
        /// </summary>
        [XmlAttribute()]
        public bool? Erase
        {
            get;
            set;
        }
        [XmlAttributeAttribute()]
        public string TimeOut
        {
            get;
            set;
        }
        [XmlAttributeAttribute()]
        public string Height
        {
            get;
            set;
        }
        [XmlAttributeAttribute()]
        public string Width
        {
            get;
            set;
        }
        [XmlAttributeAttribute()]
        public string Color
        {
            get;
            set;
        }
        [XmlAttributeAttribute()]
        public string Cursor
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable; stays null when the MenuItem attribute is absent or blank.
        /// </summary>
        [XmlAttributeAttribute()]
        public int? MenuItem
        {
            get;
            set;
        }
        [XmlAttributeAttribute()]
        public bool? PaperCut
        {
            get;
            set;
        }

        /// <summary>
        /// The text content of the TextLine element.
        /// </summary>
        [XmlText()]
        public string Value
        {
            get;
            set;
        }

        #region IXmlSerializable members

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            // No schema is supplied; returning null is the usual IXmlSerializable convention.
            return null;
        }
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // MoveToContent skips whitespace, comments and processing instructions, so the reader
            // must then stand on the TextLine start tag.
            XmlNodeType nodeType = reader.MoveToContent();

            if (nodeType != XmlNodeType.Element)
            {
                throw new System.IO.InvalidDataException(
                String.Format("Invalid start node type '{0}', name '{1}'.", nodeType, reader.LocalName)

                );
            }

            // Every property is reset first, so a reused instance keeps no values from an earlier
            // read when an attribute is missing.
            this.CharStyle1 = null;
            this.CharStyle2 = null;
            this.CharStyle3 = null;
            this.Erase = null;
            this.TimeOut = null;
            this.Height = null;
            this.Width = null;
            this.Color = null;
            this.Cursor = null;
            this.MenuItem = null;
            this.PaperCut = null;
            this.Value = null;

            // Read attributes first.
            string attributeValue = reader.GetAttribute("CharStyle1");
            this.CharStyle1 = attributeValue;
            attributeValue = reader.GetAttribute("CharStyle2");
            this.CharStyle2 = attributeValue;
            attributeValue = reader.GetAttribute("CharStyle3");
            this.CharStyle3 = attributeValue;
            attributeValue = reader.GetAttribute("Erase");
            // A blank or missing attribute leaves Erase null; XmlConvert accepts only "true",
            // "false", "1" or "0" and throws FormatException on other text.
            if (!String.IsNullOrWhiteSpace(attributeValue))
            {
                this.Erase = XmlConvert.ToBoolean(attributeValue);
            }
            attributeValue = reader.GetAttribute("TimeOut");
            this.TimeOut = attributeValue;
            attributeValue = reader.GetAttribute("Height");
            this.Height = attributeValue;
            attributeValue = reader.GetAttribute("Width");
            this.Width = attributeValue;
            attributeValue = reader.GetAttribute("Color");
            this.Color = attributeValue;
            attributeValue = reader.GetAttribute("Cursor");
            this.Cursor = attributeValue;
            attributeValue = reader.GetAttribute("MenuItem");
            if (!String.IsNullOrWhiteSpace(attributeValue))
            {
                // Non-numeric text throws FormatException, and a value outside the Int32 range
                // throws OverflowException.
                this.MenuItem = XmlConvert.ToInt32(attributeValue);
            }
            attributeValue = reader.GetAttribute("PaperCut");
            if (!String.IsNullOrWhiteSpace(attributeValue))
            {
                this.PaperCut = XmlConvert.ToBoolean(attributeValue);
            }

            // Read value now.
            this.Value = reader.ReadElementContentAsString();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Writing is not supported, so serializing a request that holds a TextLine fails here.
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlRootAttribute("Input", Namespace = "", IsNullable = false)]
    public class DeviceRequestInput
    {
        /// <summary>
        /// Enum read from the attribute by member name.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DeviceRequestInputInDeviceTargetEnum InDeviceTarget
        {
            get;
            set;
        }

        /// <summary>
        /// Parsed by DeviceRequestInputCommand's own ReadXml.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DeviceRequestInputCommand Command
        {
            get;
            set;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlRootAttribute("Command", Namespace = "", IsNullable = false)]
    public class DeviceRequestInputCommand : System.Xml.Serialization.IXmlSerializable
    {
        /// <summary>
        /// Nullable; stays null when the attribute is absent or blank.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int? Timeout
        {
            get;
            set;
        }

        /// <summary>
        /// The element text holds the command name, parsed to this enum in ReadXml.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public DeviceRequestInputCommandEnum Value
        {
            get;
            set;
        }

        #region IXmlSerializable members

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Same start check as in TextLine: the reader must rest on the Command start tag.
            XmlNodeType nodeType = reader.MoveToContent();

            if (nodeType != XmlNodeType.Element)
            {
                throw new System.IO.InvalidDataException(
                    String.Format("Invalid start node type '{0}', name '{1}'.", nodeType, reader.LocalName)

                );
            }

            this.Timeout = null;
            // A provisional value; it is always replaced by the parsed command, or the method
            // throws.
            this.Value = DeviceRequestInputCommandEnum.GetMenu;

            // Read attributes first.
            string attributeValue = reader.GetAttribute("Timeout");
            if (!String.IsNullOrWhiteSpace(attributeValue))
            {
                // Throws FormatException or OverflowException on text that is not a valid Int32.
                this.Timeout = XmlConvert.ToInt32(attributeValue);
            }

            // Read value now.
            string value = reader.ReadElementContentAsString();
            // Enum.Parse is case-sensitive here and throws ArgumentException on empty or unknown
            // text; a purely numeric string such as "7" is accepted even when no member has that
            // value.
            this.Value = (DeviceRequestInputCommandEnum)Enum.Parse(typeof(DeviceRequestInputCommandEnum), value);
        }

        void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            // As with TextLine, only reading is supported.
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Each child element is read as a plain string and is null when absent.
    /// </summary>
    [XmlRoot("PrivateData", Namespace = "", IsNullable = false)]
    public class DeviceRequestPrivateData
    {
        [XmlElement()]
        public string CardCurcuit
        {
            get;
            set;
        }

        [XmlElement]
        public string CardCurcuitCode
        {
            get;
            set;
        }
        [XmlElement()]
        public string EventType
        {
            get;
            set;
        }
    }
    #endregion
    /// <summary>
    /// Each constructor sets exactly one of Request or Exception and leaves the other null, so a
    /// handler tells success from failure by which property is set.
    /// </summary>
    internal class DeviceRequestEventArgs : EventArgs
    {
        public DeviceRequest Request
        {
            get;
            private set;
        }
        public Exception Exception
        {
            get;
            private set;
        }

        /// <summary>
        /// Rejects null so that a request-carrying instance always has a Request.
        /// </summary>
        public DeviceRequestEventArgs(DeviceRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            this.Request = request;
        }

        /// <summary>
        /// Rejects null so that a failure-carrying instance always has an Exception.
        /// </summary>
        public DeviceRequestEventArgs(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            this.Exception = exception;
        }
    }
	#endregion

}
