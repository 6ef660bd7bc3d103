namespace EPlatby.Communication
{
    /// <summary>
    /// The kinds of service request (ServiceRequest RequestType attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum ServiceRequestTypeEnum
    {
        Diagnosis,
        Reconciliation,
        ReconciliationWithClosure,
        Login,
        Logoff,
        AbortRequest
    }
}
