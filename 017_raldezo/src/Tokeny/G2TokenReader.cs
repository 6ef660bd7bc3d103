/*
 * Extends the token reader with XML export and freshness checks. The constructor lets the base
 * class parse the token, then derives expiry and freshness times from the exp and iat claims.
 * ToXml turns a dictionary of claims into an XmlDocument that carries the raw token, with nested
 * JSON converted to XML elements and time claims rewritten as readable timestamps. Constructor,
 * Dispose and ToXml write entry and exit trace lines when the switch is on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace raldezo.Tokeny
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [System.ComponentModel.Description("Implementace SimpleTokenReaderu pro potřeby G2 AISů")]
    internal class G2TokenReader : SimpleTokenReader
    {
        /// <summary>
        /// The switch is named after the lowercased ComClient type name and has the default value
        /// "1", so tracing is on unless configuration turns it off. Lines are tagged "+" on entry
        /// and "-" on exit with an ISO 8601 timestamp.
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComClient).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ComClient).ToString(), "1");
        #region Vlastnosti
        private readonly string encodedToken;
        public DateTime? ExpiredTime { get; private set; }
        public DateTime? FreshTime { get; private set; }
        public bool InsertXmlDeclaration { get; set; }
        /// <summary>
        /// These are lifted comparisons. With no exp claim ExpiredTime is null and Expired is
        /// false, and with no iat claim Fresh is false.
        /// </summary>
        public bool Expired => ExpiredTime < DateTime.Now;
        public bool Fresh => FreshTime > DateTime.Now;
        #endregion
        public G2TokenReader(string encodedToken) : base(encodedToken)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+G2TokenReader.ctor|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            this.encodedToken = encodedToken;
            ExpiredTime = ValidTo;
            // A token counts as fresh for 16 hours after its iat time; for example, iat at 08:00
            // local gives FreshTime at 00:00 the next day.
            FreshTime = ValidFrom?.AddHours(16);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-G2TokenReader.ctor|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// This hides rather than overrides the base Dispose, so these lines run only when called
        /// through a G2TokenReader reference. A call through SimpleTokenReader, IDisposable or the
        /// finalizer reaches only the base version.
        /// </summary>
        public void Dispose()
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+G2TokenReader.Dispose|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            ExpiredTime = null;
            FreshTime = null;
            base.Dispose();
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-G2TokenReader.Dispose|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        public override XmlDocument ToXml(Dictionary<string, System.Object> part)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+G2TokenReader.ToXml|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            // The root element is "data", and the undecoded token is always its first child.
            var doc = new XDocument(new XElement("data"));
            doc.Root.Add(new XElement("token", encodedToken));

            foreach (KeyValuePair<string, object> p in part)
            {
                // Values whose text is a JSON object or array become a subtree rooted at an
                // element named after the key, reparsed into a standalone XElement. A null value
                // makes ToString throw here.
                if (IsValidJson(p.Value.ToString()))
                {
                    XNode node = JsonConvert.DeserializeXNode(p.Value.ToString(), p.Key);
                    doc.Root.Add(XElement.Parse(node.ToString()));
                    continue;
                }
                string value;
                switch (p.Key)
                {
                    // The iat and exp entries ignore the value passed in and use this token's own
                    // ValidFrom and ValidTo in local time without offset. If the claim is missing
                    // or not numeric, the element is written empty.
                    case "iat":
                        value = ValidFrom?.ToString("yyyy-MM-ddTHH:mm:ss");
                        break;
                    case "exp":
                        value = ValidTo?.ToString("yyyy-MM-ddTHH:mm:ss");
                        break;
                    default:
                        value = p.Value.ToString();
                        break;
                }

                // Keys become element names, so a key that is not a valid XML name makes XElement
                // throw.
                doc.Root.Add(new XElement(p.Key, value));
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-G2TokenReader.ToXml|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return ToXmlDocument(doc);
        }

        private XmlDocument ToXmlDocument(XDocument xDocument)
        {
            // With XmlResolver set to null, loading resolves no external entities or DTDs.
            var xmlDocument = new XmlDocument { XmlResolver = null };
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);

                var root = xmlDocument.DocumentElement;
                // The declaration is optional and has to be inserted before the root element.
                if (InsertXmlDeclaration)
                {
                    var xmlDeclaration = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
                    xmlDocument.InsertBefore(xmlDeclaration, root);
                }
            }
            return xmlDocument;
        }


        private bool IsValidJson(string strInput)
        {
            if (string.IsNullOrWhiteSpace(strInput)) { return false; }
            else
            {
                strInput = strInput.Trim();
                // Only text shaped like an object or array is handed to the parser, so plain
                // scalars return false without raising an exception. Any parse failure also gives
                // false.
                if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                    (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
                {
                    try
                    {
                        Newtonsoft.Json.Linq.JToken.Parse(strInput);
                        return true;
                    }
                    catch (JsonReaderException)
                    {
                        return false;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
