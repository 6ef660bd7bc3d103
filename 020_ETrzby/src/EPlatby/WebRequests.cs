/*
 * Defines the XML-serializable messages exchanged with a card payment terminal layer: a print
 * request built line by line, a card payment request, and reconciliation and card payment
 * responses. Each class creates an XmlPersistor bound to itself to convert to and from XML, and
 * ToXml turns off the XML declaration first. The two responses wrap an internal service response
 * and expose its fields through null-propagating properties. They also take over their own XML
 * form through IXmlSerializable, storing only the terminal's raw message in an OriginalData
 * element and rebuilding the service response from that element when read back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;

namespace EPlatby
{
    /// <summary>
    /// A print job is an ordered list of text lines that serializes as an Output element holding
    /// one TextLine element per line.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class PrintRequest : IPrintRequest
    {
        /// <summary>
        /// A null line is stored as an empty string, so each TextLine always has a non-null Value
        /// and still takes its place in the output order.
        /// </summary>
        public void AddTextLine(string line)
        {
            _lines.Add(new TextLine { Value = line ?? "" });
        }

        /// <summary>
        /// The list is created once and never replaced, so Lines returns the same instance every
        /// time.
        /// </summary>
        private List<TextLine> _lines = new List<TextLine>();

        /// <summary>
        /// Lines has no setter; XmlSerializer fills a get-only List property by adding items to the
        /// existing list.
        /// </summary>
        [XmlArray("Output")]
        public List<TextLine> Lines
        {
            get
            {
                return _lines;
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only input is rejected before the persistor is used.
        /// </summary>
        public void FillFromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException(nameof(xml));

            this.GetXmlPersistor().FromXml(xml);
        }

        /// <summary>
        /// The declaration is omitted on the persistor before ToXml is called, so the setting only
        /// affects this call's persistor.
        /// </summary>
        public string ToXml()
        {
            IXmlPersist xmlPersist = this.GetXmlPersistor();
            xmlPersist.OmitXmlDeclaration = true;
            return xmlPersist.ToXml();
        }

        public IXmlPersist GetXmlPersistor()
        {
            return new XmlPersistor<PrintRequest>(this);
        }
    }

    /// <summary>
    /// XmlText makes Value the element's text content, so the line "Hello" serializes as a TextLine
    /// element containing just Hello.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class TextLine
    {
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// TotalAmount is held as a decimal for serialization, while the interface exchanges it as a
    /// culture-invariant string.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class CardPaymentRequest : ICardPaymentRequest
    {
        [XmlElement]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// XmlConvert always uses a period and no group separators, so 123.45m reads as "123.45"
        /// and setting "123.45" stores 123.45m; a string such as "123,45" makes XmlConvert throw a
        /// FormatException.
        /// </summary>
        string ICardPaymentRequest.TotalAmount
        {
            get
            {
                return System.Xml.XmlConvert.ToString(this.TotalAmount);
            }

            set
            {
                // Null, empty or whitespace-only text is rejected with ArgumentNullException
                // before any parsing.
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentNullException(nameof(value));

                this.TotalAmount = System.Xml.XmlConvert.ToDecimal(value);
            }
        }

        [XmlElement]
        public string Currency { get; set; }

        [XmlElement]
        public string InvoiceNumber { get; set; }

        [XmlElement]
        public string VariableSymbol { get; set; }

        [XmlElement]
        public string ClerkID { get; set; }

        [XmlElement]
        public string RequestID { get; set; }

        public void FillFromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException(nameof(xml));

            this.GetXmlPersistor().FromXml(xml);
        }

        public string ToXml()
        {
            IXmlPersist xmlPersist = this.GetXmlPersistor();
            xmlPersist.OmitXmlDeclaration = true;
            return xmlPersist.ToXml();
        }

        public IXmlPersist GetXmlPersistor()
        {
            return new XmlPersistor<CardPaymentRequest>(this);
        }
    }

    /// <summary>
    /// Wraps a reconciliation service response; all public data comes from InnerResponse, which is
    /// null after the parameterless constructor until ReadXml or FillFromXml fills it.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ReconciliationResponse : IReconciliationResponse, IXmlSerializable
    {
        public ReconciliationResponse() { }

        /// <summary>
        /// The internal constructor requires a response, so wrappers built inside the assembly
        /// always have data.
        /// </summary>
        internal ReconciliationResponse(Communication.ServiceResponse resp)
        {
            if (resp == null)
                throw new ArgumentNullException(nameof(resp));

            this.InnerResponse = resp;
        }

        internal Communication.ServiceResponse InnerResponse { get; private set; }

        /// <summary>
        /// False whenever InnerResponse is null or its request type is anything but the closure
        /// variant.
        /// </summary>
        public bool WithClosure => this.InnerResponse?.RequestType == Communication.ServiceRequestTypeEnum.ReconciliationWithClosure;

        public string TerminalID => this.InnerResponse?.Terminal?.TerminalID;

        public string STAN => this.InnerResponse?.Terminal?.STAN;

        public DateTime? TimeStamp => this.InnerResponse?.Tender?.Authorisation?.TimeStamp;

        /// <summary>
        /// A missing timestamp is reported as DateTime.FromOADate(0), the OLE Automation zero date,
        /// because the interface type is not nullable.
        /// </summary>
        DateTime IReconciliationResponse.TimeStamp
        {
            get
            {
                return this.TimeStamp ?? DateTime.FromOADate(0);
            }
        }

        internal string ResponseCode => this.InnerResponse?.Tender?.Authorisation?.ResponseCode;

        internal string WorkstationID => this.InnerResponse?.WorkstationID;

        public byte[] EFTPOSResponseBytes => this.InnerResponse?.OriginalData;

        public string EFTPOSResponseXml => this.InnerResponse?.OriginalXML;

        public void FillFromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException(nameof(xml));

            this.GetXmlPersistor().FromXml(xml);
        }

        public string ToXml()
        {
            IXmlPersist xmlPersist = this.GetXmlPersistor();
            xmlPersist.OmitXmlDeclaration = true;
            return xmlPersist.ToXml();
        }

        public IXmlPersist GetXmlPersistor()
        {
            return new XmlPersistor<ReconciliationResponse>(this);
        }


        #region IXmlSerializable

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Writes nothing at all when InnerResponse is null, and only the fixed type attribute when
        /// the raw bytes are null, so ReadXml would reject such output.
        /// </summary>
        void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            if (this.InnerResponse != null)
            {
                writer.WriteAttributeString("type", "AEVI");

                if (this.InnerResponse.OriginalData != null)
                {
                    writer.WriteStartElement("OriginalData");
                    // The converted string is discarded here; the call is made only to learn which
                    // encoding the raw bytes use, whose web name goes into the encoding attribute.
                    Communication.Helper.ConvertBytesToString(this.InnerResponse.OriginalData, out System.Text.Encoding encoding);
                    writer.WriteAttributeString("encoding", encoding.WebName);

                    // The response's XML text is written as CDATA so its markup survives unescaped
                    // inside OriginalData.
                    writer.WriteCData(this.InnerResponse.OriginalXML);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Reads the root element, looks for an OriginalData child among its children, and rebuilds
        /// InnerResponse from it; other children are skipped.
        /// </summary>
        void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            System.Xml.XmlNodeType nodeType = reader.MoveToContent();
            if (nodeType != System.Xml.XmlNodeType.Element)
                throw new System.IO.InvalidDataException($"Invalid start node type '{nodeType}', name '{reader.LocalName}'.");

            // Emptiness and depth must be captured before ReadStartElement moves the reader off
            // the root element.
            bool isEmpty = reader.IsEmptyElement;
            int depth = reader.Depth;
            bool hasOriginalData = false;

            reader.ReadStartElement();
            if (!isEmpty)
            {
                // ReadElementContentAsString and Skip both leave the reader on the node after the
                // element, so Read is called only when the current node is not an element; the
                // loop stops on the root's end tag, which sits at the start depth.
                while (reader.Depth > depth && (reader.NodeType == System.Xml.XmlNodeType.Element || reader.Read()))
                {
                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (reader.LocalName == "OriginalData")
                        {
                            string encodingAttr = reader.GetAttribute("encoding");
                            System.Text.Encoding encoding = string.IsNullOrWhiteSpace(encodingAttr) ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(encodingAttr);
                            // When the element has no encoding attribute, UTF-8 is used; the text
                            // is turned back into bytes with that encoding before deserializing,
                            // so the attribute must match the encoding the writer reported.
                            string data = reader.ReadElementContentAsString();
                            Communication.ServiceResponse serviceResp = Communication.Helper.DeserializeMessage<Communication.ServiceResponse>(encoding.GetBytes(data));
                            // If several OriginalData elements appear, each replaces the previous
                            // one and the last one wins.
                            this.InnerResponse = serviceResp;
                            hasOriginalData = true;
                        }
                        else
                        {
                            reader.Skip();
                        }
                    }
                }
                // Consumes the root's end tag so the reader is left after this element for any
                // enclosing serializer.
                nodeType = reader.MoveToContent();
                if (nodeType == System.Xml.XmlNodeType.EndElement)
                    reader.ReadEndElement();
            }

            // An empty root or one with no OriginalData child ends in InvalidDataException.
            if (!hasOriginalData)
                throw new System.IO.InvalidDataException("Required element OriginalData was not found.");
        }

        #endregion
    }

    /// <summary>
    /// Wraps a card service response in the same way as the reconciliation wrapper, adding amount,
    /// currency, refund and card fields, and masks card expiry dates when writing XML.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class CardPaymentResponse : ICardPaymentResponse, IXmlSerializable
    {
        public CardPaymentResponse() { }

        internal CardPaymentResponse(Communication.CardServiceResponse resp)
        {
            if (resp == null)
                throw new ArgumentNullException(nameof(resp));

            this.InnerResponse = resp;
        }

        internal Communication.CardServiceResponse InnerResponse { get; private set; }

        public string TerminalID => this.InnerResponse?.Terminal?.TerminalID;

        public string STAN => this.InnerResponse?.Terminal?.STAN;

        public DateTime? TimeStamp => this.InnerResponse?.Tender?.Authorisation?.TimeStamp;

        DateTime ICardPaymentResponse.TimeStamp
        {
            get
            {
                return this.TimeStamp ?? DateTime.FromOADate(0);
            }
        }

        public decimal? TotalAmount => this.InnerResponse?.Tender?.TotalAmount?.Value;

        string ICardPaymentResponse.TotalAmount
        {
            get
            {
                // Returns null rather than a zero string when the amount is missing, otherwise the
                // culture-invariant text, for example "99.90" for 99.90m.
                return this.TotalAmount == null ? null : System.Xml.XmlConvert.ToString((decimal)this.TotalAmount);
            }
        }

        internal decimal? PaymentAmount => this.InnerResponse?.Tender?.TotalAmount?.PaymentAmount;

        public string Currency => this.InnerResponse?.Tender?.TotalAmount?.Currency;

        /// <summary>
        /// A null request type counts as the enum's default value through GetValueOrDefault, so it
        /// is a refund only if that default is PaymentRefund.
        /// </summary>
        public bool IsPaymentRefund => this.InnerResponse != null && this.InnerResponse.RequestType.GetValueOrDefault() == Communication.CardServiceRequestTypeEnum.PaymentRefund;

        internal string CardPAN => this.InnerResponse?.Tender?.Authorisation?.CardPAN;

        internal string ExpiryDate => this.InnerResponse?.Tender?.Authorisation?.ExpiryDate;

        internal string ApprovalCode => this.InnerResponse?.Tender?.Authorisation?.ApprovalCode;

        internal string CardCircuit => this.InnerResponse?.Tender?.Authorisation?.CardCircuit;

        internal string ResponseCode => this.InnerResponse?.Tender?.Authorisation?.ResponseCode;

        internal string WorkstationID => this.InnerResponse?.WorkstationID;

        public byte[] EFTPOSResponseBytes => this.InnerResponse?.OriginalData;

        public string EFTPOSResponseXml => this.InnerResponse?.OriginalXML;

        public void FillFromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException(nameof(xml));

            this.GetXmlPersistor().FromXml(xml);
        }

        public string ToXml()
        {
            IXmlPersist xmlPersist = this.GetXmlPersistor();
            xmlPersist.OmitXmlDeclaration = true;
            return xmlPersist.ToXml();
        }

        public IXmlPersist GetXmlPersistor()
        {
            return new XmlPersistor<CardPaymentResponse>(this);
        }

        /// <summary>
        /// Conceals the card expiration date in the response XML.
        /// </summary>
        /// <remarks>
        /// The value of every ExpiryDate attribute is masked as asterisks.</remarks>
        internal static string HideExpiryDateAttribute(string xml)
        {
            // Empty input throws ArgumentNullException as well as null.
            if (string.IsNullOrEmpty(xml))
                throw new ArgumentNullException(nameof(xml));

            // The pattern ignores case and allows whitespace around the equals sign; every match
            // is replaced, so each ExpiryDate attribute in the text is masked.
            xml = System.Text.RegularExpressions.Regex.Replace(xml, "(?i)ExpiryDate\\s*=\\s*\"(?<date>[^\"]*)\"", match =>
            {
                System.Text.RegularExpressions.Group group = match.Groups["date"];
                // Group.Index is measured from the start of the whole string, so match.Index is
                // subtracted to work inside match.Value; for <A ExpiryDate="2512"/> the match
                // starts at 3 and the group at 15 with length 4, giving the prefix ExpiryDate="
                // (12 characters), then ****, then the closing quote from offset 16.
                return checked(match.Value.Substring(0, group.Index - match.Index) + new string('*', group.Length) + match.Value.Substring(group.Index - match.Index + group.Length));
            });

            return xml;
        }

        #region IXmlSerializable

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            if (this.InnerResponse != null)
            {
                writer.WriteAttributeString("type", "AEVI");

                if (this.InnerResponse.OriginalData != null)
                {
                    writer.WriteStartElement("OriginalData");
                    string originalData = Communication.Helper.ConvertBytesToString(this.InnerResponse.OriginalData, out System.Text.Encoding encoding);
                    // The expiry date is masked before writing, so the stored XML never carries it
                    // and a response read back from it holds only asterisks there.
                    originalData = HideExpiryDateAttribute(originalData);
                    writer.WriteAttributeString("encoding", encoding.WebName);
                    writer.WriteCData(originalData);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Follows the same reading steps as the reconciliation wrapper but deserializes a card
        /// service response.
        /// </summary>
        void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            System.Xml.XmlNodeType nodeType = reader.MoveToContent();
            if (nodeType != System.Xml.XmlNodeType.Element)
                throw new System.IO.InvalidDataException($"Invalid start node type '{nodeType}', name '{reader.LocalName}'.");

            bool isEmpty = reader.IsEmptyElement;
            int depth = reader.Depth;
            bool hasOriginalData = false;

            reader.ReadStartElement();
            if (!isEmpty)
            {
                // The loop stops on the root's end tag at the start depth, and Read is called only
                // for non-element nodes because reading or skipping an element already moves past
                // it.
                while (reader.Depth > depth && (reader.NodeType == System.Xml.XmlNodeType.Element || reader.Read()))
                {
                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (reader.LocalName == "OriginalData")
                        {
                            string encodingAttr = reader.GetAttribute("encoding");
                            System.Text.Encoding encoding = string.IsNullOrWhiteSpace(encodingAttr) ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(encodingAttr);
                            string data = reader.ReadElementContentAsString();
                            Communication.CardServiceResponse serviceResp = Communication.Helper.DeserializeMessage<Communication.CardServiceResponse>(encoding.GetBytes(data));
                            this.InnerResponse = serviceResp;
                            hasOriginalData = true;
                        }
                        else
                        {
                            reader.Skip();
                        }
                    }
                }
                nodeType = reader.MoveToContent();
                if (nodeType == System.Xml.XmlNodeType.EndElement)
                    reader.ReadEndElement();
            }

            // As with reconciliation, XML without OriginalData is rejected rather than leaving
            // InnerResponse null.
            if (!hasOriginalData)
                throw new System.IO.InvalidDataException("Required element OriginalData was not found.");
        }

        #endregion
    }
}
