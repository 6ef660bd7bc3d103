namespace ETrzbyServer.Authentication
{
    /// <summary>
    /// What a caller wants to reach; handed to <see cref="IETrzbyAuthProvider.AuthorizeUser"/>.
    /// </summary>
    public enum SecurityTarget
    {
        SendTrzba,
        ConfigureServer,
        LoadTrzbaRecords,
        LoadTrzbaRecordByGuid,
        LoadTrzbaRecordsCount,
        DeleteTrzbaRecord,
        ChangeTrzbaRecord,
        GetEarliestCertificateExpirationTime,
        GetCertificateRuleStatus,
        Commands,
        ManageServer,
    }
}
