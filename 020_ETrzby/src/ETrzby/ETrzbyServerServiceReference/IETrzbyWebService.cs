// Client side of the eTrzby web service contract (004_ETrzbyServer IETrzbyWebService, contract version 5): the same
// contract name, namespace and operations, over the client's copies of the data types.
namespace ETrzby.ETrzbyServerServiceReference
{
    using System;
    using System.ServiceModel;

    [ServiceContract(Namespace = "http://cz.valvivex.com/eTrzby/contract", Name = "IETrzbyWebService")]
    public interface IETrzbyWebService
    {
        [OperationContract]
        ContractVersionType GetContractVersion(CallContextType context);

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

    /// <summary>The WCF client of <see cref="IETrzbyWebService"/>.</summary>
    public class ETrzbyWebServiceClient : ClientBase<IETrzbyWebService>
    {
        public ETrzbyWebServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <summary>The service channel (every operation of the contract).</summary>
        public IETrzbyWebService Service => Channel;
    }
}
