namespace ETrzbyServer.PortalEET
{
    /// <summary>
    /// What was found in a portal response.
    /// </summary>
    internal enum SoapIncomingMessageState
    {
        NoDocument,
        DocumentIsValid,
        DocumentIsEmpty,
        DocumentIsHtml,
        DocumentIsSoapFaultResponse,
        ExceptionParsingResponse,
        ExceptionParsingResult,
    }
}
