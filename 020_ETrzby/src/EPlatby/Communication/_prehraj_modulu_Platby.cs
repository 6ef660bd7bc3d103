namespace EPlatby.Communication
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Xml;
  using System.Xml.Schema;
  using System.Xml.Serialization;

  /*
      http://www.terminalgroup.com.au
      EFTPOS Gateway Service Specification
      Document revision date 02/06/2022
      Issue 3.4

      LINKS
      https://terminalgroup.atlassian.net/wiki/spaces/eftpos/pages/121635234/EP5A
      https://terminalgroup.atlassian.net/wiki/spaces/eftpos/pages/121635266/EP5A+XML+structures
      http://www.terminalgroup.com.au/public/Gateway_EFTPOS_Service_Spec_v3.2.8.pdf
      https://terminalgroup.atlassian.net/wiki/spaces/eftpos/pages/39567332/End+user+error+messages+appendix+EP5A
      https://terminalgroup.atlassian.net/wiki/spaces/eftpos/pages/121636426/EP5A+Card+circuits
  */

  /// <summary>
  /// Represents root "CardServiceRequest" element of Terminal Group spec.
  /// </summary>
  [Serializable]
  [XmlRoot("CardServiceRequest", Namespace = "", IsNullable = false)]
  public class CardServiceRequest : IXmlSerializable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CardServiceRequest"/> class.
    /// </summary>
    public CardServiceRequest()
    {
      RequestType           = CardServiceRequestTypeEnum.CardPayment;
      POSData               = new CardServiceRequestPOSData();
    }

    #region IXmlSerializable implementation

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      throw new NotImplementedException();
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      writer.WriteAttributeString("RequestType", RequestType.ToString());
      if (ApplicationSender != null)
        writer.WriteAttributeString("ApplicationSender", ApplicationSender);
      writer.WriteAttributeString("WorkstationID", WorkstationID ?? string.Empty);
      writer.WriteAttributeString("RequestID", RequestID ?? string.Empty);
      if (ReferenceNumber != null)
        writer.WriteAttributeString("ReferenceNumber", ReferenceNumber);

      Helper.XmlSerializeObjectToWriter(POSData, writer);

      if (OriginalTransaction != null)
        Helper.XmlSerializeObjectToWriter(OriginalTransaction, writer);
      if (TotalAmount != null)
        Helper.XmlSerializeObjectToWriter(TotalAmount, writer);
      if (CashbackAmount != null)
        writer.WriteElementString("CashbackAmount", Helper.XmlFormatDecimal(CashbackAmount.Value));
      if ((SaleItems != null) && (SaleItems.Length > 0))
      {
        foreach (CardServiceRequestSaleItem saleItem in SaleItems)
        {
          Helper.XmlSerializeObjectToWriter(saleItem, writer);
        }
      }
      if (PrivateData != null)
        Helper.XmlSerializeObjectToWriter(PrivateData, writer);
      if (CardValue != null)
        Helper.XmlSerializeObjectToWriter(CardValue, writer);
      if (Output != null)
        Helper.XmlSerializeObjectToWriter(Output, writer);
    }

    #endregion

    /// <summary>
    /// Gets or sets the type of the request.
    /// </summary>
    /// <value>The type of the request.</value>
    [XmlAttribute]
    public CardServiceRequestTypeEnum RequestType { get; set; }

    /// <summary>
    /// Gets or sets the name and version of the EFTPOS application.
    /// </summary>
    /// <value>The name of the application sender.</value>
    [XmlAttribute]
    public string ApplicationSender { get; set; }

    /// <summary>
    /// Gets or sets the point of sale identifier.
    /// </summary>
    /// <value>The workstation ID.</value>
    [XmlAttribute]
    public string WorkstationID { get; set; }

    /// <summary>
    /// Gets or sets the EFTPOS request identifier.
    /// </summary>
    /// <value>The request ID.</value>
    [XmlAttribute]
    public string RequestID { get; set; }

    /// <summary>
    /// Gets or sets the application provided reference number.
    /// </summary>
    /// <value>The reference number.</value>
    [XmlAttribute]
    public string ReferenceNumber { get; set; }

    /// <summary>
    /// Gets or sets the gateway request instructions.
    /// </summary>
    /// <value>The POS data.</value>
    [XmlElement]
    public CardServiceRequestPOSData POSData { get; set; }

    /// <summary>
    /// Gets or sets the original transaction stan and terminal ID from an original completion response.
    /// The OriginalTransaction element is mandatory for any EFTPOS Request to terminals when executing
    /// Completion transaction, Refund transaction and any other transactions that reference original transactions.
    /// </summary>
    /// <value>The original transaction.</value>
    [XmlElement]
    public CardServiceRequestOriginalTransaction OriginalTransaction { get; set; }

    /// <summary>
    /// Gets or sets the total transaction amount. Supplied in dollars.cents. ie 100.00 for one hundred dollars.
    /// </summary>
    /// <value>The total amount.</value>
    [XmlElement]
    public CardServiceRequestTotalAmount TotalAmount { get; set; }

    /// <summary>
    /// Gets or sets the cashback amount in dollars.cents. ie 100.00 for one hundred dollars.
    /// </summary>
    /// <value>The cashback amount.</value>
    [XmlElement]
    public decimal? CashbackAmount { get; set; }

    /// <summary>
    /// Gets or sets the sale items.
    /// </summary>
    /// <value>The sale items.</value>
    [XmlElement]
    public CardServiceRequestSaleItem[] SaleItems { get; set; }

    /// <summary>
    /// Gets or sets the private data.
    /// </summary>
    /// <value>The private data.</value>
    [XmlElement]
    public CardServiceRequestPrivateData PrivateData { get; set; }

    /// <summary>
    /// Gets or sets the card value.
    /// </summary>
    /// <value>The card value.</value>
    [XmlElement]
    public CardServiceRequestCardValue CardValue { get; set; }

    /// <summary>
    /// Gets or sets the output.
    /// </summary>
    /// <value>The output.</value>
    [XmlElement]
    public CardServiceRequestOutput Output { get; set; }
  }

  /// <summary>
  /// POS data.
  /// </summary>
  [Serializable]
  [XmlRoot("POSData", Namespace = "", IsNullable = false)]
  public class CardServiceRequestPOSData : IXmlSerializable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CardServiceRequestPOSData"/> class.
    /// </summary>
    public CardServiceRequestPOSData()
    {
      POSTimeStamp = DateTime.Now;
    }

    #region IXmlSerializable implementation

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      throw new NotImplementedException();
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      writer.WriteElementString("POSTimeStamp", XmlConvert.ToString(POSTimeStamp, "yyyy-MM-ddTHH:mm:ss"));
      if (ClerkID != null)
        writer.WriteElementString("ClerkID", ClerkID);
      if (TransactionNumber != null)
        writer.WriteElementString("TransactionNumber", TransactionNumber);
    }

    #endregion

    /// <summary>
    /// Gets or sets the POS time stamp.
    /// </summary>
    /// <value>The POS time stamp with format "yyyy-MM-ddTHH:mm:ss".</value>
    [XmlElement]
    public DateTime POSTimeStamp { get; set; }

    /// <summary>
    /// Gets or sets the clerk ID.
    /// </summary>
    /// <value>The clerk ID.</value>
    [XmlElement]
    public string ClerkID { get; set; }

    /// <summary>
    /// Gets or sets the point of sale transaction number.
    /// </summary>
    /// <value>The transaction number.</value>
    [XmlElement]
    public string TransactionNumber { get; set; }
  }

  /// <summary>
  /// Original transaction response data which is required to complete or cancel an original transaction.
  /// </summary>
  [Serializable]
  [XmlRoot("OriginalTransaction", Namespace = "", IsNullable = false)]
  public class CardServiceRequestOriginalTransaction
  {
    /// <summary>
    /// Gets or sets the terminal ID provided in the original response.
    /// </summary>
    /// <value>The terminal ID.</value>
    [XmlAttribute]
    public string TerminalID { get; set; }

    /// <summary>
    /// Gets or sets the terminal batch provided in the original response.
    /// </summary>
    /// <value>The terminal batch.</value>
    [XmlAttribute]
    public string TerminalBatch { get; set; }

    /// <summary>
    /// Gets or sets the systems trace audit number provided in the original response.
    /// </summary>
    /// <value>The STAN.</value>
    [XmlAttribute]
    public string STAN { get; set; }

    /// <summary>
    /// Gets or sets the original transaction timestamp.
    /// </summary>
    /// <value>The time stamp.</value>
    [XmlAttribute]
    public string TimeStamp { get; set; }

    /// <summary>
    /// Gets or sets the Australian EFT approval number of the original transaction.
    /// </summary>
    /// <value>The approval code.</value>
    [XmlAttribute]
    public string ApprovalCode { get; set; }

    /// <summary>
    /// Gets or sets the financial settlement transaction ID provided in the original response when available.
    /// </summary>
    /// <value>The transaction ID.</value>
    [XmlAttribute]
    public string TransactionID { get; set; }

    /// <summary>
    /// Gets or sets the original transaction terminal internal identifier. This data item is used exclusively by the Westpac terminal.
    /// The InternalID data element is concatenated by the EFT API to the transaction reference number.
    /// </summary>
    /// <value>The internal ID.</value>
    [XmlAttribute]
    public string InternalID { get; set; }
  }

  /// <summary>
  /// Transaction amount including cash out.
  /// Supplied in dollars.cents. ie 100.00 for one hundred dollars.
  /// A negative amount or value zero is not valid. A maximum value maybe imposed or refused by the financial institution.
  /// Passing a decimal point is optional.
  /// Rounding is performed by the gateway ie: 123.45 is the same amount as 1.2345 and 123.45 is the same amount as 123.454.
  /// The element is mandatory for refund, payment and pre-authorisation EFTPOS Requests.
  /// </summary>
  [Serializable]
  [XmlRoot("TotalAmount", Namespace = "", IsNullable = false)]
  public class CardServiceRequestTotalAmount : IXmlSerializable
  {
    /// <summary>
    /// Gets or sets the ISO country index (NZ).
    /// </summary>
    /// <value>The currency.</value>
    [XmlAttribute]
    public string Currency { get; set; }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    [XmlText]
    public decimal Value { get; set; }

    #region IXmlSerializable implementation

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      throw new NotImplementedException();
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      if (this.Currency != null)
        writer.WriteAttributeString("Currency", this.Currency);
      writer.WriteValue(Helper.XmlFormatDecimal(this.Value));
    }

    #endregion
  }

  /// <summary>
  /// The EFTPOS Gateway Service supports up to 99 sale items.
  /// </summary>
  [Serializable]
  [XmlRoot("SaleItem", Namespace = "", IsNullable = false)]
  public class CardServiceRequestSaleItem
  {
    /// <summary>
    /// Gets or sets the customer reference.
    /// </summary>
    /// <value>The item ID.</value>
    [XmlAttribute]
    public string ItemID { get; set; }

    /// <summary>
    /// Gets or sets the product code. Freeform for laundromat.
    /// Numeric SKU code of up to 12 digits for retail, mandatory for QSR.
    /// </summary>
    /// <value>The product code.</value>
    [XmlElement]
    public string ProductCode { get; set; }

    /// <summary>
    /// Gets or sets the unit price of the product. Mandatory for retail and QSR.
    /// </summary>
    /// <value>The unit price.</value>
    [XmlElement]
    public string UnitPrice { get; set; }

    /// <summary>
    /// Gets or sets the quantity of product purchased.
    /// Decimal as a loose weight may be used.
    /// Mandatory for QSR if reflected in the printed customer receipt. 
    /// Numeric up to 02 digit decimal places maximum. 
    /// Can include up to a maximum of 02 digit decimal place and is rounded to the nearest 01.
    /// </summary>
    /// <value>The quantity.</value>
    [XmlElement]
    public string Quantity { get; set; }

    /// <summary>
    /// Gets or sets the unit of measure for the quantity value. Litres, Kg, Carton, Packet, etc Mandatory for QSR.
    /// </summary>
    /// <value>The unit measure.</value>
    [XmlElement]
    public string UnitMeasure { get; set; }
  }

  /// <summary>
  /// Private data
  /// </summary>
  [Serializable]
  [XmlRoot("PrivateData", Namespace = "", IsNullable = false)]
  public class CardServiceRequestPrivateData
  {
    /// <summary>
    /// Gets or sets the action code.
    /// </summary>
    /// <value>The action code.</value>
    [XmlAttribute]
    public string ActionCode { get; set; }

    /// <summary>
    /// Gets or sets the APDU command for Fit2Pay EMV terminal. Example:
    /// 
    /// &lt;PrivateData ActionCode="Execute"&gt;
    /// &lt;DKP&gt;0C 06 80 00 04 78 00 00 00&lt;/DKP&gt; 
    /// &lt;/PrivateData&gt;
    /// </summary>
    /// <value>The DKP APDU.</value>
    [XmlElement]
    public string DKP { get; set; }

    /// <summary>
    /// Gets or sets the club card.
    /// </summary>
    /// <value>The club card.</value>
    [XmlElement]
    public string ClubCard { get; set; }

    /// <summary>
    /// Gets or sets the virtual identifier.
    /// </summary>
    /// <value>The virtual identifier.</value>
    [XmlElement]
    public string VirtualID { get; set; }

    /// <summary>
    /// Gets or sets the order code.
    /// </summary>
    /// <value>The order code.</value>
    [XmlElement]
    public string OrderCode { get; set; }
  }

  /// <summary>
  /// The card data provided by some payment methods. This data must not be stored.
  /// </summary>
  [Serializable]
  [XmlRoot("CardValue", Namespace = "", IsNullable = false)]
  public class CardServiceRequestCardValue
  {
    /// <summary>
    /// Gets or sets the track2.
    /// </summary>
    /// <value>The track2.</value>
    [XmlElement]
    public CardServiceRequestCardValueTrack2 Track2 { get; set; }

    /// <summary>
    /// Gets or sets the card circuit.
    /// </summary>
    /// <value>The card curcuit.</value>
    [XmlElement]
    public string CardCurcuit { get; set; }

    /// <summary>
    /// Gets or sets the raw instring data.
    /// </summary>
    /// <value>The instring.</value>
    [XmlElement]
    public string Instring { get; set; }
  }

  /// <summary>
  /// Card Track2.
  /// </summary>
  [Serializable]
  [XmlRoot("Track2", Namespace = "", IsNullable = false)]
  public class CardServiceRequestCardValueTrack2
  {
    /// <summary>
    /// Gets or sets the ASCII.
    /// </summary>
    /// <value>The ASCII.</value>
    [XmlElement]
    public string Ascii { get; set; }
  }

  /// <summary>
  /// Output
  /// </summary>
  [Serializable]
  [XmlRoot("Output", Namespace = "", IsNullable = false)]
  public class CardServiceRequestOutput
  {
    /// <summary>
    /// Gets or sets the out device target.
    /// </summary>
    /// <value>The out device target.</value>
    [XmlAttribute]
    public string OutDeviceTarget { get; set; }

    /// <summary>
    /// Gets or sets the text lines.
    /// </summary>
    /// <value>The text lines.</value>
    [XmlElement("TextLine")]
    public TextLine[] TextLines { get; set; }
  }

  /// <summary>
  /// Text line.
  /// </summary>
  [Serializable]
  [XmlRoot("TextLine", Namespace = "", IsNullable = false)]
  public class TextLine : IXmlSerializable
  {
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    [XmlText]
    public string Value { get; set; }

    #region IXmlSerializable implementation

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      throw new NotImplementedException();
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      if (this.Value != null)
      {
        int idxToCopy = 0;
        for (Match decimalPointMatch = Regex.Match(this.Value, @"\\\\|\\\((?<val>(\d+|x[0-9a-fA-F]+))\)"); decimalPointMatch.Success; decimalPointMatch = decimalPointMatch.NextMatch())
        {
          writer.WriteString(this.Value.Substring(idxToCopy, decimalPointMatch.Index - idxToCopy));

          if (decimalPointMatch.Value == @"\\")
            writer.WriteString(@"\");
          else
            writer.WriteRaw("&#" + decimalPointMatch.Result("${val}") + ";");

          idxToCopy = decimalPointMatch.Index + decimalPointMatch.Length;
        }
        writer.WriteString(this.Value.Substring(idxToCopy));
      }    
    }

    #endregion
  }

  /// <summary>
  /// Represents root "CardServiceResponse" element of Terminal Group spec.
  /// </summary>
  [Serializable]
  [XmlRoot("CardServiceResponse", Namespace = "", IsNullable = false)]
  public class CardServiceResponse
  {
    /// <summary>
    /// Gets or sets the type of the request.
    /// </summary>
    /// <value>The type of the request.</value>
    [XmlIgnore]
    public CardServiceRequestTypeEnum? RequestType { get; set; }

    /// <summary>
    /// Gets or sets the type of the serialized request.
    /// </summary>
    /// <value>The type of the serialized request.</value>
    [XmlAttribute("RequestType")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string Serialized_RequestType
    {
      get { return RequestType.HasValue ? ((CardServiceRequestTypeEnum)RequestType).ToString() : null; }
      set { RequestType = string.IsNullOrWhiteSpace(value) ? new CardServiceRequestTypeEnum?() : (CardServiceRequestTypeEnum)Enum.Parse(typeof(CardServiceRequestTypeEnum), value); }
    }

    /// <summary>
    /// Gets or sets the name and version of the EFTPOS application.
    /// </summary>
    /// <value>The name of the application sender.</value>
    [XmlAttribute]
    public string ApplicationSender { get; set; }

    /// <summary>
    /// Gets or sets the point of sale identifier.
    /// </summary>
    /// <value>The workstation ID.</value>
    [XmlAttribute]
    public string WorkstationID { get; set; }

    /// <summary>
    /// Gets or sets the EFTPOS request identifier.
    /// </summary>
    /// <value>The request ID.</value>
    [XmlAttribute]
    public string RequestID { get; set; }

    /// <summary>
    /// Gets or sets the application provided reference number.
    /// </summary>
    /// <value>The reference number.</value>
    [XmlAttribute]
    public string ReferenceNumber { get; set; }

    /// <summary>
    /// Gets or sets the response result.
    /// </summary>
    /// <value>The overall result.</value>
    [XmlAttribute]
    public string OverallResult { get; set; }

    /// <summary>
    /// Gets or sets the Terminal information that uniquely identifies a terminal batch and the unique STAN number that identifies an individual transaction.
    /// </summary>
    /// <value>The terminal.</value>
    [XmlElement]
    public CardServiceResponseTerminal Terminal { get; set; }

    /// <summary>
    /// Gets or sets the tender.
    /// </summary>
    /// <value>The tender.</value>
    [XmlElement]
    public CardServiceResponseTender Tender { get; set; }

    /// <summary>
    /// Gets or sets the private data.
    /// </summary>
    /// <value>The private data.</value>
    [XmlElement]
    public CardServiceResponsePrivateData PrivateData { get; set; }

    /// <summary>
    /// Gets or sets the original data.
    /// </summary>
    /// <value>The original data.</value>
    [XmlIgnore]
    public byte[] OriginalData { get; set; }

    /// <summary>
    /// Gets the original XML.
    /// </summary>
    /// <value>The original XML.</value>
    [XmlIgnore]
    public string OriginalXML
    {
      get
      {
        if (this.OriginalData != null)
          return Helper.ConvertBytesToString(this.OriginalData);
        return null;
      }
    }
  }

  /// <summary>
  /// Terminal information that uniquely identifies a terminal batch and the unique STAN number that identifies an individual transaction.
  /// </summary>
  [Serializable]
  [XmlRoot("Terminal", Namespace = "", IsNullable = false)]
  public class CardServiceResponseTerminal
  {
    /// <summary>
    /// Gets or sets the terminal ID.
    /// </summary>
    /// <value>The terminal ID.</value>
    [XmlAttribute]
    public string TerminalID { get; set; }

    /// <summary>
    /// Gets or sets the terminal batch.
    /// </summary>
    /// <value>The terminal batch.</value>
    [XmlAttribute]
    public string TerminalBatch { get; set; }

    /// <summary>
    /// Gets or sets the STAN.
    /// </summary>
    /// <value>The STAN.</value>
    [XmlAttribute]
    public string STAN { get; set; }
  }

  /// <summary>
  /// Tender.
  /// </summary>
  [Serializable]
  [XmlRoot("Tender", Namespace = "", IsNullable = false)]
  public class CardServiceResponseTender
  {
    /// <summary>
    /// Gets or sets the total amount.
    /// </summary>
    /// <value>The total amount.</value>
    public CardServiceResponseTenderTotalAmount TotalAmount { get; set; }

    /// <summary>
    /// Gets or sets the authorisation.
    /// </summary>
    /// <value>The authorisation.</value>
    public CardServiceResponseTenderAuthorisation Authorisation { get; set; }
  }

  /// <summary>
  /// Total amount.
  /// </summary>
  [Serializable]
  [XmlRoot("TotalAmount", Namespace = "", IsNullable = false)]
  public class CardServiceResponseTenderTotalAmount : IXmlSerializable
  {
    /// <summary>
    /// Gets or sets the original amount.
    /// </summary>
    /// <value>The original amount.</value>
    [XmlAttribute]
    public decimal? OriginalAmount { get; set; }

    /// <summary>
    /// Gets or sets the payment amount.
    /// </summary>
    /// <value>The payment amount.</value>
    [XmlAttribute]
    public decimal? PaymentAmount { get; set; }

    /// <summary>
    /// Gets or sets the cash back amount.
    /// </summary>
    /// <value>The cash back amount.</value>
    [XmlAttribute]
    public decimal? CashBackAmount { get; set; }

    /// <summary>
    /// Gets or sets the currency.
    /// </summary>
    /// <value>The currency.</value>
    [XmlAttribute]
    public string Currency { get; set; }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    [XmlText]
    public decimal? Value { get; set; }

    #region IXmlSerializable implementation

    XmlSchema IXmlSerializable.GetSchema()
    {
      throw new NotImplementedException();
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    { 
      if (reader == null)
        throw new ArgumentNullException("reader");

      XmlNodeType nodeType = reader.MoveToContent();
      if (nodeType != XmlNodeType.Element)
        throw new InvalidDataException(string.Format("Invalid start node type '{0}', name '{1}'.", nodeType, reader.LocalName));

      this.OriginalAmount  = new decimal?();
      this.PaymentAmount   = new decimal?();
      this.CashBackAmount  = new decimal?();
      this.Currency        = null;
      this.Value           = new decimal?();

      string attributeValue = reader.GetAttribute("OriginalAmount");
      if (!string.IsNullOrWhiteSpace(attributeValue))
        this.OriginalAmount = XmlConvert.ToDecimal(attributeValue);
      attributeValue = reader.GetAttribute("PaymentAmount");
      if (!string.IsNullOrWhiteSpace(attributeValue))
        this.PaymentAmount = XmlConvert.ToDecimal(attributeValue);
      attributeValue = reader.GetAttribute("CashBackAmount");
      if (!string.IsNullOrWhiteSpace(attributeValue))
        this.CashBackAmount = XmlConvert.ToDecimal(attributeValue);
      this.Currency = reader.GetAttribute("Currency");

      attributeValue = reader.ReadElementContentAsString();
      if (!string.IsNullOrWhiteSpace(attributeValue))
        this.Value = XmlConvert.ToDecimal(attributeValue);
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      throw new NotImplementedException();
    }

    #endregion
  }

  /// <summary>
  /// Authorisation.
  /// </summary>
  [Serializable]
  [XmlRoot("Authorisation", Namespace = "", IsNullable = false)]
  public class CardServiceResponseTenderAuthorisation
  {
    /// <summary>
    /// Gets or sets the acquirer ID.
    /// </summary>
    /// <value>The acquirer ID.</value>
    [XmlAttribute]
    public string AcquirerID { get; set; }

    /// <summary>
    /// Gets or sets the PAN of the card.
    /// </summary>
    /// <value>The card PAN.</value>
    [XmlAttribute]
    public string CardPAN { get; set; }

    /// <summary>
    /// Gets or sets the expiry date.
    /// </summary>
    /// <value>The expiry date.</value>
    [XmlAttribute]
    public string ExpiryDate { get; set; }

    /// <summary>
    /// Gets or sets the time stamp.
    /// </summary>
    /// <value>The time stamp.</value>
    [XmlIgnore]
    public DateTime? TimeStamp { get; set; }

    /// <summary>
    /// Gets or sets the time stamp as serialized.
    /// </summary>
    /// <value>The time stamp in format "yyyy-MM-ddTHH:mm:ss".</value>
    [XmlAttribute("TimeStamp")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string Serialized_TimeStamp
    {
      get { return TimeStamp.HasValue ? System.Xml.XmlConvert.ToString(TimeStamp.Value, "yyyy-MM-ddTHH:mm:ss") : null; }
      set { TimeStamp = string.IsNullOrWhiteSpace(value) ? new DateTime?() : System.Xml.XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local); }
    }

    /// <summary>
    /// Gets or sets the action code.
    /// </summary>
    /// <value>The action code.</value>
    [XmlAttribute]
    public string ActionCode { get; set; }

    /// <summary>
    /// Gets or sets the approval code.
    /// </summary>
    /// <value>The approval code.</value>
    [XmlAttribute]
    public string ApprovalCode { get; set; }

    /// <summary>
    /// Gets or sets the card circuit.
    /// </summary>
    /// <value>The card circuit.</value>
    [XmlAttribute]
    public string CardCircuit { get; set; }

    /// <summary>
    /// Gets or sets the card circuit code.
    /// </summary>
    /// <value>The card circuit code.</value>
    [XmlAttribute]
    public string CardCircuitCode { get; set; }

    /// <summary>
    /// Gets or sets the PAN that should be printed on receipt.
    /// </summary>
    /// <value>The PAN print.</value>
    [XmlAttribute]
    public string PANPrint { get; set; }

    /// <summary>
    /// Gets or sets the AID parameter.
    /// </summary>
    /// <value>The AID parameter.</value>
    [XmlAttribute]
    public string AIDParametr { get; set; }

    /// <summary>
    /// Gets or sets the type of the authorisation.
    /// </summary>
    /// <value>The type of the authorisation.</value>
    [XmlAttribute]
    public string AuthorisationType { get; set; }

    /// <summary>
    /// Gets or sets the transaction ID.
    /// </summary>
    /// <value>The transaction ID.</value>
    [XmlAttribute]
    public string TransactionID { get; set; }

    /// <summary>
    /// Gets or sets the internal ID.
    /// </summary>
    /// <value>The internal ID.</value>
    [XmlAttribute]
    public string InternalID { get; set; }

    /// <summary>
    /// Gets or sets the response code.
    /// </summary>
    /// <value>The response code.</value>
    [XmlAttribute]
    public string ResponseCode { get; set; }

    /// <summary>
    /// Gets or sets the response comment.
    /// </summary>
    /// <value>The response comment.</value>
    [XmlAttribute]
    public string ResponseComment { get; set; }

    /// <summary>
    /// Gets or sets the payment token.
    /// </summary>
    /// <value>The payment token.</value>
    [XmlAttribute]
    public string PaymentToken { get; set; }

    /*
      ### Reversal

      &lt;Authorisation&gt;&lt;/Authorisation&gt; Not applicable

      ### Diagnostics, Session Start

      &lt;Authorisation&gt;&lt;/Authorisation&gt; Not applicable
    */
  }

  /// <summary>
  /// Private data.
  /// </summary>
  [Serializable]
  [XmlRoot("PrivateData", Namespace = "", IsNullable = false)]
  public class CardServiceResponsePrivateData
  {
    /// <summary>
    /// Gets or sets the meal voucher used list.
    /// </summary>
    /// <value>The meal voucher used list.</value>
    [XmlAttribute]
    public string MealVoucherUsedList { get; set; }

    /// <summary>
    /// Gets or sets the action code.
    /// </summary>
    /// <value>The action code.</value>
    [XmlAttribute]
    public string ActionCode { get; set; }

    /// <summary>
    /// Gets or sets the RRN.
    /// </summary>
    /// <value>The RRN.</value>
    [XmlAttribute]
    public string RRN { get; set; }

    /// <summary>
    /// Gets or sets the balance.
    /// </summary>
    /// <value>The balance.</value>
    [XmlAttribute]
    public string Balance { get; set; }

    /// <summary>
    /// Gets or sets the type of the customer.
    /// </summary>
    /// <value>The type of the customer.</value>
    [XmlAttribute]
    public string CustomerType { get; set; }

    /// <summary>
    /// Gets or sets the due date.
    /// </summary>
    /// <value>The due date.</value>
    [XmlAttribute]
    public string DueDate { get; set; }

    /// <summary>
    /// Gets or sets the tunnel ID.
    /// </summary>
    /// <value>The tunnel ID.</value>
    [XmlAttribute]
    public string TunnelID { get; set; }

    /// <summary>
    /// Gets or sets the virtual identifier.
    /// </summary>
    /// <value>The virtual identifier.</value>
    [XmlElement]
    public string VirtualID { get; set; }

    /// <summary>
    /// Gets or sets the order code.
    /// </summary>
    /// <value>The order code.</value>
    [XmlElement]
    public string OrderCode { get; set; }
  }

  /// <summary>
  /// User exception.
  /// </summary>
  [Serializable]
  public class ServiceResponseException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceResponseException"/> class.
    /// </summary>
    /// <param name="response">The response.</param>
    public ServiceResponseException(ServiceResponse response) : base(GetMessage(response))
    {
      this.Response = response;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceResponseException"/> class.
    /// </summary>
    /// <param name="info">Serialized.</param>
    /// <param name="context">Context.</param>
    protected ServiceResponseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      this.Data["Response"] = this.Response;
    }

    /// <summary>
    /// Sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with information about the exception.
    /// </summary>
    /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
    /// <exception cref="T:System.ArgumentNullException">The <paramref name="info" /> parameter is a null reference (Nothing in Visual Basic).</exception>
    /// <PermissionSet>
    ///   <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" />
    /// </PermissionSet>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
      this.Response = (ServiceResponse)this.Data["Response"];
    }

    /// <summary>
    /// Gets the response.
    /// </summary>
    /// <value>The response.</value>
    public ServiceResponse Response { get; private set; }

    /// <summary>
    /// Gets the message.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <returns>Message.</returns>
    private static string GetMessage(ServiceResponse response)
    {
      string message = string.Format("Terminal returned OverallResult '{0}'.", response.OverallResult);
      if (!string.IsNullOrWhiteSpace(response.OriginalXML))
        message += "\r\nOriginal EFTPOS response:\r\n" + response.OriginalXML;
      return message;
    }
  }

  /// <summary>
  /// User exception.
  /// </summary>
  [Serializable]
  public class CardServiceResponseException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CardServiceResponseException"/> class.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="endpoint">The endpoint.</param>
    public CardServiceResponseException(CardServiceResponse response, string endpoint) : base(GetMessage(response, endpoint))
    {
      this.Response = response;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CardServiceResponseException"/> class.
    /// </summary>
    /// <param name="info">Serialized.</param>
    /// <param name="context">Context.</param>
    protected CardServiceResponseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      this.Response = (CardServiceResponse)this.Data["Response"];
    }

    /// <summary>
    /// Sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with information about the exception.
    /// </summary>
    /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
    /// <exception cref="T:System.ArgumentNullException">The <paramref name="info" /> parameter is a null reference (Nothing in Visual Basic).</exception>
    /// <PermissionSet>
    ///   <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" />
    /// </PermissionSet>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      this.Data["Response"] = this.Response;
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Gets the response.
    /// </summary>
    /// <value>The response.</value>
    public CardServiceResponse Response { get; private set; }

    /// <summary>
    /// Gets the message.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="endpoint">The endpoint.</param>
    /// <returns>Message.</returns>
    private static string GetMessage(CardServiceResponse response, string endpoint)
    {
      string message = string.Format("Terminal returned OverallResult '{0}'.", response.OverallResult);
      if (!string.IsNullOrWhiteSpace(endpoint))
        message += "\r\n" + string.Format("Endpoint address was '{0}'.", endpoint);
      if (!string.IsNullOrWhiteSpace(response.OriginalXML))
        message += "\r\nOriginal EFTPOS response:\r\n" + response.OriginalXML;
      return message;
    }
  }
}
