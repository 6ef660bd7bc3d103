namespace ETrzbyServer.PortalEET
{
    /// <summary>
    /// Namespaces and element names of SOAP 1.1, WS-Addressing and WS-Security used by the portal messages.
    /// </summary>
    internal static class SoapMessageConstants
    {
        public const string SoapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string SchemaInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        public const string SchemaNamespace = "http://www.w3.org/2001/XMLSchema";
        public const string AddressingNamespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        public const string SecurityOasisNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        public const string SecurityUtilityNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        public const string X509TokenValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
        public const string Base64EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        public const string SoapEnvelopeTag = "Envelope";
        public const string SoapHeaderTag = "Header";
        public const string SoapBodyTag = "Body";
        public const string SoapFaultTag = "Fault";
        public const string SecurityTag = "Security";
    }
}
