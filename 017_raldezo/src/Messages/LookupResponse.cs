/*
 * Reads an LdapLookup SOAP reply: a success flag from the lookup result, and the user's name,
 * email and guid from its AuthInfo element. The document is re-queried on every property read. The
 * lookup request is built for one object guid. This type is handed to the shared writer, which
 * adds the isSuccesful attribute and the user fields through its type checks.
 */
using System.Xml;

namespace raldezo.Messages
{
    internal class LookupResponse : Response, ILookupResponse, IAuthInfo
    {
        public const string SOAP_ACTION = "http://cz.valvivex.com/IAuth/LdapLookup";

        public LookupResponse(string outStream)
        : base(outStream)
        {
        }

        public string Email
        {
            get
            {
                string email = null;
                // Every user property reads this same element; when the reply has no AuthInfo,
                // each returns null and Guid has no value.
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLookupResponse/c:AuthInfo", mgr);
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
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLookupResponse/c:AuthInfo", mgr);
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
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLookupResponse/c:AuthInfo", mgr);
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
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLookupResponse/c:AuthInfo", mgr);
                if (node != null)
                {
                    AuthInfoW authInfo = new AuthInfoW(node);
                    guid = authInfo.Guid;
                }
                return guid;
            }
        }

        public bool IsSuccesful
        {
            get
            {
                bool isSuccesful = false;
                // A missing or empty flag element has no text node, so the result stays false.
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLookupResponse/c:LdapLookupResult/c:IsSucessful/text()", mgr);
                if (node != null)
                {
                    string txt = node.Value;
                    if (txt != null)
                    {
                        // After trimming, only "true", "false", "1" or "0" parse; any other text
                        // throws FormatException.
                        isSuccesful = System.Xml.XmlConvert.ToBoolean(txt.Trim());
                    }
                }
                return isSuccesful;
            }
        }

        public string LastName
        {
            get
            {
                string lastname = null;
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/c:LdapLookupResponse/c:AuthInfo", mgr);
                if (node != null)
                {
                    AuthInfoW authInfo = new AuthInfoW(node);
                    lastname = authInfo.LastName;
                }
                return lastname;
            }
        }


        public static string GenerateRequestString(System.Guid objectGuid)
        {
            // Guid.ToString() gives the 36-character hyphenated form made only of hexadecimal
            // digits and hyphens, so it is inserted without XML escaping.
            return string.Format(@"<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><LdapLookup xmlns=""http://cz.valvivex.com/""><Guid>{0}</Guid></LdapLookup></s:Body></s:Envelope>", objectGuid.ToString());
        }

        internal static void WriteResponse(ILookupResponse lookupResponse, System.IO.Stream sa)
        {
            // No payload is passed; the lookup attribute and user fields come from the type checks
            // in the shared writer.
            WriteResponse(lookupResponse, sa, null);
        }
    }
}
