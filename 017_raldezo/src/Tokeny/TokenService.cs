/*
 * Gives callers of a ClientRaw three token operations: fetching a token from the server,
 * validating one, and parsing one into a reader. DejToken and VyzadejToken both go through
 * GetToken. GetToken builds a request document from the ClientRaw and hands it to a short-lived
 * TokenFactory. Validate also creates its own TokenFactory and maps the status text returned by
 * TokenFactory.Validate onto TokenStatus. Server and processing errors are logged and become null
 * or TokenStatus.Internal rather than exceptions. CanInvokeMember lets a calling module receive
 * this instance through reflection, but only if its version is recent enough.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Security.Cryptography;
using System.Xml.Schema;
using valvivex.lib;
using valvivex.lib.Token;
using System.Reflection;
using System.Runtime.InteropServices;

namespace raldezo.Tokeny
{
    [ComVisible(false)]
    public class TokenService : ITokenService, ITokenServiceLicenceInfo, ITokenServiceClient, IDisposable
    {
        /// <summary>
        /// Trace switch named "tokenservice" with default value "1", so tracing is on unless
        /// configuration sets it otherwise.
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(
                typeof(TokenService).Name.ToLowerInvariant(),
                string.Format("Protokoluje rozhranni {0}", typeof(TokenService)),
                "1");

        /// <summary>
        /// Client whose serial, licence, LsmClid and SapId feed every token request; Dispose clears
        /// it.
        /// </summary>
        private ClientRaw Inner { get; set; }

        public valvivex.lib.CustomerData.ILicenceInfo LicenceInfo { get; set; }

        /// <summary>
        /// Token Služba
        /// </summary>
        /// <param name="clientRaw"></param>
        public TokenService(ClientRaw clientRaw)
        {
            // Licence information is taken from the client's Core once, at construction.
            LicenceInfo = new CustomerData.LicenceInfo(clientRaw.Core);
            Inner = clientRaw;
        }
      
        public void Dispose()
        {
            Inner = null;
        }

        /// <summary>
        /// DejToken passes fromCache true, so a cached token may be returned; VyzadejToken passes
        /// false, which TokenFactory turns into refresh=true in the request.
        /// </summary>
        public string DejToken(bool productionServer = true) { return GetToken(true, productionServer);}

		public string VyzadejToken(bool productionServer = true) { return GetToken(false, productionServer); }

        public TokenStatus Validate(string token, bool productionServer = true)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetToken|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            // Internal is the fallback when the server text matches none of the known statuses.
            TokenStatus status = TokenStatus.Internal;
            try
            {
                using (var factory = new TokenFactory(Inner))
                {
                    string result = factory.Validate(token, productionServer);
                    // The order of tests matters because "INVALID" contains "VALID": the first
                    // test rejects it, and it is then caught after EXPIRED. For example, "INVALID"
                    // yields Invalid, "VALID" yields Valid, and "APPFAILED" (the factory's answer
                    // to an empty token) yields Failed.
                    if (result.Contains("VALID") && !result.Contains("INVALID"))
                        status = TokenStatus.Valid;
                    else if (result.Contains("EXPIRED"))
                        status = TokenStatus.Expired;
                    else if (result.Contains("INVALID"))
                        status = TokenStatus.Invalid;
                    else if (result.Contains("MALFORMED"))
                        status = TokenStatus.Malformed;
                    else if (result.Contains("FAILED"))
                        status = TokenStatus.Failed;
                    else
                        status = TokenStatus.Internal;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|*TokenService.Validate|{1}|{2}|", ssIntf.DisplayName, DateTime.Now.ToString("o"), exc.Message));
                // The exception is reported through ValvivexContainer and the caller gets Internal
                // instead of an exception.
                ValvivexContainer.FailException(exc, "TokenService.Validate: '" + exc.Message + "'", new StackTrace(true));
                return TokenStatus.Internal;
            }
            return status;
        }

        /// <summary>
        /// Accepts either a bare token string or an XML wrapper whose root has a "token" child; the
        /// bare string goes straight to G2TokenReader.
        /// </summary>
        public ITokenReader Parse(string token) {

            ITokenReader ret;
            if (!string.IsNullOrEmpty(token) && token.TrimStart().StartsWith("<") && token.TrimEnd().EndsWith(">"))
            {
                // With XmlResolver null, external resources referenced by the document are not
                // loaded.
                var xmlToken = new XmlDocument() { XmlResolver = null };//nebudeme resolvovat http
                try
                {
                    xmlToken.LoadXml(token);
                    ret = new G2TokenReader(xmlToken.DocumentElement.SelectSingleNode("token").InnerText);
                }
                catch { 
                    // Any load failure, or a missing "token" node (SelectSingleNode returns null),
                    // falls back to reading the whole string as the token.
                    ret = new G2TokenReader(token);
                }
            }
            else
                return new G2TokenReader(token);

            return ret;
        }

        /// <summary>
        /// Získá token ze serveru.
        /// </summary>
        /// <param name="productionServer">If True Certifikát server 3G else Test server -3G</param>
        private string GetToken(bool fromCache, bool productionServer)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetToken|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            string token = string.Empty;
            // Concatenation treats null as empty, so this fails only when all four fields are null
            // or empty. For example, null serial and licence with SapId "123" gives "123" and the
            // request proceeds.
            if (string.IsNullOrEmpty(Inner.Serial + Inner.Licence + Inner.LsmClid + Inner.SapId))
            {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|*GetToken|{1}|SetLicence=null", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                // Thrown outside the try, so a missing licence reaches the caller as an exception,
                // unlike server failures.
                throw new ArgumentException("Nebyla inicializována metoda SetLicence.", new System.Exception("Nejsou zadány požadované údaje pro získání tokenu (Serial+Key, LsmClid, SapId)"));
            }

            try
            {
                var doc = DocumentBuilder.TokenRequestXml(Inner, productionServer);
                using (var factory = new TokenFactory(Inner))
                {
                    // The factory returns 0 on success; it returns -1 for an unlicensed core or an
                    // unexpected error, and an error code for a web failure.
                    int res = factory.GetToken(DocumentBuilder.ToXmlDocument(doc), fromCache, out token);
                    if (res != 0)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|*GetToken|{1}|ServerStatus: {2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), res));
                        // On a failure status the factory may still have written error XML into
                        // token, so it is cleared to keep error bodies from reaching callers.
                        token = null;
                    }
                }
            }
            catch (Exception exc)
            {                
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|*GetToken|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), exc.Message));
                // Any exception, including one rethrown by the factory, ends as a null token.
                token = null;
            }
            // The token value itself is never traced, only whether one was obtained.
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-GetToken|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), token == null ? "null" : "***"));
            return token;
        }

        /// <summary>
        /// Ověří verzi předaného assembly a pokud může, volá jeho metodu SetTokenService
        /// </summary>
        public void CanInvokeMember(Version assemblyVersion, string moduleName, object starter)
        {
            if (CanUseService(assemblyVersion, moduleName))
                InvokeMember(starter);
            else
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Assembly is too old for init TokenService|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleName));
        }

        /// <summary>
        /// Ověření verze předaného assembly
        /// </summary>
        /// <param name="assemblyVersion">Verze asembly starteru</param>
        /// <param name="moduleName">Název assembly starteru. Pro ověření, které assembly se jedná.
        /// Předáváme ho pro usnadnění budoucí rozšiřitelnosti.</param>
        public bool CanUseService(Version version, string moduleName)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|AssemblyVersion.CanUseService|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleName, version));
            // Names match case-sensitively, and any module not listed is refused.
            switch (moduleName)
            {
                case "clickbox":
                    return new Version("1.0.0.71").CompareTo(version) <= 0;
                case "interaction":
                    return new Version("1.0.1.40").CompareTo(version) <= 0;
                case "edokument":
                    return new Version("1.0.0.189").CompareTo(version) <= 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Předání referenci tohoto objektu jako parametru
        /// </summary>
        public void InvokeMember(object starter)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|setting TokenService|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            // The starter must expose a method named SetTokenService that accepts this object.
            // Errors from the lookup or the call are not caught here.
            starter.GetType().InvokeMember("SetTokenService", BindingFlags.InvokeMethod, null, starter, new object[] { this });
        }
    }

}
