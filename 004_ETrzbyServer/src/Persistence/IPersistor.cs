using System;

namespace ETrzbyServer.Persistence
{
    /// <summary>
    /// Storage of one AIS type: the sale records, their send attempts (zprava) and warnings (varovani),
    /// the server configuration (certificate rules) and the certificates imported by the module.
    /// Implementations are named in the AIS definitions of the configuration and created by type name.
    /// </summary>
    public interface IPersistor
    {
        Tenant[] GetTenants(object state = null);

        DbServerConfiguration LoadServerConfiguration(Tenant tenant, object state = null);
        void SaveServerConfiguration(Tenant tenant, DbServerConfiguration configuration, object state = null);

        void SaveTrzbaRecord(Tenant tenant, DbTrzbaRecord record, object state = null);
        DbTrzbaRecord[] LoadTrzbaRecords(Tenant tenant, DbTrzbaFilter filter, object state = null);
        DbTrzbaRecord[] LoadTrzbaRecordsByGuids(Tenant tenant, Guid[] guids, object state = null);
        int LoadTrzbaRecordsCount(Tenant tenant, DbTrzbaFilter filter, object state = null);
        void DeleteTrzbaRecord(Tenant tenant, Guid guidTrzba, object state = null);

        void SaveZpravaRecord(Tenant tenant, DbZpravaRecord record, object state = null);
        DbZpravaRecord[] LoadZpravaRecords(Tenant tenant, Guid guidTrzba, object state = null);
        DbZpravaRecord LoadZpravaRecord(Tenant tenant, Guid uuid_zpravy, object state = null);
        int LoadZpravaRecordsCount(Tenant tenant, Guid guidTrzba, object state = null);
        void DeleteZpravaRecord(Tenant tenant, Guid uuid_zpravy, object state = null);

        void SaveVarovaniRecord(Tenant tenant, DbVarovaniRecord record, object state = null);
        DbVarovaniRecord[] LoadVarovaniRecords(Tenant tenant, Guid uuid_zpravy, object state = null);

        string[] LoadAuthUser(Tenant tenant, object state = null);
        string[] LoadEic(Tenant tenant, object state = null);
        int[] LoadIdJednotky(Tenant tenant, string eic, object state = null);
        string[] LoadIdPokladna(Tenant tenant, string eic, int? id_jednotky, object state = null);

        DbCertificateRecord[] LoadCertificates(Tenant tenant, object state = null);
        void SaveCertificate(Tenant tenant, DbCertificateRecord record, object state = null);
    }
}
