/*
 * Moves framed XML messages over a socket and converts them to and from objects. On the wire, each
 * message is a 4-byte big-endian length followed by that many payload bytes. WriteMessageBytes
 * adds that prefix and ReadMessageBytes strips it. SerializeMessage produces indented UTF-8 XML
 * with a declaration for sending. DeserializeMessage and ConvertBytesToString choose a text
 * encoding for received bytes: first from a byte order mark or zero-byte pattern, then from the
 * XML declaration's encoding attribute, and otherwise UTF-8. The response-code tables turn a
 * terminal result code into localized or fixed English text, or null for codes they do not list.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;


namespace EPlatby.Communication
{
    internal static class Helper
	{

        /// <summary>
        /// Blocks until the 4-byte prefix and then the full payload it announces have arrived, and
        /// returns only the payload.
        /// </summary>
        public static byte[] ReadMessageBytes(Socket socket)
        {
            if (socket == null)
            {
                throw new ArgumentNullException("client");
            }

            int messageLength = ReadMessageLength(socket);

            return ReadBytes(socket, messageLength);
        }
        private static int ReadMessageLength(Socket socket)
        {
            byte[] lengthBuffer = ReadBytes(socket, 4);

            // The four prefix bytes are combined most significant first; for example 00 00 01 2C
            // gives 0x12C, which is 300.
            int length =
                (lengthBuffer[0] << 24) |
                (lengthBuffer[1] << 16) |
                (lengthBuffer[2] << 8) |
                (lengthBuffer[3]);

            // When the first prefix byte is 0x80 or higher, the shift puts a 1 into the int sign
            // bit and the result is negative, so valid lengths run from 0 to Int32.MaxValue.
            if (length < 0)
            {
                throw new InvalidDataException(String.Format("Invalid message length '{0}'.", length));
            }

            return length;
        }
        /// <summary>
        /// Returns an array of exactly length bytes; a length of 0 gives an empty array without
        /// calling Receive.
        /// </summary>
        private static byte[] ReadBytes(Socket socket, int length)
        {
            // The buffer grows as data actually arrives instead of being sized up front from the prefix.
            byte[] bytes = new byte[Math.Min(length, 8192)];
            int totalBytes = 0;
            int bytesRead;

            while (totalBytes < length)
            {
                if (totalBytes == bytes.Length)
                {
                    // The buffer doubles but is capped at length, so the final array has no spare
                    // bytes; for 20000 it grows 8192, 16384, 20000. The long arithmetic keeps the
                    // doubling from overflowing int on very large lengths.
                    Array.Resize(ref bytes, (int)Math.Min((long)length, (long)bytes.Length * 2));
                }
                // Receive can return fewer bytes than asked for, which is why the loop repeats
                // until the total reaches length.
                bytesRead = socket.Receive(bytes, totalBytes, bytes.Length - totalBytes, SocketFlags.None);
                totalBytes += bytesRead;
                // A read of zero bytes means the peer has shut down the connection before the
                // announced length arrived.
                if (bytesRead < 1)
                {
                    throw new InvalidOperationException("The remote host unexpectedly closed the connection.");
                }
            }
            return bytes;
        }


        public static void WriteMessageBytes(Socket socket, byte[] data)
        {
            if (socket == null)
            {
                throw new ArgumentNullException("socket");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Prefix and payload go into one buffer so that the whole frame is handed to a single
            // Send call.
            byte[] lengthBuffer = new byte[4 + data.Length];
            // Writes the length most significant byte first, matching ReadMessageLength; a
            // 300-byte payload gets the prefix 00 00 01 2C.
            lengthBuffer[0] = (byte)((0xff000000 & data.Length) >> 24);
            lengthBuffer[1] = (byte)((0x00ff0000 & data.Length) >> 16);
            lengthBuffer[2] = (byte)((0x0000ff00 & data.Length) >> 8);
            lengthBuffer[3] = (byte)((0x000000ff & data.Length));
            Array.Copy(data, 0, lengthBuffer, 4, data.Length);
            socket.Send(lengthBuffer);
        }


        /// <summary>
        /// Convert Bytes to String Using appropriate Encoding.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ConvertBytesToString(byte[] data)
        {
            Encoding encoding;

            // Same decoding, with the detected encoding discarded.
            return ConvertBytesToString(data, out encoding);
        }

        public static string ConvertBytesToString(byte[] data, out Encoding encoding)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // When neither a byte pattern nor an XML declaration yields an encoding, UTF-8 is
            // used.
            encoding = DetectEncoding(data) ?? Encoding.UTF8;
            return encoding.GetString(data);
        }


        /// <summary>
        ///     Try's to detect and return the encoding of raw bytes.
        /// </summary>
        /// <param name="rawBytes">
        ///     The raw bytes to be examined.
        /// </param>
        /// <returns>
        ///     The encoding of the specified byte array; otherwise <see langword="null"/>.
        /// </returns>
        private static Encoding DetectEncoding(Byte[] rawBytes)
        {
            if (rawBytes == null)
            {
                throw new ArgumentNullException("rawBytes");
            }
            // An empty array gives null, so callers fall back to UTF-8.
            if (rawBytes.Length < 1)
            {
                return null; // Nothing to read.
            }

            #region Detect encoding based on BOM.

            // For more details regarding this step,
            // read this http://msdn.microsoft.com/en-us/library/system.text.encoding.bodyname.aspx 

            if (rawBytes.Length >= 2)
            {
                // FE FF is the UTF-16 big-endian byte order mark.
                if (rawBytes[0] == 0xFE && rawBytes[1] == 0xFF)
                {
                    return new UnicodeEncoding(true, true);
                }

                // FF FE starts both the UTF-16 LE and the UTF-32 LE marks; two following zero
                // bytes select UTF-32 LE.
                if (rawBytes[0] == 0xFF && rawBytes[1] == 0xFE)
                {
                    // UTF-16 LE and UTF-32 LE BOM can clash, check for UTF-32 null suffix.
                    if (rawBytes.Length >= 4 && rawBytes[2] == 0x00 && rawBytes[3] == 0x00)
                    {
                        return new UTF32Encoding(false, true);
                    }
                    return new UnicodeEncoding(false, true);
                }
                
                // EF BB BF is the UTF-8 byte order mark.
                if (rawBytes.Length >= 3 &&
                   rawBytes[0] == 0xEF &&
                   rawBytes[1] == 0xBB &&
                   rawBytes[2] == 0xBF)
                {
                    return Encoding.UTF8;
                }
                
                // This must be tested before the plain 00 00 case below, since 00 00 FE FF also
                // begins with two zero bytes.
                if (rawBytes.Length >= 4 && rawBytes[0] == 0x00 && rawBytes[1] == 0x00 && rawBytes[2] == 0xFE && rawBytes[3] == 0xFF)
                {
                    return new UTF32Encoding(true, true);
                }
                
                // From here on no byte order mark is present, and the zero bytes around an ASCII
                // '<' indicate the width: 00 00 00 3C is read as UTF-32 big-endian.
                if (rawBytes[0] == 0x00 && rawBytes[1] == 0x00)
                {
                    return new UTF32Encoding(true, false);
                }
                
                // For example 3C 00 00 00, little-endian UTF-32.
                if (rawBytes.Length >= 4 && rawBytes[2] == 0x00 && rawBytes[3] == 0x00)
                {
                    return new UTF32Encoding(false, false);
                }
                
                // For example 00 3C, big-endian UTF-16; the false second argument means no byte
                // order mark is expected.
                if (rawBytes[0] == 0x00)
                {
                    return new UnicodeEncoding(true, false);
                }
                
                // For example 3C 00, little-endian UTF-16.
                if (rawBytes[1] == 0x00)
                {
                    return new UnicodeEncoding(false, false);
                }
            }

            #endregion

            #region Detect encoding based on xml declaration, if present.

            // For more details regarding this step,
            // read this http://www.w3.org/TR/REC-xml/#sec-guessing

			string xmlString;

            // The declaration uses only ASCII characters, so reading as ASCII recovers it from any
            // ASCII-compatible encoding; other bytes become '?'.
            using (MemoryStream ms = new MemoryStream(rawBytes))
            {
                using (StreamReader reader = new StreamReader(ms, Encoding.ASCII))
                {
                    do
                    {
                        // Reading repeats while the line is blank and the memory stream still
                        // reports unread bytes, so leading blank lines are skipped.
                        xmlString = reader.ReadLine();
                        // Preamble may pose a problem (e.g. when using UTF8 encoding 
                        // there appears to be character before '<?xml' literal), 
                        // so read until declaration is found.
                    } while (String.IsNullOrWhiteSpace(xmlString) && ms.Position < ms.Length);
                }
            }

            // Only this single line is searched; when it has no declaration or no encoding
            // attribute, the result is null.
            return GetEncodingFromXmlDeclaration(xmlString);

            #endregion
        }

        /// <summary>
        ///     Retrieves encoding from the given xml declaration.
        /// </summary>
        /// <param name="input">
        ///     A string containing xml declaration.
        /// </param>
        /// <returns>
        ///     A valid instance of <see cref="Encoding"/> if encoding is detected from the given xml declaration; otherwise null.
        ///     Returns null if <paramref name="input"/> is null.
        /// </returns>
        private static Encoding GetEncodingFromXmlDeclaration(string input)
        {
            if (input != null)
            {
                // Matches "<?xml", then any attributes up to "encoding", then captures the value
                // in the enc group with or without quotes, up to the closing "?>"; matching
                // ignores case.
                const string Pattern = @"\<\s*\?\s*xml\s+[^>]*?encoding\s*=\s*(?<enc>[""']?[^""'\s?]*[""']?)[^?]*\?\s*\>";
                Match m = Regex.Match(input, Pattern, RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    string encodingString = m.Result("${enc}");
                    // Quotes and spaces are trimmed, so encoding="utf-8" ends up as utf-8.
                    encodingString = encodingString.Trim(new char[] { '\"', ' ', '\'' });
                    if (!String.IsNullOrEmpty(encodingString))
                    {
                        // A name that .NET does not recognize makes Encoding.GetEncoding throw
                        // rather than return null.
                        return Encoding.GetEncoding(encodingString);
                    }
                }
            }

            return null;
        }

        #region Serialization and deserialization
        ///<summary>
        ///Serializes the specified object and write the generated xml into the stream.
        ///</summary>
        ///<param name="obj">Object to serialize</param>
        ///<param name="stream">Stream, where serialized object will be written</param>
        ///<param name="includeXmlDeclaration"><see langref="true"/> to include xml declaration in the stream, <see langref="false"/> otherwise.</param>
        ///<param name="encoding">Encoding to use, if it is <see langref="null"/>, <see cref="UTF8Encoding"/> without byte order mark will be used.</param>
        private static void XmlSerializeObjectToStream(object obj, Stream stream, bool includeXmlDeclaration, Encoding encoding)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Indented output; without an explicit encoding this is UTF-8 with no byte order mark,
            // so the bytes begin directly with the declaration or the root tag.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                Encoding = encoding ?? new UTF8Encoding(false),
                OmitXmlDeclaration = !includeXmlDeclaration
            };

            // Disposing the writer flushes all buffered XML into the stream before the caller
            // reads it; the stream itself stays open because CloseOutput defaults to false.
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                XmlSerializeObjectToWriter(obj, writer);
            }
        }

        ///<summary>
        /// Serializes the specified object and write the generated xml into the XmlWriter.
        ///</summary>
        ///<param name="obj">Object to serialize</param>
        ///<param name="writer">XmlWriter</param>
        internal static void XmlSerializeObjectToWriter(object obj, XmlWriter writer)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding its
            // default xsi and xsd namespace declarations to the root element.
            ns.Add("", "");
            // A new serializer is built from the object's runtime type on each call, with an empty
            // default namespace.
            XmlSerializer serializer = new XmlSerializer(obj.GetType(), "");

            serializer.Serialize(writer, obj, ns);
        }
        #endregion

        #region Serialization and deserialization
        /// <summary>
        /// Serializes the specified message and returns serialized output.
        /// </summary>
        /// <param name="message">Message to serialize.</param>
        /// <returns>Serialized message.</returns>
		public static byte[] SerializeMessage(object message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("request");
            }
            byte[] data;
            using (MemoryStream stream = new MemoryStream())
            {
                // Always writes an XML declaration, using the default UTF-8 encoding without a
                // byte order mark.
                XmlSerializeObjectToStream(message, stream, true, null);
                // The stream is rewound because writing left its position at the end.
                stream.Position = 0L;
                data = new byte[stream.Length];
                // The empty loop copies the stream into data, advancing offset until Read returns
                // 0.
                for (int bytesRead, offset = 0; (bytesRead = stream.Read(data, offset, data.Length - offset)) > 0; offset += bytesRead)
                {
                }
            }
            return data;
        }

		/// <summary>
        /// Deserializes specified data that contains serialized message.
        /// </summary>
        /// <param name="data">Serialized message.</param>
        /// <returns>Deserialized message.</returns>
		public static T DeserializeMessage<T>(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The same detection as ConvertBytesToString, with UTF-8 as the fallback.
            Encoding encoding = DetectEncoding(data) ?? Encoding.UTF8;

            XmlSerializer serializer = new XmlSerializer(typeof(T), "");

            T resultMessage;
            using (MemoryStream ms = new MemoryStream(data))
            {
                // With byte order mark detection turned on, a mark in the data takes precedence
                // over the encoding passed in.
                using (StreamReader reader = new StreamReader(ms, encoding, true))
                {
                    resultMessage = (T)serializer.Deserialize(reader);
                }
            }

            // When the result is one of these response types, the undecoded bytes are kept in its
            // OriginalData.
            CardServiceResponse cardServiceResponse = (object)resultMessage as CardServiceResponse;
            if (cardServiceResponse != null)
            {
                cardServiceResponse.OriginalData = data;
            }
            ServiceResponse serviceResponse = (object)resultMessage as ServiceResponse;
            if (serviceResponse != null)
            {
                serviceResponse.OriginalData = data;
            }

            return resultMessage;
        }
        #endregion
		
        internal static string XmlFormatDecimal(decimal value)
        {
            // Uses a dot separator with at least two and at most five decimals; 12.5 gives "12.50"
            // and 3.1234567 rounds to "3.12346".
            return value.ToString("#0.00###", System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        #region Response Codes
        internal static string GetTranslatedErrorMessage(string responseCode)
        {
            // Returns localized text for only a subset of codes; null tells the caller that no
            // translation exists, and GetErrorMessage covers more codes.
            switch (responseCode)
            {
                case "51":
                case "901":
                case "20008":
                    // These three codes share one resource whose {0} placeholder receives the
                    // code, so "901" appears inside the message text.
                    return String.Format(ETrzby.Properties.Resources.EPRC_EXPIRED_CARD_0, responseCode);
                case "52":
                    return ETrzby.Properties.Resources.EPRC_PIN_ATTEMPTS_REACHED;
                case "58":
                    return ETrzby.Properties.Resources.EPRC_INVALID_CARD; 
                case "60":
                    return ETrzby.Properties.Resources.EPRC_UNKNOWN_ACCOUNT;
                case "70":
                    return ETrzby.Properties.Resources.EPRC_UNKNOWN_ISSUER;
                case "76":
                    return ETrzby.Properties.Resources.EPRC_INSUFFICIENT_FUNDS;
                case "94":
                    return ETrzby.Properties.Resources.EPRC_LIMIT_EXCEEDED;
                case "200":
                    return ETrzby.Properties.Resources.EPRC_INVALID_ACCOUNT;
                case "201":
                    return ETrzby.Properties.Resources.EPRC_INCORRECT_PIN;
                case "202":
                    return ETrzby.Properties.Resources.EPRC_AMOUNT_UNDER_MIN_LIMIT;
                case "900":
                    return ETrzby.Properties.Resources.EPRC_PIN_ATTEMPTS_EXCEEDED;
                case "903":
                    return ETrzby.Properties.Resources.EPRC_STOLEN_CARD;
                case "10002":
                    return ETrzby.Properties.Resources.EPRC_MERCHANT_CANCELLED;
                case "10003":
                    return ETrzby.Properties.Resources.EPRC_CUSTOMER_CANCELLED;
                case "20001":
                    return ETrzby.Properties.Resources.EPRC_TERMINAL_IS_BUSY;
                case "20003":
                    return ETrzby.Properties.Resources.EPRC_CARD_NOT_INSERTED;
                case "20007":
                    return ETrzby.Properties.Resources.EPRC_UNSUPPORTED_CARD;
                case "20010":
                    return ETrzby.Properties.Resources.EPRC_BATTERY_DISCHARGED;
                case "20011":
                    return ETrzby.Properties.Resources.EPRC_WRONG_CURRENCY;

                default:
                    // Unlisted codes, including null, give null.
                    return null;
            }
        }

        internal static string GetErrorMessage(string responseCode)
        {
            // Fixed English text for a wider set of codes than the localized table, including
            // negative codes as strings such as "-1".
            switch (responseCode)
            {
                case "50":
                    return "General error";
                case "51":
                    return "Expired card";
                case "52":
                    return "Number of PIN attempts reached";
                case "55":
                    return "Invalid transaction";
                case "56":
                    return "Incorrect transaction type";
                case "58":
                    return "Invalid card";
                case "59":
                    return "Invalid transaction";
                case "60":
                    return "Unknown account";
                case "64":
                    return "Card data error";
                case "70":
                    return "Unknown issuer";
                case "73":
                    return "Issuer unavailable";
                case "74":
                    return "Issuer not responding for authorization";
                case "76":
                    return "Insufficient funds";
                case "78":
                    return "Duplicate transaction";
                case "82":
                    return "Cashbacklimit exceeded";
                case "88":
                    return "Hold the card";
                case "94":
                    return "Limit exceeded";
                case "95":
                    return "Invalid amount";
                case "101":
                    return "Unable to authorize, call 101";
                case "102":
                    return "Unable to authorize, call 102";
                case "200":
                    return "Invalid account";
                case "201":
                    return "Incorrect PIN";
                case "202":
                    return "Amount under MIN limit";
                case "898":
                    return "Incorrect MAC";
                case "900":
                    return "Number of PIN attempts exceeded";
                case "901":
                    return "Expired card";
                case "902":
                    return "Card on black list";
                case "903":
                    return "Stolen card";
                case "909":
                    return "Hold the card";
                case "10000":
                    return "Transaction not initiated";
                case "10001":
                    return "Declined Off-line";
                case "10002":
                    return "Merchant cancelled";
                case "10003":
                    return "Customer cancelled";
                case "10004":
                    return "Technical reversal – automatic in transaction error";
                case "10005":
                    return "Signature reversal – signature rejected";
                case "10006":
                    return "Error of signature reversal processing";
                case "10007":
                    return "Reversal processing error";
                case "10011":
                    return "Error EMVZ1";
                case "10012":
                    return "Error EMVZ2";
                case "10013":
                    return "Error EMVZ3";
                case "10101":
                    return "Communication error during authorization";
                case "10201":
                    return "INCORRECT TRAN ID";
                case "10202":
                    return "PREAUTH PROCESSED";
                case "10203":
                    return "INCORRECT CARD HASH";
                case "20000":
                    return "INCORRECT STATE";
                case "20001":
                    return "TERMINAL IS BUSY";
                case "20003":
                    return "CARD NOT INSERTED";
                case "20002":
                    return "CARD WAS PRESENT";
                case "20004":
                    return "READ CARD CANCELED";
                case "20005":
                    return "ENTER CARD ERROR";
                case "20006":
                    return "READ CARD ERROR";
                case "20007":
                    return "UNSUPPORTED CARD";
                case "20008":
                    return "EXPIRED CARD";
                case "20009":
                    return "CARD FALLBACK ERR";
                case "20010":
                    return "BATTERY DISCHARGED";
                case "20011":
                    return "DIFFEREND CURRENCY CODE";
                case "20012":
                    return "DIFFERENT AMOUNT";
                case "20013":
                    return "LAST TRANSACTION FAILURE";
                case "20014":
                    return "LAST TRANSACTION MISSING";
                case "-1":
                    return "RESPONSE ERROR";
                case "-5001":
                    return "ERROR CONNECTION TO GATEWAY";
                default:
                    // Any other code, including null, gives null.
                    return null;
            }

        }

        #endregion
    }
}
