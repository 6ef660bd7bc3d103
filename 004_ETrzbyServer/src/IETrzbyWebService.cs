using System;
using System.ServiceModel;

namespace ETrzbyServer
{
    /// <summary>
    /// The eTrzby web service contract (version <see cref="ETrzbyWebService.CONTRACT_VERSION"/>). Every call carries
    /// the caller's <see cref="CallContextType"/>; the tenant (AIS type and URL) and the user come with the HTTP
    /// request and are resolved before the call.
    /// </summary>
    [ServiceContract(Namespace = ETrzbyWebService.NAMESPACE)]
    public interface IETrzbyWebService
    {
        [OperationContract]
        ContractVersion GetContractVersion(CallContextType context);

        [OperationContract]
        string Test(CallContextType context, string text);

        [OperationContract]
        void QueueTrzba(CallContextType context, TrzbaType trzba);

        [OperationContract]
        ProcessingResultType GetTrzbaResult(CallContextType context, Guid guid, int secondsTimeout);

        [OperationContract]
        ServerConfigurationType GetServerConfiguration(CallContextType context);

        [OperationContract]
        void SetServerConfiguration(CallContextType context, ServerConfigurationType configuration);

        [OperationContract]
        CertificateDescriptorType[] LoadServerCertificates(CallContextType context, CertificateFilterType filter);

        [OperationContract]
        CertificateImportReportType ImportCertificate(CallContextType context, byte[] rawCertificate, string password);

        [OperationContract]
        TrzbaRecordType[] LoadTrzbaRecords(CallContextType context, TrzbaFilterType filter);

        [OperationContract]
        TrzbaRecordType[] LoadTrzbaRecordsByGuids(CallContextType context, Guid[] guids);

        [OperationContract]
        int LoadTrzbaRecordsCount(CallContextType context, TrzbaFilterType filter);

        [OperationContract]
        ZpravaRecordType[] LoadZpravaRecords(CallContextType context, Guid guidTrzba);

        [OperationContract]
        ZpravaRecordDetailType LoadZpravaRecord(CallContextType context, Guid uuid_zpravy);

        [OperationContract]
        void DeleteTrzbaRecord(CallContextType context, Guid guidTrzba);

        [OperationContract]
        void SetTrzbaRecordClosed(CallContextType context, Guid guidTrzba);

        [OperationContract]
        void ReQueueTrzba(CallContextType context, Guid guidTrzba);

        [OperationContract]
        string[] LoadAuthUser(CallContextType context);

        [OperationContract]
        string[] LoadDic(CallContextType context);

        [OperationContract]
        int[] LoadIdProvozovna(CallContextType context, string dic);

        [OperationContract]
        string[] LoadIdPokladna(CallContextType context, string dic, int? id_provozovna);

        [OperationContract]
        string[] LoadEic(CallContextType context);

        [OperationContract]
        int[] LoadIdJednotky(CallContextType context, string eic);

        [OperationContract]
        string[] LoadIdPokl(CallContextType context, string eic, int? id_jednotky);

        [OperationContract]
        DateTime? GetEarliestCertificateExpirationTime(CallContextType context, string eic, int? id_jednotky, string id_pokl);

        [OperationContract]
        CertificateRuleStatusType GetCertificateRuleStatus(CallContextType context, string eic, int id_jednotky, string id_pokl);
    }
}
