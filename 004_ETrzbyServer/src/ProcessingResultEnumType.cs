using System.Runtime.Serialization;

namespace ETrzbyServer
{
    /// <summary>
    /// The outcome of one attempt to send a sale to the tax portal. The int value is what the persistors
    /// store in resp_type.
    /// </summary>
    [DataContract(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public enum ProcessingResultEnumType
    {
        [EnumMember]
        NoResponse = 0,
        [EnumMember]
        PokReceived = 1,
        [EnumMember]
        PortalSuccessReceived = 2,
        [EnumMember]
        PortalErrorReceived = 3,
        [EnumMember]
        PortalSoapFaultReceived = 4,
        [EnumMember]
        PortalCommunicationExceptionOccurred = 5,
        [EnumMember]
        PortalTimeoutExpired = 6,
        [EnumMember]
        UnspecifiedErrorOccurred = 7,

        // The sending task names the portal's Chyba answer by how much of the request it refused; on the
        // wire and in the database both are the portal error that GetTrzbaResult reports with its Chyba.
        PortalRequestIsFullyInvalid = PortalErrorReceived,
        PortalRequestIsPartiallyInvalid = PortalErrorReceived,
    }
}
