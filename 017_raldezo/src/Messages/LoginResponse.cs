/*
 * Reads an LdapLogin SOAP reply: the validity flag and session id come from the login result, and
 * the user's name, email and guid come from the AuthInfo element. Each property re-queries the
 * document and builds a fresh AuthInfoW. The login request is built with an XmlWriter. The shared
 * response writer emits this type's isValid attribute, session id and user fields because it is
 * both a LoginResponse and an IAuthInfo.
 */
using System.Text;
using System.Xml;

namespace raldezo.Messages
{
    public class LoginResponse : Response, ILoginResponse, IAuthInfo
    {
        public const string SOAP_ACTION = "http://cz.valvivex.com/IAuth/LdapLogin";

        public LoginResponse(string outStream)
            : base(outStream)
        {
        }

        public string Email
        {
            get
            {
                string email = null;
                // All five user properties read this same element; a reply without AuthInfo gives
                // null for each, and Guid has no value.
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLoginResponse/c:AuthInfo", mgr);
                if (node != null)
                {
                    AuthInfoW authInfo = new AuthInfoW(node);
                    email = authInfo.Email;
                }
                return email;
            }
        }

        public string FirstName
        {
            get
            {
                string firstname = null;
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLoginResponse/c:AuthInfo", mgr);
                if (node != null)
                {
                    AuthInfoW authInfo = new AuthInfoW(node);
                    firstname = authInfo.FirstName;
                }
                return firstname;
            }
        }

        public string FullName
        {
            get
            {
                string fullName = null;
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLoginResponse/c:AuthInfo", mgr);
                if (node != null)
                {
                    AuthInfoW authInfo = new AuthInfoW(node);
                    fullName = authInfo.FullName;
                }
                return fullName;
            }
        }

        public System.Guid? Guid
        {
            get
            {
                System.Guid? guid = null;
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLoginResponse/c:AuthInfo", mgr);
                if (node != null)
                {
                    AuthInfoW authInfo = new AuthInfoW(node);
                    guid = authInfo.Guid;
                }
                return guid;
            }
        }

        public bool IsValid
        {
            get
            {
                bool isValid = false;
                // A missing or empty IsValid element has no text node, so the result stays false.
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLoginResponse/c:LdapLoginResult/c:IsValid/text()", mgr);
                if (node != null)
                {
                    string txt = node.Value;
                    if (txt != null)
                    {
                        // After trimming, XmlConvert.ToBoolean accepts only "true", "false", "1"
                        // and "0"; any other text throws FormatException instead of returning
                        // false.
                        isValid = System.Xml.XmlConvert.ToBoolean(txt.Trim());
                    }
                }
                return isValid;
            }
        }

        public string LastName
        {
            get
            {
                string lastname = null;
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLoginResponse/c:AuthInfo", mgr);
                if (node != null)
                {
                    AuthInfoW authInfo = new AuthInfoW(node);
                    lastname = authInfo.LastName;
                }
                return lastname;
            }
        }

        public string SessionId
        {
            get
            {
                string sessionId = null;
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLoginResponse/c:LdapLoginResult/c:SessionId/text()", mgr);
                if (node != null)
                {
                    string txt = node.Value;
                    if (txt != null)
                    {
                        // Whitespace around the id is stripped. An empty SessionId element has no
                        // text node and gives null, which WriteResponse then writes as an empty
                        // sessionId element.
                        sessionId = txt.Trim();
                    }
                }
                return sessionId;
            }
        }


        public static string GenerateRequestStream(string userName, string password)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settigs = new XmlWriterSettings();
            // Without a declaration, the returned string starts directly with the Envelope
            // element.
            settigs.OmitXmlDeclaration = true;
            settigs.Encoding = new System.Text.UTF8Encoding(false);
            // The writer escapes userName and password, so a & or < in either still yields valid
            // XML.
            using (XmlWriter w = XmlWriter.Create(sb, settigs))
            {
                w.WriteStartDocument();
                // Envelope and Body use the SOAP namespace and LdapLogin switches to the service
                // namespace; the writer emits the needed namespace declarations itself.
                w.WriteStartElement("Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                w.WriteStartElement("Body", "http://schemas.xmlsoap.org/soap/envelope/");
                w.WriteStartElement("LdapLogin", "http://cz.valvivex.com/");
                w.WriteElementString("Username", "http://cz.valvivex.com/", userName);
                w.WriteElementString("PasswordEnc", "http://cz.valvivex.com/", password);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndDocument();
                // The flush moves all buffered output into the builder before ToString;
                // WriteEndDocument has already closed every open element.
                w.Flush();
                return sb.ToString();
            }
        }

        internal static void WriteResponse(ILoginResponse loginResponse, System.IO.Stream sa)
        {
            // No payload callback is passed, because the shared writer adds validity, session id
            // and user fields for a LoginResponse by itself.
            WriteResponse(loginResponse, sa, null);
        }
    }
}
