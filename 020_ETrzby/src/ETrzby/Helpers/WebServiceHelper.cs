/*
 * Calls the eTrzby web service (004 hosted by 019). The endpoint is built from the module settings: the server
 * name, the port (ETrzby.dll.config Common_ServerPort, 12397 when absent), /etrzby/etrzby-1 with Basic
 * credentials or /etrzby/WA with the Windows credentials, and the tenant (AIS type and URL) in the query. Every
 * call sends the client's contract version in the X-VALVIVEX-ETRZBY-CONTRACT-VERSION header and the call context;
 * the server's contract version is checked once (cached) before the first call and a server older than the
 * client accepts gives ServerContractTooOldException. Faults of the service become UserExceptions.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ETrzby.Configuration;
using ETrzby.ETrzbyServerServiceReference;
using ETrzby.UI;
using VALVIVEX.Tools.Exceptions;

namespace ETrzby.Helpers
{
    internal static class WebServiceHelper
    {
        internal const string CONTRACT_VERSION_HEADER = "X-VALVIVEX-ETRZBY-CONTRACT-VERSION";
        private const int CLIENT_CONTRACT_VERSION = 5;
        private const int MINIMUM_SERVER_CONTRACT_VERSION = 4;
        /// <summary>Seconds one GetTrzbaResult call waits on the server for the portal's answer.</summary>
        private const int RESULT_WAIT_SECONDS = 5;

        private static readonly object _versionLock = new object();
        private static ContractVersionType _serverContractVersion;

        internal static void ResetServerContractVersionCache()
        {
            lock (_versionLock)
                _serverContractVersion = null;
        }

        #region Endpoint

        internal static Uri GetEndpointAddress()
        {
            string path = ModuleSettings.UseDefaultCredentials ? "/etrzby/WA" : "/etrzby/etrzby-1";
            var builder = new UriBuilder(Uri.UriSchemeHttp, ModuleSettings.ServerName, Defaults.Instance.Common.ServerPort, path)
            {
                Query = "AisType=" + Uri.EscapeDataString(ModuleSettings.AisType) + "&AisUrl=" + Uri.EscapeDataString(ModuleSettings.AisUrl)
            };
            return builder.Uri;
        }

        private static ETrzbyWebServiceClient CreateClient()
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly)
            {
                MaxReceivedMessageSize = int.MaxValue,
                SendTimeout = TimeSpan.FromMinutes(2),
                ReceiveTimeout = TimeSpan.FromMinutes(2),
            };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.Security.Transport.ClientCredentialType = ModuleSettings.UseDefaultCredentials ? HttpClientCredentialType.Windows : HttpClientCredentialType.Basic;

            var client = new ETrzbyWebServiceClient(binding, new EndpointAddress(GetEndpointAddress()));
            if (ModuleSettings.UseDefaultCredentials)
            {
                client.ClientCredentials.Windows.ClientCredential = CredentialCache.DefaultNetworkCredentials;
            }
            else
            {
                client.ClientCredentials.UserName.UserName = ModuleSettings.Username;
                client.ClientCredentials.UserName.Password = ToPlainString(ModuleSettings.SecurePassword);
            }
            if (ModuleSettings.BypassServerCertificateValidation)
                ServicePointManager.ServerCertificateValidationCallback = AcceptAnyCertificate;
            return client;
        }

        private static bool AcceptAnyCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors) => true;

        private static string ToPlainString(SecureString value)
        {
            if (value == null)
                return string.Empty;
            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
            try { return Marshal.PtrToStringUni(ptr); }
            finally { Marshal.ZeroFreeGlobalAllocUnicode(ptr); }
        }

        private static CallContextType CreateContext() => new CallContextType
        {
            ClientMachineName = Environment.MachineName,
            GUID_Company = ModuleSettings.GUID_Company,
        };

        #endregion

        #region Call core

        /// <summary>Runs one operation on a new client, with the contract-version header, and maps its faults.</summary>
        private static T Invoke<T>(Func<IETrzbyWebService, CallContextType, T> operation)
        {
            // The call blocks this thread until the answer is read: Mono's HTTP client posts parts of its reading to the
            // thread's synchronization context, which on a thread that has shown a form (the wait dialog) is the
            // blocked message loop, so without this the call hung until the send timeout.
            SynchronizationContext callerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            ETrzbyWebServiceClient client = CreateClient();
            try
            {
                T result;
                using (new OperationContextScope(client.InnerChannel))
                {
                    var http = new HttpRequestMessageProperty();
                    http.Headers[CONTRACT_VERSION_HEADER] = CLIENT_CONTRACT_VERSION.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = http;
                    result = operation(client.Service, CreateContext());
                }
                client.Close();
                return result;
            }
            catch (FaultException fe)
            {
                client.Abort();
                throw MapFault(fe);
            }
            catch (Exception)
            {
                client.Abort();
                throw;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(callerContext);
            }
        }

        /// <summary>A fault of the service is a message for the user (with the fault's detail where it carries one).</summary>
        internal static UserException MapFault(FaultException fault)
        {
            string message = new AsyncException(fault).Message;
            if (!fault.GetType().IsGenericType)
                message = fault.Message;
            return new UserException(message, fault);
        }

        /// <summary>Checks (once until reset) that the server speaks a contract this client accepts.</summary>
        private static void EnsureServerContract()
        {
            lock (_versionLock)
            {
                if (_serverContractVersion == null)
                {
                    ContractVersionType version = Invoke((s, c) => s.GetContractVersion(c));
                    CheckServerContract(version);
                    _serverContractVersion = version;
                }
            }
        }

        internal static void CheckServerContract(ContractVersionType version)
        {
            if (version == null || version.VersionNumber < MINIMUM_SERVER_CONTRACT_VERSION)
                throw new ServerContractTooOldException();
        }

        private static T Call<T>(Func<IETrzbyWebService, CallContextType, T> operation)
        {
            EnsureServerContract();
            return Invoke(operation);
        }

        private static void Call(Action<IETrzbyWebService, CallContextType> operation) =>
            Call<object>((s, c) => { operation(s, c); return null; });

        private static Task<T> CallAsync<T>(Func<IETrzbyWebService, CallContextType, T> operation, CancellationToken cancellationToken) =>
            Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return Call(operation);
            }, cancellationToken);

        #endregion

        #region Calls

        internal static ContractVersionType Call_GetContractVersion()
        {
            ContractVersionType version = Invoke((s, c) => s.GetContractVersion(c));
            CheckServerContract(version);
            lock (_versionLock)
                _serverContractVersion = version;
            return version;
        }

        internal static Task<ContractVersionType> Call_GetContractVersionAsync(CancellationToken cancellationToken) =>
            Task.Run(() => Call_GetContractVersion(), cancellationToken);

        internal static string Call_Test(string text) => Call((s, c) => s.Test(c, text));

        internal static void Call_QueueTrzba(TrzbaType trzba) => Call((s, c) => s.QueueTrzba(c, trzba));

        internal static ProcessingResultType Call_GetTrzbaResult(Guid guid, int secondsTimeout) =>
            Call((s, c) => s.GetTrzbaResult(c, guid, secondsTimeout));

        /// <summary>
        /// Waits for the result of a queued sale behind the wait dialog: asks the server again while it has no answer
        /// from the portal yet, until one comes or the user cancels.
        /// </summary>
        internal static ProcessingResultType Call_GetTrzbaResultUI(IWin32Window dlgOwner, Guid guid)
        {
            using (var canceller = new CancellationTokenSource())
            {
                return WaitingForm.InvokeFunction(dlgOwner, async () =>
                {
                    while (true)
                    {
                        ProcessingResultType result = Call_GetTrzbaResult(guid, RESULT_WAIT_SECONDS);
                        if (result == null || result.ResultType != ProcessingResultEnumType.NoResponse || canceller.IsCancellationRequested)
                            return result;
                        await Task.Delay(200).ConfigureAwait(false);
                    }
                }, canceller);
            }
        }

        internal static TrzbaRecordType[] Call_LoadTrzbaRecords(TrzbaFilterType filter) =>
            Call((s, c) => s.LoadTrzbaRecords(c, filter)) ?? new TrzbaRecordType[0];

        internal static TrzbaRecordType[] Call_LoadTrzbaRecordsByGuids(Guid[] guids) =>
            Call((s, c) => s.LoadTrzbaRecordsByGuids(c, guids)) ?? new TrzbaRecordType[0];

        internal static int Call_LoadTrzbaRecordsCount(TrzbaFilterType filter) => Call((s, c) => s.LoadTrzbaRecordsCount(c, filter));

        internal static Task<int> Call_LoadTrzbaRecordsCountAsync(TrzbaFilterType filter, CancellationToken cancellationToken) =>
            CallAsync((s, c) => s.LoadTrzbaRecordsCount(c, filter), cancellationToken);

        internal static ZpravaRecordType[] Call_LoadZpravaRecords(Guid guidTrzba) =>
            Call((s, c) => s.LoadZpravaRecords(c, guidTrzba)) ?? new ZpravaRecordType[0];

        internal static ZpravaRecordDetailType Call_LoadZpravaRecord(Guid uuid_zpravy) => Call((s, c) => s.LoadZpravaRecord(c, uuid_zpravy));

        internal static void Call_DeleteTrzbaRecord(Guid guid) => Call((s, c) => s.DeleteTrzbaRecord(c, guid));

        internal static void Call_SetTrzbaRecordClosed(Guid guid) => Call((s, c) => s.SetTrzbaRecordClosed(c, guid));

        internal static void Call_ReQueueTrzba(Guid guid) => Call((s, c) => s.ReQueueTrzba(c, guid));

        internal static string[] Call_LoadEic() => Call((s, c) => s.LoadEic(c)) ?? new string[0];

        internal static string[] Call_LoadAuthUser() => Call((s, c) => s.LoadAuthUser(c)) ?? new string[0];

        internal static int[] Call_LoadIdJednotky(string eic) => Call((s, c) => s.LoadIdJednotky(c, eic)) ?? new int[0];

        internal static string[] Call_LoadIdPokl(string eic, int? id_jednotky) => Call((s, c) => s.LoadIdPokl(c, eic, id_jednotky)) ?? new string[0];

        internal static CertificateDescriptorType[] Call_LoadServerCertificates(CertificateFilterType filter) =>
            Call((s, c) => s.LoadServerCertificates(c, filter)) ?? new CertificateDescriptorType[0];

        internal static CertificateImportReportType Call_ImportCertificate(byte[] rawCertificate, string password) =>
            Call((s, c) => s.ImportCertificate(c, rawCertificate, password));

        internal static ServerConfigurationType Call_GetServerConfiguration() => Call((s, c) => s.GetServerConfiguration(c));

        internal static void Call_SetServerConfiguration(ServerConfigurationType configuration) =>
            Call((s, c) => s.SetServerConfiguration(c, configuration));

        internal static DateTime? Call_GetEarliestCertificateExpirationTime(string eic, int? id_jednotky, string id_pokl) =>
            Call((s, c) => s.GetEarliestCertificateExpirationTime(c, eic, id_jednotky, id_pokl));

        internal static Task<DateTime?> Call_GetEarliestCertificateExpirationTimeAsync(string eic, int? id_jednotky, string id_pokl, CancellationToken cancellationToken) =>
            CallAsync((s, c) => s.GetEarliestCertificateExpirationTime(c, eic, id_jednotky, id_pokl), cancellationToken);

        internal static CertificateRuleStatusType Call_GetCertificateRuleStatus(string eic, int id_jednotky, string id_pokl) =>
            Call((s, c) => s.GetCertificateRuleStatus(c, eic, id_jednotky, id_pokl));

        internal static Task<CertificateRuleStatusType> Call_GetCertificateRuleStatusAsync(string eic, int id_jednotky, string id_pokl, CancellationToken cancellationToken) =>
            CallAsync((s, c) => s.GetCertificateRuleStatus(c, eic, id_jednotky, id_pokl), cancellationToken);

        #endregion
    }
}
