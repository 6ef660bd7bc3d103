/*
 * Wraps the user settings XmlDocument with typed accessors. Most of them read a fixed path on each
 * access, and some write back into the same document by creating or updating elements. The two
 * certificate descriptions are built lazily from the document and cached until XmlUser is
 * replaced. ToXml returns the raw text, while ToXml(elementName, writer) writes a copy whose
 * HesloLekare and Pin values have gone through CoverValue. Paths starting with Uzivatel are
 * relative to the document, so they match only when Uzivatel is the root element.
 */
namespace valvivex.eNeschopenka {
    using valvivex.eNeschopenka.dto;
    using valvivex.eNeschopenka.Helpers;
    using valvivex.eNeschopenka.logger;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Xml;

    [ComVisible(false)]
    [Guid("F9A1DCA0-3686-4233-A949-4D724DBE6861")]

    public class UserXml : IDisposable {

        #region PROPERTY

        public Boolean Disposing { get; private set; } = false;

        private int _timeout = 30000;

        /// <summary>
        /// Replacing the document disposes and drops both cached certificate descriptions, so they
        /// are rebuilt from the new document.
        /// </summary>
        public XmlDocument XmlUser {
            get {
                return inner;
            }
            set {
                inner = value;
                SslCertificateInfo?.Dispose();
                UserCertificate?.Dispose();
                SslCertificateInfo = null;
                UserCertificate = null;
            }
        }

        private XmlDocument inner {
            get;
            set;
        }

        /// <summary>
        /// Uses Uzivatel/Timeout in milliseconds when it parses as an int, and 30000 otherwise. For
        /// example, an empty value or text such as abc gives 30000.
        /// </summary>
        public int Timeout {
            get {
                int result = _timeout;
                string timeout = XmlUser.SelectSingleNode(@"Uzivatel/Timeout")?.InnerText;
                if (!string.IsNullOrEmpty(timeout) && int.TryParse(timeout, out int timeout2)) {
                    result = timeout2;
                }
                return result;
            }
        }

        /// <summary>
        /// Reading stores the parsed value in ComStarter.LastInvoke, and returns 1 when the element
        /// is missing.
        /// </summary>
        public int ServerID {
            get {
                ComStarter.LastInvoke = XmlUser.SelectSingleNode(@"Uzivatel/ServerID")?.InnerText.ToInt(1);
                return ComStarter.LastInvoke ?? 1;
            }
            // Writes only when the element exists. Otherwise the document and
            // ComStarter.LastInvoke are left unchanged.
            set {
                XmlNode serverIDNode = XmlUser.SelectSingleNode(@"/Uzivatel/ServerID");
                if (serverIDNode != null) {
                    ComStarter.LastInvoke = value.ToInt(1);
                    serverIDNode.InnerText = value.ToString();
                }
            }
        }

        /// <summary>
        /// Setting a value when SSLCertifikat/Hash is missing does nothing. The cached
        /// SslCertificateInfo keeps the hash it was built with.
        /// </summary>
        public string SslCertificateHash {
            get {
                return XmlUser.SelectSingleNode(@"Uzivatel/SSLCertifikat/Hash")?.InnerText;
            }
            set {
                XmlNode xmlHash = XmlUser.SelectSingleNode(@"/Uzivatel/SSLCertifikat/Hash");
                if (xmlHash != null) {
                    xmlHash.InnerText = value;
                }
            }
        }

        /// <summary>
        /// Reads as true when the element is missing. The setter appends the element under the root
        /// when needed and stores true or false in lower case.
        /// </summary>
        public bool ShowWaitForm {
            get {
                var @return = true;
                if (XmlUser.SelectSingleNode(@"Uzivatel/ShowWaitForm") != null) {
                    @return = XmlUser.SelectSingleNode(@"Uzivatel/ShowWaitForm").InnerText.ToBool();
                }
                return @return;
            }
            set {
                XmlNode node = XmlUser.SelectSingleNode(@"Uzivatel/ShowWaitForm");
                if (node == null) {
                    node = XmlUser.CreateElement("ShowWaitForm");
                    XmlUser.DocumentElement.AppendChild(node);
                }
                node.InnerText = value.ToString().ToLower();
            }
        }

        /// <summary>
        /// Matches SWNazev anywhere below the root element, and is null when it is absent.
        /// </summary>
        public string SwNazev {
            get {
                return XmlUser.SelectSingleNode(@".//*/SWNazev")?.InnerText;
            }
        }

        /// <summary>
        /// Reads as false when the element is missing.
        /// </summary>
        public bool SignRequired {
            get {
                XmlNode node = XmlUser.SelectSingleNode(@".//*/SignRequired");
                return node?.InnerText.ToBool() ?? false;
            }
        }

        private CertificateInfo sslCertificateInfo = null;
        /// <summary>
        /// Built once, on the first read. In Issuer, &amp;quot; is turned into a quote mark, and
        /// Hash is upper-cased. Missing elements leave those fields unset. Setting null makes the
        /// next read build it again.
        /// </summary>
        public CertificateInfo SslCertificateInfo {
            get {
                if (sslCertificateInfo == null) {
                    sslCertificateInfo = new CertificateInfo();

                    /// !!POZOR!! HODNOTY NEJSOU POVINNÉ PRO KOMUNIKACI

                    XmlUser.AssignIfExists(@".//*/SSLCertifikat/Issuer", (string v) => { sslCertificateInfo.Issuer = v.Replace("&quot;", "\""); });
                    XmlUser.AssignIfExists(@".//*/SSLCertifikat/SerialNumber", (string v) => { sslCertificateInfo.SerialNumber = v; });
                    XmlUser.AssignIfExists(@".//*/SSLCertifikat/Hash", (string v) => { sslCertificateInfo.HashString = v.ToUpper(); });
                }
                return sslCertificateInfo;
            }
            set {
                sslCertificateInfo = value;
            }
        }


        private CertificateInfo userCertificate = null;
        /// <summary>
        /// Built the same way from the OsobniCertifikat section, which also supplies the PIN.
        /// </summary>
        public CertificateInfo UserCertificate {
            get {
                if (userCertificate == null) {
                    userCertificate = new CertificateInfo();

                    XmlUser.AssignIfExists(@".//*/OsobniCertifikat/Hash", (string v) => { UserCertificate.HashString = v.ToUpper(); });
                    XmlUser.AssignIfExists(@".//*/OsobniCertifikat/Issuer", (string v) => { UserCertificate.Issuer = v.Replace("&quot;", "\""); });
                    XmlUser.AssignIfExists(@".//*/OsobniCertifikat/SerialNumber", (string v) => { UserCertificate.SerialNumber = v; });
                    XmlUser.AssignIfExists(@".//*/OsobniCertifikat/Pin", (string v) => { UserCertificate.Pin = v; });
                }
                return userCertificate;
            }
            private set {
                userCertificate = value;
            }
        }

        #endregion

        #region INITIALIZE

        /// <summary>
        /// A null XmlResolver stops the document from resolving external resources such as DTDs
        /// while it loads.
        /// </summary>
        public UserXml() {
            Logger.Method(ssIntf);
            XmlUser = new XmlDocument {
                XmlResolver = null
            };
        }

        public UserXml(string xmlUser) : this() {
            XmlUser.LoadXml(xmlUser);
        }

        public UserXml(XmlReader xmlUser) : this() {
            XmlUser.Load(xmlUser);
        }

        /// <summary>
        /// Replaces the empty document made by this() with the caller's document, which keeps its
        /// own resolver setting.
        /// </summary>
        public UserXml(XmlDocument xmlUser) : this() {
            XmlUser = xmlUser;
        }

        public UserXml(Stream xmlUser) : this() {
            XmlUser.Load(xmlUser);
        }

        #endregion

        /// <summary>
        /// Clears both caches before dropping the document, and a second call does nothing.
        /// </summary>
        public void Dispose() {
            if (Disposing) {
                return;
            }
            Disposing = true;
            SslCertificateInfo = null;
            UserCertificate = null;
            XmlUser = null;
            Logger.Result(ssIntf);
        }

        internal static BooleanSwitch ssIntf = new BooleanSwitch(typeof(UserXml).Name.ToLowerInvariant(), $@"Protokoluje rozhraní {typeof(UserXml)}", "0");

        /// <summary>
        /// The settings are copied by saving them to a memory stream and loading them back, so
        /// CoverValue changes only the copy.
        /// </summary>
        public void ToXml(string elementName, XmlWriter w) {
            XmlDocument doc = new XmlDocument {
                XmlResolver = null
            };
            using (MemoryStream ms = new MemoryStream()) {
                using (XmlWriter mw = XmlWriter.Create(ms)) {
                    XmlUser.Save(mw);
                }
                // Rewinds so the reader starts at the beginning of what was just saved.
                ms.Seek(0, SeekOrigin.Begin);

                using (XmlReader xmlReaderValue = XmlReader.Create(ms)) {
                    doc.Load(xmlReaderValue);
                }
            }

            doc.CoverValue("./*//HesloLekare", '*');
            doc.CoverValue("./*//OsobniCertifikat/Pin", '*');

            // The copied root element is written inside a new element named elementName.
            w.WriteStartElement(elementName);
            doc.DocumentElement.WriteTo(w);
            w.WriteEndElement();
        }

        /// <summary>
        /// Returns the live text without the CoverValue step, and Loop sends this text to
        /// TestServiceStr.
        /// </summary>
        public string ToXml() {
            return XmlUser.OuterXml.ToString();
        }
    }
}
