/*
 * Assembles a SOAP envelope around an XML-serialized request object, optionally with WS-Addressing
 * headers, and signs it with a certificate under a WS-Security header. Callers set addressing
 * values, element ids, timestamps and the parameter object, then call CreateSignature.
 * CreateSignature builds the document through BuildDocument and InsertParameters, then appends
 * Security, Timestamp and BinarySecurityToken. It adds one exclusive-canonicalized SHA-256
 * reference for each element that has an assigned id. The presence of ds:Signature in the document
 * is the only signed flag: every setter throws once it exists, and BuildDocument stops rebuilding
 * so the signed content stays unchanged. The generic subclass types the parameter object, and the
 * Trzba classes bind it to the request and response types of the two schema namespaces.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.Extensions;

namespace ETrzbyServer.PortalEET
{
	/// <summary>
	/// Base class for outgoing EET messages
	/// </summary>
	internal abstract class SoapOutgoingMessage
	{
		/// <summary>
		/// Used as the wsa:ReplyTo address when addressing headers are generated and no ReplyTo was
		/// set.
		/// </summary>
		public const string ANONYMOUS_ROLE_URI = "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous";
		/// <summary>
		/// Applied as SignedInfo's SignatureMethod only when the private key is RSA.
		/// </summary>
		public const string RSA_SHA256_SIGNATURE_METHOD = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
		/// <summary>
		/// Exclusive canonicalization URI used for SignedInfo; each reference also gets the
		/// matching XmlDsigExcC14NTransform in CreateReference.
		/// </summary>
		public const string CANONICALIZATION_METHOD = "http://www.w3.org/2001/10/xml-exc-c14n#";
		/// <summary>
		/// Digest URI given to every reference built by CreateReference, so all signed parts are
		/// hashed with SHA-256.
		/// </summary>
		public const string DIGEST_METHOD = "http://www.w3.org/2001/04/xmlenc#sha256";

		// private fields
		private XmlDocument _document;
		/// <summary>
		/// Null when the constructor received null or whitespace; the Url setter, by contrast,
		/// refuses such values.
		/// </summary>
		private string _url;
		// (WS-Addressing) fields
		private string _addressingAction;
		/// <summary>
		/// Filled by BuildDocument with a fresh urn:uuid value when addressing is used and none was
		/// set; it is kept afterwards, so later rebuilds reuse it.
		/// </summary>
		private string _addressingMessageID;
		private string _addressingReplyTo;
		private string _addressingTo;
		// (WS-Addressing) assigned numbers
		private string _addressingActionId;
		/// <summary>
		/// The MessageID, ReplyTo and To header ids stay null unless SetIds supplies them, and a
		/// header without an id is not covered by the signature.
		/// </summary>
		private string _addressingMessageIDId;
		private string _addressingReplyToId;
		private string _addressingToId;
		/// <summary>
		/// Also unset by default, so a Timestamp element is written without wsu:Id and left
		/// unsigned unless SetIds provides one.
		/// </summary>
		private string _timestampId;
		/// <summary>
		/// Always set by the constructor; the BinarySecurityToken element and the KeyInfo clause
		/// are both built from this one value, which ties them together.
		/// </summary>
		private string _binarySecurityTokenId;
		private string _bodyId;
		/// <summary>
		/// Both stay null until SetTimestampValues is called; while _timestampCreatedUtc is null,
		/// no Timestamp element is created.
		/// </summary>
		private DateTime? _timestampCreatedUtc;
		private DateTime? _timestampExpiresUtc;
		/// <summary>
		/// Holds the object that InsertParameters serializes into soap:Body; the generic subclass
		/// fills it with a new T in its constructor.
		/// </summary>
		private object _parameterObject;
		/// <summary>
		/// Defaults to true, so soap:mustUnderstand="1" is added to wsse:Security unless it is
		/// switched off before signing.
		/// </summary>
		private bool _useMustUnderstandForSecurity = true;

		/// <summary>
		/// Initializes a new instance of the SoapOutgoingMessage class
		/// </summary>
		/// <param name="action"> the Action header for addressing; null to not use addressing</param>
		/// <param name="url"> URL to send request to </param>
		protected SoapOutgoingMessage(string action, string url)
		{
			// A blank action is normalised to null. With a null action, BuildDocument emits no
			// addressing headers unless another addressing value is set, and in that case it
			// throws for the missing Action.
			if (action != null)
			{
				action = action.Trim();
				if (action == String.Empty)
					action = null;
			}
			_addressingAction = action;

			if (url != null)
			{
				url = url.Trim();
				if (url == String.Empty)
					url = null;
			}
			// Trimmed the same way, and null is accepted here. The SetIds call that follows gives
			// fresh GUID-based ids only to the Action (when there is one), the BinarySecurityToken
			// and the Body. For example, a request built with a null action signs only soap:Body
			// by default.
			_url = url;

			// set default ID values
			// not specifically required anywhere, but some services (EETv2) do need / break w/o it
			// - we'll assign them regardless of whether Addressing is used
			SetIds(
				String.IsNullOrWhiteSpace(action)			 // adresssingActionId
					? null
					: "Id-" + Guid.NewGuid().ToString("D"),
				null,	// addresssingMessageIDId
				null,	// addressingReplyToId
				null,	// addressingToId
				null,	// timestampId
				"SecurityToken-" + Guid.NewGuid().ToString("D"),	// binarySecurityTokenId
				"Id-" + Guid.NewGuid().ToString("D")				// bodyId
				);
		}

		/// <summary>
		/// Gets or sets the (WS-Addressing) Action header value (e.g, http://fs.mfcr.cz/eet/IEETServiceContractAsync/OdeslaniTrzbyAsync)
		/// </summary>
		internal string AddressingAction
		{
			get
			{
				return _addressingAction;
			}
			set
			{
				if (value != null)
				{
					value = value.Trim();
					if (value == String.Empty)
						value = null;
				}

				// Trimming runs before this check, so any assignment throws once the message is
				// signed, even one with the current value.
				if (IsSigned)
					throw new InvalidOperationException("The message is signed");

				// Setting an action here gives the header no id; it is signed only if an action id
				// was assigned at construction or through SetIds.
				_addressingAction = value;
			}
		}

		/// <summary>
		/// Gets or sets the (WS-Addressing) MessageID header value (e.g, urn:uuid:c1f7f556-80b3-4d6d-8852-b6434c0ba151)
		/// </summary>
		internal string AddressingMessageID
		{
			get
			{
				return _addressingMessageID;
			}
			set
			{
				if (value != null)
				{
					value = value.Trim();
					if (value == String.Empty)
						value = null;
				}

				if (IsSigned)
					throw new InvalidOperationException("The message is signed");

				// A null value lets BuildDocument generate a new urn:uuid MessageID at the next
				// build.
				_addressingMessageID = value;
			}
		}

		/// <summary>
		/// Gets or sets the (WS-Addressing) ReplyTo header value (e.g, http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous)
		/// </summary>
		internal string AddressingReplyTo
		{
			get
			{
				return _addressingReplyTo;
			}
			set
			{
				if (value != null)
				{
					value = value.Trim();
					if (value == String.Empty)
						value = null;
				}

				if (IsSigned)
					throw new InvalidOperationException("The message is signed");

				// A null value makes BuildDocument fall back to ANONYMOUS_ROLE_URI, which it then
				// stores here.
				_addressingReplyTo = value;
			}
		}

		/// <summary>
		/// Gets or sets the (WS-Addressing) To header value (e.g, https://pg.eet.cz:443/efn/services/EETServiceSOAP/v3)
		/// </summary>
		internal string AddressingTo
		{
			get
			{
				return _addressingTo;
			}
			set
			{
				if (value != null)
				{
					value = value.Trim();
					if (value == String.Empty)
						value = null;
				}

				if (IsSigned)
					throw new InvalidOperationException("The message is signed");

				// Required whenever any addressing header is used; BuildDocument throws if it is
				// null while the others are set.
				_addressingTo = value;
			}
		}

		/// <summary>
		/// Gets or sets whether soap:mustUnderstand="1" is sent as an attribute for the Security header
		/// REQUIRED for EET
		/// </summary>
		internal bool UseMustUnderstandForSecurity
		{
			get
			{
				return _useMustUnderstandForSecurity;
			}
			set
			{
				// The signed check is reached only when the value actually changes, so
				// re-assigning the current value after signing is accepted silently.
				if (value != UseMustUnderstandForSecurity)
				{
					if (IsSigned)
						throw new InvalidOperationException("The message is signed");

					_useMustUnderstandForSecurity = value;
				}
			}
		}

		/// <summary>
		/// Sets assigned numbers used when the message gets signed
		/// </summary>
		internal void SetIds(
			string addressingActionId,	// WS-Addressing Action header
			string addressingMessageIDId,// WS-Addressing MessageID header
			string addressingReplyToId,	// WS-Addressing ReplyTo header
			string addressingToId,		// WS-Addressing To header
			string timestampId,			// wsu:Timestamp header
			string binarySecurityTokenId,// wsse:BinarySecurityToken 
			string bodyId				// soap:body
			)
		{
			// Null or whitespace arguments leave the current id untouched, so this overload can
			// add or replace ids but never remove one.
			if (this.IsSigned)
				throw new InvalidOperationException("The message is signed");

			if (!String.IsNullOrWhiteSpace(addressingActionId))
				this._addressingActionId = addressingActionId;

			if (!String.IsNullOrWhiteSpace(addressingMessageIDId))
				this._addressingMessageIDId = addressingMessageIDId;

			if (!String.IsNullOrWhiteSpace(addressingReplyToId))
				this._addressingReplyToId = addressingReplyToId;

			if (!String.IsNullOrWhiteSpace(addressingToId))
				this._addressingToId = addressingToId;

			if (!String.IsNullOrWhiteSpace(timestampId))
				this._timestampId = timestampId;

			if (!String.IsNullOrWhiteSpace(binarySecurityTokenId))
				this._binarySecurityTokenId = binarySecurityTokenId;

			if (!String.IsNullOrWhiteSpace(bodyId))
				this._bodyId = bodyId;
		}

		/// <summary>
		/// Sets assigned numbers used when the message gets signed
		/// </summary>
		internal void SetIds(string binarySecurityTokenId, string bodyId)
		{
			// Passes null for all the other ids, so their existing values are kept.
			this.SetIds(
				null,	// WS-Addressing Action header
				null,	// WS-Addressing MessageID header
				null,	// WS-Addressing ReplyTo header
				null,	// WS-Addressing To header
				null,	// wsu:Timestamp header
				binarySecurityTokenId,
				bodyId
				);
		}

		/// <summary>
		/// Sets ValidityFrom and ValidityTo for the Security/Timestamp element
		/// </summary>
		internal void SetTimestampValues(DateTime createdUtc, DateTime expiresUtc)
		{
			// Equal times are rejected as well. The range check comes before the signed check, so
			// a bad range reports ArgumentOutOfRangeException even on a signed message.
			if (expiresUtc <= createdUtc)
				throw new ArgumentOutOfRangeException("expiresUtc", "expiresUtc must be greater than createdUtc");

			if (this.IsSigned)
				throw new InvalidOperationException("The message is signed");

			// Neither value is converted. CreateSignature formats them as given, with a literal Z
			// suffix, so callers must pass UTC times.
			this._timestampCreatedUtc	= createdUtc;
			this._timestampExpiresUtc	= expiresUtc;
		}

		/// <summary>
		/// Gets or sets the URL to send the request to; throws InvalidOperationException once signed
		/// </summary>
		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				// The assignment inside the condition stores the trimmed value; a null, empty or
				// whitespace URL raises ArgumentNullException.
				if (String.IsNullOrEmpty(value) || ((value = value.Trim()) == String.Empty))
					throw new ArgumentNullException("value");

				if (IsSigned)
					throw new InvalidOperationException("The message is signed");

				_url = value;
			}
		}

		/// <summary>
		/// Gets or sets ParameterObject (as object)
		/// </summary>
		protected object ParameterObjectInternal
		{
			get
			{
				return _parameterObject;
			}
			set
			{
				// Null is rejected, so once the generic subclass has set its default instance, the
				// parameter object can be replaced but never cleared.
				if (value == null)
					throw new ArgumentNullException("value");

				if (IsSigned)
					throw new InvalidOperationException("The message is signed");

				_parameterObject = value;
			}
		}

		/// <summary>
		/// Returns whether the request was signed / checks if a signature is present
		/// </summary>
		public bool IsSigned
		{
			get
			{
				if (_document == null)
					return false;

				var nsmgr = new XmlNamespaceManager(_document.NameTable);
				nsmgr.AddNamespace("soap", SoapMessageConstants.SoapEnvelopeNamespace);
				nsmgr.AddNamespace("wsse", SoapMessageConstants.SecurityOasisNamespace);
				nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

				// Only a ds:Signature directly inside Header/Security counts; a Security header
				// without a signature still reads as unsigned.
				var xerSignature = _document.SelectSingleNode("soap:Envelope/soap:Header/wsse:Security/ds:Signature", nsmgr) as XmlElement;
				return (xerSignature != null);
			}
		}

		/// <summary>
		/// Writes the document to the specified stream
		/// </summary>
		/// <param name="stream"> stream to which to write the document </param>
		/// <remarks> Creates the document, if it was not created yet. Note that the request can be signed only after the document is created, which can happen only after it gets written out to XML </remarks>
		public virtual void WriteToStream(Stream stream)
		{
			// This overload writes an XML declaration; the Trzba request classes override it to
			// leave the declaration out.
			WriteToStream(stream, includeStartDocument: true);
		}

		/// <summary>
		/// Internal base class implementation
		/// </summary>
		protected void WriteToStream(Stream stream, bool includeStartDocument)
		{
			// Builds first, so an unsigned message reflects the current properties, while a signed
			// one is written exactly as it was signed.
			BuildDocument();

			// Output is UTF-8 without a byte-order mark and without added indentation; disposing
			// the writer at the end of the block flushes it.
			using (var wrapper = new StreamWrapper(stream))
			using (var xmlWriter = new XmlTextWriter(wrapper, encoding: new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)))
			{
				if (includeStartDocument)
					xmlWriter.WriteStartDocument();

				_document.WriteTo(xmlWriter);
			}
		}

		/// <summary>
		/// Dumps the SOAP request to a standalone string
		/// </summary>
		internal string GetOuterXml()
		{
			// Unlike WriteToStream, this writes no XML declaration, so the string starts at
			// soap:Envelope.
			BuildDocument();

			using (var stream = new MemoryStream())
			{
				using (var wrapper = new StreamWrapper(stream))
				{
					var encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);
					using (var xmlWriter = new XmlTextWriter(wrapper, encoding: encoding))
					{
						_document.WriteTo(xmlWriter);
					}

					// Writing left the position at the end; rewinding lets the reader return
					// everything that was written.
					stream.Position = 0;

					using (var reader = new StreamReader(stream, encoding: encoding))
						return reader.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Internal implementation for building the XML document
		/// </summary>
		private void BuildDocument()
		{
			// Once signed, the document is frozen, because a rebuild would drop the Security
			// header and break the signature.
			if (IsSigned)
				return;

			if (ParameterObjectInternal == null)
				throw new InvalidOperationException("Parameter object is required");

			// build the basic structure of the SOAP envelope
			var basicEnvelope = String.Format(@"<soap:Envelope xmlns:soap=""{0}"" xmlns:xsi=""{1}"" xmlns:xsd=""{2}""></soap:Envelope>",
				SoapMessageConstants.SoapEnvelopeNamespace,
				SoapMessageConstants.SchemaInstanceNamespace,
				SoapMessageConstants.SchemaNamespace
				);
			// While unsigned, a fresh document is built on every call and replaces _document only
			// at the end, so an exception midway leaves the earlier document in place.
			var doc = new XmlDocument();
			doc.LoadXml(basicEnvelope);

			// generate the <soap:Header> element
			if (!String.IsNullOrEmpty(AddressingAction) || !String.IsNullOrEmpty(AddressingMessageID) || !String.IsNullOrEmpty(AddressingReplyTo) || !String.IsNullOrEmpty(AddressingTo))
			{
				// Any one addressing value switches addressing on; Action and To must then both be
				// present, while MessageID and ReplyTo get defaults.
				if (String.IsNullOrEmpty(AddressingAction))
					throw new InvalidOperationException("Addressing is specified but 'Action' header is null");

				if (String.IsNullOrEmpty(AddressingTo))
					throw new InvalidOperationException("Addressing is specified but 'To' header (target URL) is null");

				// The wsa prefix is declared once on the envelope so that the header children
				// share it.
				doc.DocumentElement.SetAttribute("xmlns:wsa", SoapMessageConstants.AddressingNamespace);

				// generate <soap:Header> element
				var soapHeader = doc.CreateElement("soap", SoapMessageConstants.SoapHeaderTag, SoapMessageConstants.SoapEnvelopeNamespace);
				// The Header is appended before the Body, which is added below, so the envelope
				// order is Header then Body.
				doc.DocumentElement.AppendChild(soapHeader);

				var wsaAction = doc.CreateElement("wsa", "Action", SoapMessageConstants.AddressingNamespace);
				wsaAction.InnerText = AddressingAction.ToString();
				soapHeader.AppendChild(wsaAction);

				// Assigning through the property stores the generated id, so later rebuilds keep
				// the same MessageID.
				if (AddressingMessageID == null)
					AddressingMessageID = "urn:uuid:" + Guid.NewGuid().ToString("D");

				var wsaMessageId = doc.CreateElement("wsa", "MessageID", SoapMessageConstants.AddressingNamespace);
				wsaMessageId.InnerText = AddressingMessageID;
				soapHeader.AppendChild(wsaMessageId);

				if (AddressingReplyTo == null)
					AddressingReplyTo = ANONYMOUS_ROLE_URI;

				var wsaReplyTo = doc.CreateElement("wsa", "ReplyTo", SoapMessageConstants.AddressingNamespace);
				var wsaReplyToAddress = doc.CreateElement("wsa", "Address", SoapMessageConstants.AddressingNamespace);
				wsaReplyToAddress.InnerText = AddressingReplyTo;
				wsaReplyTo.AppendChild(wsaReplyToAddress);
				soapHeader.AppendChild(wsaReplyTo);

				var wsaTo = doc.CreateElement("wsa", "To", SoapMessageConstants.AddressingNamespace);
				wsaTo.InnerText = AddressingTo.ToString();
				soapHeader.AppendChild(wsaTo);
			}

			// generate the <soap:Body> element and its children
			var soapBody = doc.CreateElement("soap", SoapMessageConstants.SoapBodyTag, SoapMessageConstants.SoapEnvelopeNamespace);
			// Without addressing, the Body is the envelope's only child at this point;
			// CreateSignature later prepends a Header.
			doc.DocumentElement.AppendChild(soapBody);

			// Overrides receive the Body of the new document and must add nodes owned by that
			// document.
			this.InsertParameters(soapBody);

			// The document becomes visible to IsSigned and the writers only after it is fully
			// built.
			_document = doc;
		}

		/// <summary>
		/// Inserts parameters onto the body XML node; may be overriden by the derived class
		/// </summary>
		/// <param name="body"></param>
		protected virtual void InsertParameters(XmlElement body)
		{
			// The serializer is created for the runtime type, so a derived parameter object is
			// serialized with its own members.
			var serializer = new XmlSerializer(this.ParameterObjectInternal.GetType());

			// serialize the parameters into a memory stream first
			var tempDocument = new XmlDocument();
			using (var stream = new MemoryStream())
			{
				using (var sw = new StreamWriter(stream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)))	// WriteLine() writes native line separator, not XmlNewLineChars
				using (var tw = new XmlTextWriter(sw))
				{
					// The object is serialized inside a temporary envelope whose root declares
					// soap, xsi and xsd, so those prefixes are in scope for the serializer's
					// output; only the element under that Body is kept.
					tw.WriteStartDocument();
					tw.WriteStartElement("soap", SoapMessageConstants.SoapEnvelopeTag, SoapMessageConstants.SoapEnvelopeNamespace);
					tw.WriteAttributeString("xmlns", "soap", null, SoapMessageConstants.SoapEnvelopeNamespace);
					tw.WriteAttributeString("xmlns", "xsi", null, SoapMessageConstants.SchemaInstanceNamespace);
					tw.WriteAttributeString("xmlns", "xsd", null, SoapMessageConstants.SchemaNamespace);
					tw.WriteStartElement(SoapMessageConstants.SoapBodyTag, SoapMessageConstants.SoapEnvelopeNamespace);
					serializer.Serialize(tw, this.ParameterObjectInternal);
					tw.WriteEndDocument();
					// Flushing pushes the buffered XML into the memory stream before the stream is
					// rewound and reloaded.
					tw.Flush();

					stream.Position = 0;
					tempDocument.Load(stream);
				}
			}

			// retrieve the body
			var namespaceManager = new XmlNamespaceManager(tempDocument.NameTable);
			namespaceManager.AddNamespace("soap", SoapMessageConstants.SoapEnvelopeNamespace);

			var tempSoapBody = tempDocument.SelectSingleNode("soap:Envelope/soap:Body", namespaceManager);
			var tempParametersNode = tempSoapBody.FirstChild;

			// copy the body to the destination document
			var parametersNode = body.OwnerDocument.ImportNode(tempParametersNode, deep: true);
			// ImportNode copies the subtree into the target document, because a node owned by one
			// document cannot be appended to another.
			body.AppendChild(parametersNode);
		}

		/// <summary>
		/// Creates a signature for the request based on the specified certificate
		/// </summary>
		/// <param name="certificate"> the digital certificate to use for signing </param>
		public void CreateSignature(X509Certificate2 certificate, IntPtr dlgOwnerHandle)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");

            if (!certificate.HasPrivateKey)
				throw new ArgumentException("The specified certificate has no private key");

			if (IsSigned)
				throw new InvalidOperationException("The message is already signed");

			// IsSigned was just found false, so this always rebuilds the document from the current
			// properties.
			BuildDocument();

			// declare common namespaces
			_document.DocumentElement.SetAttribute("xmlns:wsse", SoapMessageConstants.SecurityOasisNamespace);
			_document.DocumentElement.SetAttribute("xmlns:wsu", SoapMessageConstants.SecurityUtilityNamespace);

			var nsmgr = new XmlNamespaceManager(_document.NameTable);
			nsmgr.AddNamespace("soap", SoapMessageConstants.SoapEnvelopeNamespace);
			nsmgr.AddNamespace("wsa", SoapMessageConstants.AddressingNamespace);
			nsmgr.AddNamespace("wsse", SoapMessageConstants.SecurityOasisNamespace);
			nsmgr.AddNamespace("wsu", SoapMessageConstants.SecurityUtilityNamespace);

			// generate the <soap:Header> element, if it does not already exist
			var soapHeader = _document.SelectSingleNode("soap:Envelope/soap:Header", nsmgr) as XmlElement;
			// When no addressing headers were built there is no Header yet; PrependChild puts the
			// new one ahead of the Body.
			if (soapHeader == null)
			{
				soapHeader = _document.CreateElement("soap", SoapMessageConstants.SoapHeaderTag, SoapMessageConstants.SoapEnvelopeNamespace);
				_document.DocumentElement.PrependChild(soapHeader);
			}

			// remove child <soap:Security> element if exists
			var soapSecurityElement = soapHeader.SelectSingleNode("wsse:Security", nsmgr) as XmlElement;
			if (soapSecurityElement != null)
				soapHeader.RemoveChild(soapSecurityElement);

			// generate the <soap:Header>/<Security> element
			soapSecurityElement = _document.CreateElement(
				"wsse",
				SoapMessageConstants.SecurityTag,
				SoapMessageConstants.SecurityOasisNamespace
				);
			if (UseMustUnderstandForSecurity)
			{
				var mustUnderstandAttribute = _document.CreateAttribute("soap:mustUnderstand", SoapMessageConstants.SoapEnvelopeNamespace);
				mustUnderstandAttribute.Value = "1";
				soapSecurityElement.Attributes.Append(mustUnderstandAttribute);
			}
			soapHeader.AppendChild(soapSecurityElement);

			// generate the <soap:Header>/<Security>/<wsu:Timestamp> element
			XmlElement wsuTimestamp = null;
			// A Timestamp exists only after SetTimestampValues; it is placed first inside
			// Security, before the token and the signature.
			if (_timestampCreatedUtc != null)
			{
				wsuTimestamp = _document.CreateElement(
					"wsu",
					"Timestamp",
					SoapMessageConstants.SecurityUtilityNamespace
					);
				// The Timestamp gets its wsu:Id here, when it is created, whereas the addressing
				// headers and the Body receive theirs during signing.
				if (!String.IsNullOrWhiteSpace(this._timestampId))
					this.SetElementId(wsuTimestamp, this._timestampId);
				soapSecurityElement.AppendChild(wsuTimestamp);

				var wsuCreated = _document.CreateElement(
					"wsu",
					"Created",
					SoapMessageConstants.SecurityUtilityNamespace
					);
				var createdUtc = _timestampCreatedUtc.Value;
				// The format gives second precision with a literal T and Z, for example 10:00:00
				// written as ...T10:00:00Z.
				wsuCreated.InnerText = createdUtc.ToString("yyyy-MM-ddTHH:mm:ssZ");
				wsuTimestamp.AppendChild(wsuCreated);

				var wsuExpires = _document.CreateElement(
					"wsu",
					"Expires",
					SoapMessageConstants.SecurityUtilityNamespace
					);
				// Falls back to five minutes after Created, so a Created time of 10:00:00 gives an
				// Expires of 10:05:00; SetTimestampValues always sets both values.
				var expiresUtc = this._timestampExpiresUtc ?? (createdUtc + new TimeSpan(0, 5, 0));
				wsuExpires.InnerText = expiresUtc.ToString("yyyy-MM-ddTHH:mm:ssZ");
				wsuTimestamp.AppendChild(wsuExpires);
			}

			// generate the <soap:Header>/<Security>/<wsse:BinarySecurityToken> element
			var binarySecurityToken = new MyX509BinarySecurityToken(certificate, _binarySecurityTokenId);
			var binarySecurityTokenXml = binarySecurityToken.GetXml(_document);
			soapSecurityElement.AppendChild(binarySecurityTokenXml);

			// Add the digital signature
			var signedXml = new MySignedXml(_document);
			// SignedInfo is canonicalized with exclusive c14n; the signer is given the document so
			// that references can be resolved against it.
			signedXml.Signature.SignedInfo.CanonicalizationMethod = CANONICALIZATION_METHOD;
			// The key from GetPrivateKey is disposed when this block ends, after the signature has
			// been computed and taken out.
			using (var certificatePrivateKey = GetPrivateKey(certificate))
			{
				signedXml.SigningKey = certificatePrivateKey;

				// ECDSA or DSA keys leave SignatureMethod as the signer object sets it.
				if (certificatePrivateKey is RSA)
					signedXml.SignedInfo.SignatureMethod = RSA_SHA256_SIGNATURE_METHOD;

				// first sign  <wsa:Action>
				XmlElement wsaAction = _document.SelectSingleNode("soap:Envelope/soap:Header/wsa:Action", nsmgr) as XmlElement;
				// Each header is signed only when it exists and has an id. The id is attached just
				// before the reference is added, so SetElementId and CreateReference always use
				// the same value.
				if (wsaAction != null && !String.IsNullOrWhiteSpace(this._addressingActionId))
				{
					this.SetElementId(wsaAction, this._addressingActionId);
					signedXml.AddReference(this.CreateReference(_addressingActionId));
				}

				// sign <wsa:MessageID>
				XmlElement wsaMessageId = _document.SelectSingleNode("soap:Envelope/soap:Header/wsa:MessageID", nsmgr) as XmlElement;
				if (wsaMessageId != null && !String.IsNullOrWhiteSpace(this._addressingMessageIDId))
				{
					this.SetElementId(wsaMessageId, this._addressingMessageIDId);
					signedXml.AddReference(this.CreateReference(_addressingMessageIDId));
				}

				// sign <wsa:ReplyTo>
				XmlElement wsaReplyTo = _document.SelectSingleNode("soap:Envelope/soap:Header/wsa:ReplyTo", nsmgr) as XmlElement;
				if (wsaReplyTo != null && !String.IsNullOrWhiteSpace(this._addressingReplyToId))
				{
					this.SetElementId(wsaReplyTo, this._addressingReplyToId);
					signedXml.AddReference(this.CreateReference(_addressingReplyToId));
				}

				// sign <wsa:To>
				XmlElement wsaTo = _document.SelectSingleNode("soap:Envelope/soap:Header/wsa:To", nsmgr) as XmlElement;
				if (wsaTo != null && !String.IsNullOrWhiteSpace(this._addressingToId))
				{
					this.SetElementId(wsaTo, this._addressingToId);
					signedXml.AddReference(this.CreateReference(_addressingToId));
				}

				// sign <wsu:Timestamp>
				if (wsuTimestamp != null && !String.IsNullOrWhiteSpace(this._timestampId))
					signedXml.AddReference(this.CreateReference(_timestampId));

				// sign <soap:Body>
				var soapBody = _document.SelectSingleNode("soap:Envelope/soap:Body", nsmgr) as XmlElement;
				// The Body always exists after BuildDocument; it would stay unsigned only if
				// _bodyId were blank, and SetIds never stores a blank id.
				if (!String.IsNullOrWhiteSpace(this._bodyId))
				{
					this.SetElementId(soapBody, this._bodyId);
					signedXml.AddReference(this.CreateReference(_bodyId));
				}

				// add the KeyInfo
				var keyInfo = new KeyInfo();
				// The KeyInfo clause is created from the token's id, which ties the signature to
				// the BinarySecurityToken appended above.
				keyInfo.AddClause(new MyBinarySecurityTokenReference(this._binarySecurityTokenId));
				signedXml.KeyInfo = keyInfo;

				// compute the signature
				CryptoHelper.ComputeXmlSignature(signedXml, dlgOwnerHandle);

				// get the Signature element and append it to the <Security/> element
				XmlElement xmlSignature = signedXml.GetXml();
				// The Signature lands last inside Security, after the Timestamp and the token; its
				// presence is what IsSigned detects to lock all setters.
				soapSecurityElement.AppendChild(
					newChild: xmlSignature
					);
			}
		}
		/// <summary>
		/// Adds a wsu:Id attribute; the wsu prefix is declared on the envelope by CreateSignature,
		/// which is the only caller.
		/// </summary>
		private void SetElementId(XmlElement element, string id)
		{
			XmlAttribute idAttribute = element.OwnerDocument.CreateAttribute("wsu:Id", SoapMessageConstants.SecurityUtilityNamespace);
			idAttribute.Value = id;
			element.Attributes.Append(idAttribute);
		}
		private Reference CreateReference(string id)
		{
			// Creates a same-document reference; for example, the id Id-1234 gives the Uri
			// #Id-1234, which must match a wsu:Id set by SetElementId.
			var reference = new Reference() { Uri = '#' + id };

			// Each referenced element is canonicalized with exclusive c14n before digesting, so
			// ancestor namespace declarations it does not use stay out of the digest.
			var transform = new XmlDsigExcC14NTransform();
			reference.AddTransform(transform);

			reference.DigestMethod = DIGEST_METHOD;
			return reference;
		}
		/// <summary>
		/// Gets the certificate's private key
		/// </summary>
		private static AsymmetricAlgorithm GetPrivateKey(X509Certificate2 certificate)
		{
			// RSA is tried first, then ECDSA, then DSA, and finally the legacy PrivateKey
			// property.
			var rsaPrivateKey = certificate.GetRSAPrivateKey();
			if (rsaPrivateKey != null)
			{
				// Mono signs SHA-256 with any RSA key and can't reopen its key containers by name: the key is used as is
				if (Type.GetType("Mono.Runtime") != null)
					return rsaPrivateKey;

				// Only CSP-backed RSA keys are rewrapped; any other RSA implementation is returned
				// as it is.
				using (var rsaPrivateKeyCsp = rsaPrivateKey as RSACryptoServiceProvider)
				{
					if (rsaPrivateKeyCsp != null)
					{
						using (var rsa256RawProvider = new RSACryptoServiceProvider())
						{
							// get the container info of the default RSA provider
							var containerInfo = rsa256RawProvider.CspKeyContainerInfo;

							// The temporary provider is consulted only for the provider type and
							// name that a default RSACryptoServiceProvider reports. The container
							// name and key number come from the certificate's key, and
							// UseExistingKey makes opening fail rather than create a new key.
							var csp = new CspParameters(
								containerInfo.ProviderType,
								containerInfo.ProviderName,
								rsaPrivateKeyCsp.CspKeyContainerInfo.KeyContainerName)
							{
								KeyNumber = (int)rsaPrivateKeyCsp.CspKeyContainerInfo.KeyNumber,
								Flags = CspProviderFlags.UseExistingKey,
							};
							// The new provider opens the same key under that provider type; the
							// certificate's own key object is disposed by the enclosing using, and
							// the caller owns the returned one.
							return new RSACryptoServiceProvider(csp);
						}
					}
				}

                return rsaPrivateKey;
			}

			var ecPrivateKey = certificate.GetECDsaPrivateKey();
			if (ecPrivateKey != null)
				return ecPrivateKey;

			var dsaPrivateKey = certificate.GetDSAPrivateKey();
			if (dsaPrivateKey != null)
				return dsaPrivateKey;

			// fall back to the legacy PrivateKey property
			return certificate.PrivateKey;
		}
	}

	/// <summary>
	/// Generic version of the outgoing SOAP message class; adds the ParameterObject property of the specified type and implements serialization
	/// </summary>
	internal class SoapOutgoingMessage<T> : SoapOutgoingMessage where T : class, new()
	{
		protected SoapOutgoingMessage(string action, string url)
			: base(action, url)
		{
			// Every generic message starts with a new T, so BuildDocument's check for a parameter
			// object passes even if the caller never assigns one.
			this.ParameterObject = new T();
		}

		/// <summary>
		/// Gets or sets the object holding the request parameters
		/// </summary>
		public T ParameterObject
		{
			get
			{
				// Casts the stored object back to T; values set through this property are always a
				// T.
				return (T)ParameterObjectInternal;
			}
			set
			{
				ParameterObjectInternal = value;
			}
		}
	}

	/// <summary>
	/// EET v2 request to the Trzba method
	/// </summary>
	internal class Trzba2SoapRequest : SoapOutgoingMessage<PortalEET.SoapReference2.TrzbaType>
	{
		/// <summary>
		/// No action means no addressing headers and no Action id, so the signature covers the Body
		/// plus any Timestamp that has an id.
		/// </summary>
		public Trzba2SoapRequest()
			: base(null, null)
		{ }

		/// <summary>
		/// The url is only stored in Url; it is not turned into a wsa:To header.
		/// </summary>
		public Trzba2SoapRequest(string url)
			: base(null, url)
		{ }

		public override void WriteToStream(Stream stream)
		{
			// PG rejects messages with XML declaration present
			this.WriteToStream(stream, includeStartDocument: false);
		}
	}

	internal class TrzbaSoapRequest : SoapOutgoingMessage<PortalEET.SoapReference.TrzbaType>
	{
		/// <summary>
		/// Same shape as the v2 request, but bound to the SoapReference TrzbaType.
		/// </summary>
		public TrzbaSoapRequest()
			: base(null, null)
		{ }

		public TrzbaSoapRequest(string url)
			: base(null, url)
		{ }

		public override void WriteToStream(Stream stream)
		{
			// PG rejects messages with XML declaration present
			this.WriteToStream(stream, includeStartDocument: false);
		}
	}

	/// <summary>
	/// EET v2 SOAP response message
	/// </summary>
	internal class Trzba2SoapResponse : SoapIncomingMessage<PortalEET.SoapReference2.OdpovedType>
	{
		public Trzba2SoapResponse() : base() { }

		/// <summary>
		/// rawData is passed unchanged to the base constructor.
		/// </summary>
		public Trzba2SoapResponse(byte[] rawData) : base(rawData) { }
	}

	/// <summary>
	/// EET SOAP response message
	/// </summary>
	internal class TrzbaSoapResponse : SoapIncomingMessage<PortalEET.SoapReference.OdpovedType>
	{
		public TrzbaSoapResponse() : base() { }

		/// <summary>
		/// rawData is passed unchanged to the base constructor.
		/// </summary>
		public TrzbaSoapResponse(byte[] rawData) : base(rawData) { }
	}
}
