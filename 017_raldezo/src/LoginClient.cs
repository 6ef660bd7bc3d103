/*
 * Sends authentication requests to the server's /servercore/Auth endpoint through the injected
 * IHttpProxy and turns the replies into typed response objects. Each public method follows the
 * same path: a static Generate… method on the matching response class builds the request text,
 * WebInvokeSoap sends it with an operation-specific SOAP action, and that class's constructor
 * parses the reply. A missing reply or a parsed response with IsFailure set becomes an
 * ApplicationException, so a method returns only a response that is not marked as failed.
 * Autenticate also wraps the password in a base64 CMS envelope, built by the nested Encryptor, for
 * the certificate text it is given.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using raldezo.Messages;

namespace raldezo
{
    public class LoginClient : Invoker, ILoginClient
    {
        /// <summary>
        /// Set once by the constructor; every operation sends its request through it.
        /// </summary>
        private IHttpProxy proxy;

        /// <summary>
        /// Trace switch named after the class in lower case, with default value "1", so it is on
        /// unless configuration turns it off. When on, each method writes an entry line (+) and an
        /// exit line (-) with a sortable timestamp, and the exit line lists the parsed response
        /// fields.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(LoginClient).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(LoginClient), "1");

        public LoginClient(IHttpProxy proxy)
            : base(proxy)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoginClient.LoginClient|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
            this.proxy = proxy;
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoginClient.LoginClient|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Asks the server about the database behind the given AIS type and URL. This is the
        /// strictest reply check in the class: a null, empty or whitespace-only reply is rejected
        /// before parsing.
        /// </summary>
        public IAisGetInfoByUrlResponse AisGetInfoByUrl(string AisType, string AisUrl)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoginClient.AisGetInfoByUrl|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), AisType, AisUrl));

            string inStream = AisGetInfoByUrlResponse.GenerateRequestString(AisType, AisUrl);
            string outStream;
            this.proxy.WebInvokeSoap("/servercore/Auth", DEFAULT_TIMEOUT, out outStream, inStream, "http://cz.valvivex.com/IAuth/AisGetInfoByUrl",null, null);

            if (string.IsNullOrWhiteSpace(outStream))
            {
                throw new ApplicationException("Server neodpověděl na žádost o zaslání detailů uživatelského účtu. Není možné zabezpečené spojení.");
            }

            AisGetInfoByUrlResponse response = new AisGetInfoByUrlResponse(outStream);
            if (response.IsFailure)
            {
                throw new ApplicationException("Načtení údajů o databázi selhalo fatální chybou: " + response.ErrorMessage);
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoginClient.AisGetInfoByUrl|{1}|{2}|{3}|{4}|{5}|{6}|{7}", ssIntf.DisplayName, DateTime.Now.ToString("s"), response.AisDbId, response.ErrorMessage, response.IsFailure, response.IsSuccesful, response.ServerName, response.ServerPort));
            // Doc is tested twice, in the condition and in the message argument, because the
            // message is built even when the condition is false, and reading OuterXml on a null
            // Doc would throw.
            Trace.WriteLineIf(ssIntf.Enabled && response.Doc != null, response.Doc != null ? response.Doc.OuterXml : null);

            return response;
        }

        /// <summary>
        /// Logs a user in. The request carries only the encrypted form of the password, which is
        /// enveloped for the certificate passed in cert. cert must be base64 text of a certificate;
        /// null or invalid text makes Encryptor throw before anything is sent.
        /// </summary>
        public ILoginResponse Autenticate(string userName, string password, string cert)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoginClient.Autenticate|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), userName, cert));

            // UTF-8 without a byte order mark, so nothing but the password's own bytes follows the
            // prefix. A null password throws ArgumentNullException here.
            byte[] passwordBytes = new System.Text.UTF8Encoding(/*encoderShouldEmitUTF8Identifier*/ false).GetBytes(password);
            // Layout: bytes 0–15 hold a new GUID's bytes and the password follows from byte 16.
            // For "abc" the array is 19 bytes, with the password at 16–18. The fresh prefix makes
            // the ciphertext differ on every call, even for the same password; a receiver gets the
            // password back by dropping the first 16 bytes.
            byte[] passwordBytesWithSecurity = new byte[16 + passwordBytes.Length];
            Guid.NewGuid().ToByteArray().CopyTo(passwordBytesWithSecurity, 0);
            passwordBytes.CopyTo(passwordBytesWithSecurity, 16);
            string passwordEncrypted = Encryptor.Encrypt(passwordBytesWithSecurity, cert);

            string inStream = LoginResponse.GenerateRequestStream(userName, passwordEncrypted);

            // Only the length of the encrypted text is traced, not the password or the ciphertext
            // itself.
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|passwordEnc|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), passwordEncrypted.Length));

            string outStream;
            // Passes a fixed 30000 as the timeout; every other operation here uses
            // DEFAULT_TIMEOUT.
            this.proxy.WebInvokeSoap("/servercore/Auth", 30000, out outStream, inStream, "http://cz.valvivex.com/IAuth/LdapLogin", null, null);

            // Null and empty replies are rejected; a whitespace-only reply still goes on to the
            // LoginResponse parser.
            if (string.IsNullOrEmpty(outStream))
            {
                throw new ApplicationException(string.Format("Server nevrátil odpověď na žádost o ověření uživatele."));
            }

            LoginResponse response = new LoginResponse(outStream);
            if (response.IsFailure)
            {
                throw new ApplicationException("Ověření uživatele na serveru selhalo fatální chybou: " + response.ErrorMessage);
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoginClient.Autenticate|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}", ssIntf.DisplayName, DateTime.Now.ToString("s"), response.Email, response.ErrorMessage, response.FirstName, response.FullName, response.Guid, response.IsFailure, response.IsValid, response.LastName, response.SessionId));
            return response;
        }

        /// <summary>
        /// Fetches server details, including a certificate and a server port. Only a null reply is
        /// rejected here; an empty string is handed to GetCertResponse to parse.
        /// </summary>
        public IGetCertResponse GetServerInfo()
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoginClient.GetServerInfo|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));

            string inStream = GetCertResponse.GenerateRequestString();
            string outStream;
            this.proxy.WebInvokeSoap("/servercore/Auth", DEFAULT_TIMEOUT, out outStream, inStream, "http://cz.valvivex.com/IAuth/GetCert",null,null);

            if (outStream == null)
            {
                throw new ApplicationException("Server neodpověděl na žádost o šifrovací certifikát. Není možné zabezpečené spojení.");
            }

            GetCertResponse response = new GetCertResponse(outStream);
            if (response.IsFailure)
            {
                throw new ApplicationException("Načtení informací o serveru selhalo fatální chybou: " + response.ErrorMessage);
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoginClient.GetServerInfo|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), response.ErrorMessage, response.IsFailure, response.ServerPort));
            // Logs the certificate's Length rather than its content.
            Trace.WriteLineIf(ssIntf.Enabled && response.Certificate != null, response.Certificate != null ? response.Certificate.Length : 0);
            Trace.WriteLineIf(ssIntf.Enabled && response.Doc != null, response.Doc != null ? response.Doc.OuterXml : null);

            return response;
        }

        /// <summary>
        /// Passes filter, count and maxDocumentAge unchanged to the request builder; their meaning
        /// and ranges are set by ListResponse and the server. Like GetServerInfo, it rejects only a
        /// null reply.
        /// </summary>
        public IListResponse List(string filter, int count, int maxDocumentAge)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoginClient.List|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), filter, count, maxDocumentAge));
            string inStream = ListResponse.GenerateRequestString(filter, count, maxDocumentAge);

            string outStream;
            this.proxy.WebInvokeSoap("/servercore/Auth", DEFAULT_TIMEOUT, out outStream, inStream, "http://cz.valvivex.com/IAuth/LdapList",null,null);

            if (outStream == null)
            {
                throw new ApplicationException("Server neodpověděl na žádost o zaslání detailů uživatelského účtu. Není možné zabezpečené spojení.");
            }

            ListResponse response = new ListResponse(outStream);
            if (response.IsFailure)
            {
                throw new ApplicationException("Načtení detailů o uživateli selhalo fatální chybou: " + response.ErrorMessage);
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoginClient.List|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), response.Auths, response.ErrorMessage, response.IsFailure));
            Trace.WriteLineIf(ssIntf.Enabled && response.Auths != null, response.Auths != null ? response.Auths.Length : 0);
            Trace.WriteLineIf(ssIntf.Enabled && response.Doc != null, response.Doc != null ? response.Doc.OuterXml : null);

            return response;
        }

        /// <summary>
        /// Fetches a single entry by its object GUID, with the same null-only reply check and
        /// failure handling as List.
        /// </summary>
        public ILookupResponse Lookup(Guid objectGuid)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoginClient.Lookup|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), objectGuid));

            string outStream;
            string inStream = LookupResponse.GenerateRequestString(objectGuid);
            this.proxy.WebInvokeSoap("/servercore/Auth", DEFAULT_TIMEOUT, out outStream, inStream, "http://cz.valvivex.com/IAuth/LdapLookup",null,null);

            if (outStream == null)
            {
                throw new ApplicationException("Server neodpověděl na žádost o zaslání detailů uživatelského účtu. Není možné zabezpečené spojení.");
            }

            LookupResponse response = new LookupResponse(outStream);
            if (response.IsFailure)
            {
                throw new ApplicationException("Načtení detailů o uživateli selhalo fatální chybou: " + response.ErrorMessage);
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoginClient.Lookup|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}", ssIntf.DisplayName, DateTime.Now.ToString("s"), response.Email, response.ErrorMessage, response.FirstName, response.FullName, response.Guid, response.IsFailure, response.IsSuccesful, response.LastName));
            Trace.WriteLineIf(ssIntf.Enabled && response.Doc != null, response.Doc != null ? response.Doc.OuterXml : null);

            return response;
        }

        /// <summary>
        /// Builds a PKCS#7/CMS EnvelopedData message. The content is encrypted under a random
        /// content key with the algorithm named rc2, and that key is encrypted to the certificate's
        /// public key, so only the holder of the matching private key can open the envelope.
        /// </summary>
        class Encryptor
        {
            public static string Encrypt(byte[] contentBytes, string certificateBase64)
            {
                // Throws FormatException for text that is not base64, and CryptographicException
                // if the bytes do not form a certificate.
                byte[] certificateBytes = Convert.FromBase64String(certificateBase64);
                X509Certificate2 certificate = new X509Certificate2(certificateBytes);
                Oid contentType = new Oid("1.2.840.113549.1.7.1", "PKCS 7 Data");
                AlgorithmIdentifier encryptionType = new AlgorithmIdentifier(new Oid("1.2.840.113549.3.2", "rc2"));

                ContentInfo contentInfo = new ContentInfo(contentType, contentBytes);
                EnvelopedCms envelopedCms = new EnvelopedCms(SubjectIdentifierType.NoSignature, contentInfo, encryptionType);

                CmsRecipient recipient = new CmsRecipient(certificate);

                envelopedCms.Encrypt(recipient);
                // Encode returns the encoded bytes of the whole envelope: the recipient info, the
                // algorithm and the ciphertext. They are base64-encoded so they can be embedded in
                // the request text.
                byte[] encryptedBytes = envelopedCms.Encode();
                string teEncoded = Convert.ToBase64String(encryptedBytes);

                return teEncoded;
            }
        }

    }
}
