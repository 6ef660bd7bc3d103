/*
 * Reads and writes the Alcatraz key document and extracts Alcatraz error codes.
 * LoadAlcatrazDocument pulls the public key and the encrypted private key out of XML held in a COM
 * stream. SaveAlcatrazDocument writes them back in the same /Alcatraz shape and adds a
 * PublicKeyHash attribute. CalculateThumbprint derives that attribute as the SHA-256 of the key
 * bytes inside the PEM armor.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Diagnostics;

namespace raldezo.Alcatraz
{
    class AlcatrazServiceHelper
    {
        /// <summary>
        /// The switch is named after the class in lower case, and its default value "1" keeps
        /// tracing on unless configuration overrides it.
        /// </summary>
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(AlcatrazServiceHelper).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(AlcatrazServiceHelper).ToString(), "1");

        /// <summary>
        /// Each byte becomes two lower-case hex digits; for example, {0x0A, 0xFF} becomes "0aff".
        /// </summary>
        public static String ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }

            return hex.ToString();
        }

        /// <summary>
        /// Drops every line that contains the BEGIN or END PUBLIC KEY marker, joins the remaining
        /// lines and base64-decodes them; FromBase64String skips the line breaks that AppendLine
        /// adds. The result is the 64-character lower-case hex SHA-256 of the decoded bytes.
        /// Content that is not valid base64 throws FormatException.
        /// </summary>
        public static String CalculateThumbprint(String publicKey)
        {
            StringReader sr = new StringReader(publicKey);
            String str;
            StringBuilder sb = new StringBuilder();
            while ((str = sr.ReadLine()) != null)
            {
                if (!(str.Contains("-----BEGIN PUBLIC KEY-----") ||
                    str.Contains("-----END PUBLIC KEY-----"))
                    )
                {
                    sb.AppendLine(str);
                }
            }

            Byte[] derEncodedKey = Convert.FromBase64String(sb.ToString());
            using (SHA256 sha = SHA256.Create())
            {
                return ByteArrayToString(sha.ComputeHash(derEncodedKey));
            }
        }

        public static int? ExtractAlcatrazError(Exception ex)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ExtractAlcatrazError|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), ex.GetType(), ex.Message));

            int? result = null;
            // Matches by type name only, so an AlcatrazException from any namespace qualifies. Any
            // other exception, or one without an ErrorCode entry, yields null.
            if ("AlcatrazException".Equals(ex.GetType().Name) && ex.Data.Contains("ErrorCode"))
            {
                result = Convert.ToInt32(ex.Data["ErrorCode"]);
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ExtractAlcatrazError|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), result));
            return result;
        }

        public static void LoadAlcatrazDocument(IStream alcatrazInputDoc, out string publicKey, out string encryptedPrivateKey)
        {
            using (Dialog.Goblin.StreamAdaptor streamAdp = new Dialog.Goblin.StreamAdaptor(alcatrazInputDoc))
            {
                XmlDocument alcatrazInputDocument = new XmlDocument() { XmlResolver = null };
                // Rewinds first so the whole document is read, whatever position the stream was
                // left at.
                streamAdp.Seek(0, SeekOrigin.Begin);
                alcatrazInputDocument.Load(streamAdp);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|AlcatrazLogin.doc|{1}", ssIntf.DisplayName, alcatrazInputDocument.OuterXml));
                // A missing PublicKey or EncryptedPrivateKey element sets the matching out value
                // to null instead of throwing.
                XmlElement publicKeyElement = alcatrazInputDocument.SelectSingleNode("/Alcatraz/PublicKey") as XmlElement;
                publicKey = publicKeyElement == null ? null : publicKeyElement.InnerText;
                XmlElement encryptedPrivateKeyElement = alcatrazInputDocument.SelectSingleNode("/Alcatraz/EncryptedPrivateKey") as XmlElement;
                encryptedPrivateKey = encryptedPrivateKeyElement == null ? null : encryptedPrivateKeyElement.InnerText;
            }
        }
        public static void SaveAlcatrazDocument(IStream alcatrazOutputDoc, string publicKey, string encryptedPrivateKey)
        {
            Stream stream;
            bool msxml2 = false;

            // For an MSXML DOM target, the XML is buffered in a MemoryStream and handed to the
            // DOM's load after writing; any other target is written through the stream adaptor
            // directly.
            if (alcatrazOutputDoc is NETMSXML2.DOMDocument)
            {
                stream = new MemoryStream();
                msxml2 = true;
            }
            else
            {
                stream = new Dialog.Goblin.StreamAdaptor(alcatrazOutputDoc);
            }

            using (stream)
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;
                using (XmlWriter xmlw = XmlWriter.Create(stream, settings))
                {
                    xmlw.WriteStartDocument();
                    xmlw.WriteStartElement("Alcatraz");
                    string PublicKeyHash = CalculateThumbprint(publicKey);
                    xmlw.WriteAttributeString("PublicKeyHash", PublicKeyHash);
                    xmlw.WriteStartElement("PublicKey");
                    xmlw.WriteValue(publicKey);
                    xmlw.WriteEndElement();
                    xmlw.WriteStartElement("EncryptedPrivateKey");
                    xmlw.WriteValue(encryptedPrivateKey);
                    xmlw.WriteEndElement();
                    xmlw.WriteEndElement();
                    xmlw.WriteEndDocument();
                }

                // The writer has been disposed by this point, which pushed its buffered output
                // into the stream. The settings leave CloseOutput off, so the stream is still open
                // for this flush and for ToArray.
                stream.Flush();

                if (msxml2)
                {
                    byte[] bytes = ((MemoryStream)stream).ToArray();
                    // A false return from load means the DOM rejected the bytes, and that is
                    // reported as a COMException.
                    if (!((NETMSXML2.DOMDocument)alcatrazOutputDoc).load(bytes))
                    {
                        throw new System.Runtime.InteropServices.COMException("Nepodařilo se načíst XML.");
                    }
                }
            }
        }
    }
}
