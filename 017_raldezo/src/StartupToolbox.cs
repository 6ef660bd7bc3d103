/*
 * Builds WCF client pieces and process-wide HTTP settings for HTTPS calls to the server, driven by
 * the appSettings keys "proxy", "keepalive" and "serverCertificate". For each key, an empty,
 * whitespace or "0" value turns the feature off. The binding starts as a BasicHttpBinding with
 * transport security and is wrapped in a CustomBinding so the transport element's keep-alive can
 * be set. Both endpoint builders and the certificate validation callback get the configured
 * certificate from GetCgmserverCertificate, which decodes it again on every call.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Configuration;
using System.Diagnostics;

namespace raldezo
{
    public class StartupToolbox
    {
        public static CustomBinding createBindig()
        {
            var basicBinding = new BasicHttpBinding
            {
                TransferMode = TransferMode.Buffered,
            };
            string proxy = ConfigurationManager.AppSettings["proxy"];
            // With the proxy off, connections are direct. Any other value uses the system default
            // proxy, even for local addresses.
            if (String.IsNullOrWhiteSpace(proxy) || "0".Equals(proxy))
            {
                basicBinding.UseDefaultWebProxy = false;
                basicBinding.BypassProxyOnLocal = true;
            }
            else
            {
                basicBinding.UseDefaultWebProxy = true;
                basicBinding.BypassProxyOnLocal = false;
            }
            // Transport security requires https addresses, which both endpoint builders produce.
            basicBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            basicBinding.MaxReceivedMessageSize = 500000000L;
            basicBinding.MaxBufferSize = 500000000;
            basicBinding.MaxBufferPoolSize = 524288L;
            // Open, receive and send each time out after three seconds.
            basicBinding.OpenTimeout = new TimeSpan(0, 0, 3);
            basicBinding.ReceiveTimeout = new TimeSpan(0, 0, 3);
            basicBinding.SendTimeout = new TimeSpan(0, 0, 3);
            var readerQuotas = new XmlDictionaryReaderQuotas
            {
                MaxStringContentLength = 8192,
                MaxArrayLength = 16384,
                MaxBytesPerRead = 4096,
                MaxDepth = 32,
                MaxNameTableCharCount = 16384
            };
            basicBinding.ReaderQuotas = readerQuotas;
            // The wrapper exposes the HTTP transport element, whose KeepAliveEnabled
            // BasicHttpBinding does not offer. With transport security the element is
            // HttpsTransportBindingElement, a subclass, so Find still returns it.
            var binding = new CustomBinding(basicBinding);
            var httpTransportBindingElement = binding.Elements.Find<HttpTransportBindingElement>();
            string keepAlive = ConfigurationManager.AppSettings["keepalive"];
            if ("0".Equals(keepAlive) || String.IsNullOrWhiteSpace(keepAlive))
            {
                httpTransportBindingElement.KeepAliveEnabled = false;
            }
            else
            {
                httpTransportBindingElement.KeepAliveEnabled = true;
            }
            return binding;
        }

        public static EndpointAddress createValvivexServerEndopintAddress(string serverName, string serverPort)
        {
            string cgmserverUrl = String.Format("https://{0}:{1}/servercore/Auth", serverName, serverPort);
            Trace.WriteLine(String.Format("cgmserverUrl: {0}", cgmserverUrl));
            var serverCertificate = GetCgmserverCertificate();
            EndpointAddress endpointAddress;
            if (serverCertificate == null)
            {
                endpointAddress = new EndpointAddress(new Uri(cgmserverUrl), new AddressHeader[] { });
            }
            else
            {
                Trace.WriteLine(String.Format("serveridentity: {0}", serverCertificate));
                endpointAddress = new EndpointAddress(new Uri(cgmserverUrl), new X509CertificateEndpointIdentity(serverCertificate), new AddressHeader[] { });
            }
            return endpointAddress;
        }

        public static EndpointAddress createEbookingEndopintAddress(string serverName, string serverPort, Guid aisDbId)
        {
            // The "N" format puts the Guid in the path as 32 hex digits with no hyphens.
            string ebookingUrl = String.Format("https://{0}:{1}/a/{2}/ebooking/ebooking-1", serverName, serverPort, aisDbId.ToString("N"));
            Trace.WriteLine(String.Format("ebookingUrl: {0}", ebookingUrl));
            var serverCertificate = GetCgmserverCertificate();
            EndpointAddress endpointAddress;
            if (serverCertificate == null)
            {
                endpointAddress = new EndpointAddress(new Uri(ebookingUrl), new AddressHeader[] { });
            }
            else
            {
                Trace.WriteLine(String.Format("serveridentity: {0}", serverCertificate));
                endpointAddress = new EndpointAddress(new Uri(ebookingUrl), new X509CertificateEndpointIdentity(serverCertificate), new AddressHeader[] { });
            }
            return endpointAddress;
        }

        /// <summary>
        /// "1" selects the embedded certificate below, and any other value that is not off is read
        /// as base64 certificate data. Invalid data throws from Convert or from the
        /// X509Certificate2 constructor.
        /// </summary>
        public static X509Certificate2 GetCgmserverCertificate()
        {
            string v;
            var certificate = ConfigurationManager.AppSettings["serverCertificate"];
            if (String.IsNullOrWhiteSpace(certificate) || "0".Equals(certificate))
            {
                v = null;
            }
            else if ("1".Equals(certificate))
            {
                v = "MIICYzCCAcwCCQCHShDhvPrLkDANBgkqhkiG9w0BAQUFADB2MQswCQYDVQQGEwJDWjEXMBUGA1UECAwOQ3plY2ggUmVwdWJsaWMxDzANBgNVBAcMBlByYWd1ZTEbMBkGA1UECgwSQ0dNIEN6ZWNoIFJlcHVibGljMQwwCgYDVQQLDANBU1cxEjAQBgNVBAMMCWNnbXNlcnZlcjAeFw0xMzAxMDgxNDUyNTRaFw0xNDAxMDgxNDUyNTRaMHYxCzAJBgNVBAYTAkNaMRcwFQYDVQQIDA5DemVjaCBSZXB1YmxpYzEPMA0GA1UEBwwGUHJhZ3VlMRswGQYDVQQKDBJDR00gQ3plY2ggUmVwdWJsaWMxDDAKBgNVBAsMA0FTVzESMBAGA1UEAwwJY2dtc2VydmVyMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQClCa979sHNe8IxQ4Ng2lUG3mVqqQPqweyXRoAcfXeN1RI3k5pKnjRVMvJoJczOga1Xjg+4F1pJmh15wtx9cXeeJf2t3AuEKPvgEE4fFy+5imq8F6ypZXmheo08b6eyYTGnysY7xsUULZZ1qf2K3lNnO7ucxRNN6yLlU0i3OtIcYQIDAQABMA0GCSqGSIb3DQEBBQUAA4GBAFjKCAokVzlEgUnHDNYICOhAnnSZWA7fluW9s93Ohmoep1H9k0IZDqufdaRKIQlgxoeEz2LlG6kO2GwHj9g5hivVVgXcVDzn+pyExY5eP6cXAv3vxiIV5Kj946ul6KbDeXPkFkCQZeCQRlD7q3M2Cc1WPfn5IbzSa47gexPF4xyy";
            }
            else
            {
                v = certificate;
            }
            X509Certificate2 serverCertificate;
            if(v == null)
            {
                serverCertificate = null;
            }
            else
            {
                serverCertificate = new X509Certificate2(Convert.FromBase64String(v));
            }
            return serverCertificate;
        }

        public static void initServicePointManager()
        {
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.CheckCertificateRevocationList = false;
            // Protocols are OR-ed in, so any already enabled stay enabled. TLS 1.1 and 1.2 are
            // added only when the OS major version is above 5.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls;
            if (System.Environment.OSVersion.Version.Major > 5)
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11;
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            ServicePointManager.UseNagleAlgorithm = false;
            // Removing the handler before adding it keeps it registered once, even if this method
            // runs repeatedly.
            ServicePointManager.ServerCertificateValidationCallback -= ValidateServerCertificate;
            ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
        }

        /// <summary>
        /// A certificate with no policy errors is accepted. Otherwise it is accepted only when its
        /// hash matches the configured certificate's hash, compared case-insensitively, and it is
        /// always rejected when no certificate is configured.
        /// </summary>
        private static bool ValidateServerCertificate(object se, X509Certificate cert, X509Chain chain, SslPolicyErrors sslerror)
        {
            if (sslerror == SslPolicyErrors.None)
            {
                return true;
            }
            if (cert == null)
            {
                return false;
            }
            var serverCertificate = GetCgmserverCertificate();
            return serverCertificate != null
                && String.Equals(serverCertificate.GetCertHashString(), cert.GetCertHashString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
