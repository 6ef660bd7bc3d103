/*
 * Parses an LdapList SOAP reply into an array of auth entries, builds the list request, and
 * forwards one entry to the shared response writer as the result payload. Each read of Auths
 * re-runs the XPath query and wraps every matched node in a new AuthInfoW.
 */
using System.Xml;

namespace raldezo.Messages
{
    public class ListResponse : Response, IListResponse
    {
        public const string SOAP_ACTION = "http://cz.valvivex.com/IAuth/LdapList";

        public ListResponse(string outStream)
        : base(outStream)
        {
        }

        public IAuthInfo[] Auths
        {
            get
            {
                var nodeList = doc.SelectNodes("/s:Envelope/s:Body/c:LdapListResponse/c:AuthInfos/c:AuthInfo", mgr);

                IAuthInfo[] res;
                // With no matches the result is a zero-length array rather than null, so callers
                // can iterate directly.
                if (nodeList != null)
                {
                    res = new IAuthInfo[nodeList.Count];
                    for (int i = 0; i < res.Length; i++)
                    {
                        res[i] = new AuthInfoW(nodeList[i]);
                    }
                }
                else
                {
                    res = new IAuthInfo[0];
                }
                return res;
            }
        }

        public static string GenerateRequestString(string filter, int count, int maxDocumentAge)
        {

            // SecurityElement.Escape turns a filter of "a&b" into "a&amp;b". XmlConvert writes a
            // count of 20 as "20" whatever the current culture. The paging start is always nil and
            // the direction is always Next.
            return string.Format(@"<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><LdapList xmlns=""http://cz.valvivex.com/""><Filter>{0}</Filter><FirstAuthInfo i:nil=""true"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance""/><Direction>Next</Direction><Count>{1}</Count><MaxDocumentAge>{2}</MaxDocumentAge></LdapList></s:Body></s:Envelope>"
            , System.Security.SecurityElement.Escape(filter), XmlConvert.ToString(count), XmlConvert.ToString(maxDocumentAge));
        }

        internal static void WriteResponse(IListResponse listResponse, System.IO.Stream sa, IAuthInfo auth)
        {
            WriteResponse(listResponse, sa, (System.Xml.XmlWriter w) =>
            {
                // Only an AuthInfoW carries its source element; any other auth, or null, leaves
                // the result element without payload.
                if (auth is AuthInfoW)
                {
                    ((AuthInfoW)auth).Element.WriteTo(w);
                }
            });
        }
    }
}
