/*
 * Builds and opens an HTTPS SOAP client for the server's Auth endpoint and compares a server's
 * manifest against a required product build. CreateSoapClient ties the parts together: it may
 * first configure the process-wide ServicePointManager, then creates the binding from app
 * settings, builds the endpoint address, and opens the client. An app setting switches between two
 * modes. In one mode certificate acceptance is set globally through a ServicePointManager
 * callback. In the other it is set on the single client and its service point. Tracing of entry
 * and exit is controlled by a BooleanSwitch named after the class in lower case.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Xml;
using Valvivex.G2.Client;

namespace raldezo {
    public class ClientHelper {
        private static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(ClientHelper).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ClientHelper).ToString(), "1");
        /// <summary>
        /// Keeps the last registered validation delegate, so initServicePointManager can unregister
        /// it before adding a new one.
        /// </summary>
        private static System.Net.Security.RemoteCertificateValidationCallback serverCertificateValidationCallback;

        /// <summary>
        /// Read from configuration on each access; a missing setting counts as allowed, and only
        /// "0" or a case-insensitive "false" turn it off.
        /// </summary>
        internal static bool AllowInitServicePointManager {
            get {
                var appsettingallow = System.Configuration.ConfigurationManager.AppSettings["AllowInitServicePointManager"];
                return !(appsettingallow == "0" || "false".Equals(appsettingallow, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static EndpointAddress createValvivexServerEndopintAddress(string serverName, string serverPort) {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}", ssIntf.DisplayName, "createValvivexServerEndopintAddress", DateTime.Now.ToString("o"), serverName, serverPort));
            string cgmserverUrl = string.Format("https://{0}:{1}/servercore/Auth", serverName, serverPort);
            System.Diagnostics.Trace.WriteLine(string.Format("cgmserverUrl: {0}", cgmserverUrl));
            System.Security.Cryptography.X509Certificates.X509Certificate2 cgmserverCertificate = StartupToolbox.GetCgmserverCertificate();
            EndpointAddress result;
            if (cgmserverCertificate == null) {
                result = new EndpointAddress(new Uri(cgmserverUrl));
            } else {
                System.Diagnostics.Trace.WriteLine(string.Format("serveridentity: {0}", cgmserverCertificate));
                EndpointIdentity serveridentity = cgmserverCertificate == null? null : new X509CertificateEndpointIdentity(cgmserverCertificate);
                result = new EndpointAddress(new Uri(cgmserverUrl), serveridentity);
            }
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "createValvivexServerEndopintAddress", DateTime.Now.ToString("o"), result));
            return result;
        }
        /// <summary>
        /// The setting is read twice, so exactly one of the two configuration paths runs for each
        /// call, as long as it is not changed in between.
        /// </summary>
        public static AuthClientW CreateSoapClient(string serverName, string serverPort) {
            if (AllowInitServicePointManager) {
                initServicePointManager();
            }
            CustomBinding binding = createBindig();
            var serverAddress = createValvivexServerEndopintAddress(serverName, serverPort);
            var serverClient = new AuthClient(binding, serverAddress);
            if (!AllowInitServicePointManager) {
                // Per-client mode: there is no chain validation when the address carries a
                // certificate identity, chain trust otherwise, and never a revocation check.
                serverClient.ClientCredentials.ServiceCertificate.SslCertificateAuthentication = new System.ServiceModel.Security.X509ServiceCertificateAuthentication() {
                    CertificateValidationMode = serverAddress.Identity is X509CertificateEndpointIdentity
                        ? System.ServiceModel.Security.X509CertificateValidationMode.None
                        : System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust,
                    RevocationMode = X509RevocationMode.NoCheck
                };
                // The settings go on the service point for this URI only, not on the global
                // defaults.
                System.Net.ServicePoint servicePoint = System.Net.ServicePointManager.FindServicePoint(serverAddress.Uri);
                servicePoint.Expect100Continue = false;
                servicePoint.UseNagleAlgorithm = false;
            }
            // Opened before wrapping, so a caller gets an AuthClientW around a client that is
            // already open.
            serverClient.Open();
            return new AuthClientW(serverClient);
        }
        /// <summary>
        /// Changes process-wide state, so it affects every HTTP connection in the process, not just
        /// this client.
        /// </summary>
        public static void initServicePointManager() {
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.CheckCertificateRevocationList = false;
            // The TLS flags are ORed in, so protocols that are already enabled stay enabled; TLS
            // 1.1 and 1.2 are added only when the OS major version is above 5.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls;
            if (Environment.OSVersion.Version.Major > 5) {
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls11;
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
            }
            System.Net.ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            System.Net.ServicePointManager.UseNagleAlgorithm = false;
            X509Certificate2 cgmserverCertificate = StartupToolbox.GetCgmserverCertificate();
            // Removing the previous delegate first keeps repeated calls from stacking handlers; on
            // the first call the field is null and the removal does nothing.
            System.Net.ServicePointManager.ServerCertificateValidationCallback -= serverCertificateValidationCallback;
            // The certificate is captured when the delegate is made, so a later change in
            // StartupToolbox takes effect only after this method runs again.
            serverCertificateValidationCallback = delegate (object se, System.Security.Cryptography.X509Certificates.X509Certificate cert
                    , System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslerror) {
                // A certificate passes when the SSL checks report no errors, or when its hash
                // equals that of the configured certificate.
                return sslerror == System.Net.Security.SslPolicyErrors.None || isCgmserverCertificate(cert, cgmserverCertificate);
            };
            System.Net.ServicePointManager.ServerCertificateValidationCallback += serverCertificateValidationCallback;
        }
        /// <summary>
        /// Compares the hex hash strings ignoring case; false when either certificate is null.
        /// </summary>
        private static bool isCgmserverCertificate(X509Certificate cert, X509Certificate2 cgmserverCertificate) {
            return cert != null && cgmserverCertificate != null
                && string.Equals(cert.GetCertHashString(), cgmserverCertificate.GetCertHashString(), StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Reads the "ls" attribute of the "s" element under the manifest's product entry with the
        /// given productCode. The result is true only when that value and the required value both
        /// parse as long and the server's is not smaller. For example, ls "1500" with required
        /// "1200" gives true; a missing product or an unparseable value gives false.
        /// </summary>
        public static bool IsValvivexServerNewEnough(AisGetInfoByUrlCacheEntry lastManifestResult, string requiredServerModuleProductCode, string requiredServerModuleMinLastSaveDateString) {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}", ssIntf.DisplayName, "IsValvivexServerNewEnough", DateTime.Now.ToString("o"), requiredServerModuleProductCode, requiredServerModuleMinLastSaveDateString));
            bool result = false;
            if (lastManifestResult != null && lastManifestResult.AisManifest != null) {
                string fullxpath = "deploy/product[@productCode='" + requiredServerModuleProductCode + "']/s/@ls";
                System.Xml.XmlNode n = lastManifestResult.AisManifest.SelectSingleNode(fullxpath);
                System.Xml.XmlAttribute serverLastSaveDateAttribute = n as System.Xml.XmlAttribute;
                if (serverLastSaveDateAttribute != null) {
                    System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|foundproduct|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    long serverLastSaveDate, requiredServerMinLastSaveDate;
                    if (long.TryParse(serverLastSaveDateAttribute.Value, out serverLastSaveDate)
                        && long.TryParse(requiredServerModuleMinLastSaveDateString, out requiredServerMinLastSaveDate)) {
                        System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|{1}|{2}|{3}|{4}", ssIntf.DisplayName, "LastSaveDateStrings", DateTime.Now.ToString("o"), serverLastSaveDate, requiredServerMinLastSaveDate));
                        if (serverLastSaveDate.CompareTo(requiredServerMinLastSaveDate) >= 0)
                            result = true;
                    }
                }
            }
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, "IsValvivexServerNewEnough", DateTime.Now.ToString("o"), requiredServerModuleProductCode, requiredServerModuleMinLastSaveDateString, result));
            return result;
        }

        /// <summary>
        /// Starts from a BasicHttpBinding with transport security and turns it into a
        /// CustomBinding, so that keep-alive can be set on its HTTP transport element.
        /// </summary>
        private static CustomBinding createBindig() {
            System.ServiceModel.BasicHttpBinding binding = new System.ServiceModel.BasicHttpBinding();
            binding.TransferMode = System.ServiceModel.TransferMode.Buffered;
            string proxysetting = System.Configuration.ConfigurationManager.AppSettings["proxy"];
            // A blank setting or "0" means no proxy; any other value uses the system default proxy
            // and also routes local addresses through it.
            if (string.IsNullOrWhiteSpace(proxysetting) || "0".Equals(proxysetting)) {
                binding.UseDefaultWebProxy = false;
                binding.BypassProxyOnLocal = true;
            } else {
                binding.UseDefaultWebProxy = true;
                binding.BypassProxyOnLocal = false;
            }
            binding.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
            binding.MaxReceivedMessageSize = 500000000L;
            binding.MaxBufferSize = 500000000;
            binding.MaxBufferPoolSize = 524288;
            // Sending and receiving each time out after ten minutes.
            binding.ReceiveTimeout = new TimeSpan(0, 10, 0);
            binding.SendTimeout = new TimeSpan(0, 10, 0);
            System.Xml.XmlDictionaryReaderQuotas quotas = new System.Xml.XmlDictionaryReaderQuotas();
            // String content length is unlimited; the other reader quotas are fixed.
            quotas.MaxStringContentLength = int.MaxValue;
            quotas.MaxArrayLength = 16384;
            quotas.MaxBytesPerRead = 4096;
            quotas.MaxDepth = 32;
            quotas.MaxNameTableCharCount = 16384;
            binding.ReaderQuotas = quotas;
            CustomBinding custom = new CustomBinding(binding);
            HttpTransportBindingElement http = custom.Elements.Find<HttpTransportBindingElement>();
            string keepalivestr = System.Configuration.ConfigurationManager.AppSettings["keepalive"]; 
            // Keep-alive is on only when the "keepalive" setting is present and not "0".
            if ("0".Equals(keepalivestr) || string.IsNullOrWhiteSpace(keepalivestr)) {
                http.KeepAliveEnabled = false;
            } else {
                http.KeepAliveEnabled = true;
            }
            return custom;
        }
    }
}
