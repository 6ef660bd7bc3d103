/*
 * The application server's certificate store as a certificate repository. The server is called in JSON at
 * /servercore/certificates/: "loadservercertificates" gives the descriptors of the certificates in its store
 * (dates in the round-trip format; the private keys stay on the server), "importcertificate" takes a PKCS#12 file
 * (base64) with its password into the store and reports where it went.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using valvivex.lib.cgmserver;

namespace valvivex.lib.Certificates
{
    public class ServerCertificateRepository : ICertificateRepository
    {
        const string ContextPath = "/servercore/certificates/";

        readonly int hwnd;
        readonly ICgmserverInvoker invoker;

        public ServerCertificateRepository(int hwnd, ICgmserverInvoker invoker)
        {
            this.hwnd = hwnd;
            this.invoker = invoker ?? throw new ArgumentNullException("invoker");
        }

        public ICertificateDescriptor[] LoadServerCertificates(ICertificateFilter filter)
        {
            var answer = Invoke<Descriptor[]>("loadservercertificates", new LoadRequest());
            return (answer ?? new Descriptor[0]).Cast<ICertificateDescriptor>().ToArray();
        }

        public ICertificateImportReport ImportCertificate(byte[] pkcs12, string password)
        {
            if (pkcs12 == null)
                throw new ArgumentNullException("pkcs12");
            return Invoke<ImportReport>("importcertificate", new ImportRequest { Pkcs12 = Convert.ToBase64String(pkcs12), Password = password });
        }

        T Invoke<T>(string function, object request)
        {
            string body;
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(request.GetType()).WriteObject(stream, request);
                body = Encoding.UTF8.GetString(stream.ToArray());
            }
            string answer = invoker.Invoke(hwnd, ContextPath, function, body);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(answer ?? "null")))
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
        }

        [DataContract]
        class LoadRequest
        {
        }

        [DataContract]
        class ImportRequest
        {
            [DataMember(Name = "pkcs12")] public string Pkcs12;
            [DataMember(Name = "password")] public string Password;
        }

        [DataContract]
        class Descriptor : ICertificateDescriptor
        {
            [DataMember(Name = "enhancedkeyusage")] public string EnhancedKeyUsage { get; set; }
            [DataMember(Name = "friendlyname")] public string FriendlyName { get; set; }
            [DataMember(Name = "hasprivatekey")] public bool HasPrivateKey { get; set; }
            [DataMember(Name = "issuer")] public string Issuer { get; set; }
            [DataMember(Name = "keyusage")] public string KeyUsage { get; set; }
            [DataMember(Name = "notafter")] public string NotAfterText { get; set; }
            [DataMember(Name = "notbefore")] public string NotBeforeText { get; set; }
            [DataMember(Name = "serialnumber")] public string SerialNumber { get; set; }
            [DataMember(Name = "subject")] public string Subject { get; set; }
            [DataMember(Name = "thumbprint")] public string Thumbprint { get; set; }

            public DateTime NotAfter => Date(NotAfterText);
            public DateTime NotBefore => Date(NotBeforeText);

            static DateTime Date(string text) =>
                string.IsNullOrEmpty(text) ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        [DataContract]
        class ImportReport : ICertificateImportReport
        {
            [DataMember(Name = "storename")] public string StoreName { get; set; }
            [DataMember(Name = "username")] public string UserName { get; set; }
            [DataMember(Name = "machinename")] public string MachineName { get; set; }
        }
    }
}
