namespace EPlatby.Communication
{
    /// <summary>
    /// The kinds of card service request (CardServiceRequest RequestType attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum CardServiceRequestTypeEnum
    {
        CardPayment,
        PaymentRefund,
        PaymentReversal,
        CardPreAuthorisation,
        CardFinancialAdvice,
        TicketReprint,
        Diagnostics
    }
}
