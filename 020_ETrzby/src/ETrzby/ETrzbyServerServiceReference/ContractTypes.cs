// Client copies of the data types of the eTrzby web service contract (004_ETrzbyServer ContractTypes.cs, the same
// data-contract names and namespace); the others (TrzbaFilterType, TrzbaRecordType, ZpravaRecord*) are in Reference.cs.
namespace ETrzby.ETrzbyServerServiceReference
{
    /// <summary>
    /// Contract version.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "ContractVersion", Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class ContractVersionType
    {
        /// <summary>
        /// Contract version number.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public int VersionNumber { get; set; }

        /// <summary>
        /// Server build time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public System.DateTime ServerBuildTimeUtc { get; set; }
    }

    /// <summary>
    /// Call context of the client.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class CallContextType
    {
        /// <summary>
        /// Client machine name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string ClientMachineName { get; set; }

        /// <summary>
        /// Company identifier.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public System.Nullable<System.Guid> GUID_Company { get; set; }
    }

    /// <summary>
    /// Flags indicating the result of certificate rule searching.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class CertificateRuleStatusType
    {
        /// <summary>
        /// Indicates that a matching rule exists.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public bool RuleExists { get; set; }

        /// <summary>
        /// Indicates, that certificate from the matching rule exists.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public bool CertificateExists { get; set; }

        /// <summary>
        /// Indicates, that certificate from the matching rule has the private key.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public bool CertificateHasPrivateKey { get; set; }

        /// <summary>
        /// Expiration date of the found certificate. Exists if <see cref="CertificateRuleStatusType.CertificateExists"/> is true.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<System.DateTime> CertificateNotAfter { get; set; }

    }

    /// <summary>
    /// Certificate assignment rule.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class CertificateAssignmentRuleType
    {
        /// <summary>
        /// Rule tag.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string Tag { get; set; }

        /// <summary>
        /// Certificate description.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public CertificateInfoType Certificate { get; set; }

        /// <summary>
        /// Taxpayer's identification number.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string eic_popl { get; set; }

        /// <summary>
        /// Select rule for the first establishment, or all sites.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<int> id_jednotky { get; set; }

        /// <summary>
        /// Cash desk identifier.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string id_pokl { get; set; }

    }

    /// <summary>
    /// Certificate description.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class CertificateInfoType
    {
        /// <summary>
        /// Certificate thumbprint.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string Thumbprint { get; set; }

        /// <summary>
        /// Certificate issuer.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string Issuer { get; set; }

        /// <summary>
        /// Certificate serial number.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Certificate subject.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string Subject { get; set; }

        /// <summary>
        /// Certificate expiration date.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public System.DateTime NotAfter { get; set; }

        /// <summary>
        /// Certificate friendly name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string FriendlyName { get; set; }

        /// <summary>
        /// Indicates that the certificate exists on the server. Contains valid value in the response.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<bool> Exists { get; set; }

        /// <summary>
        /// Indicates that the certificate has the private key. Contains valid value in the response.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<bool> HasPrivateKey { get; set; }

        /// <summary>
        /// Certificate valid from date.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<System.DateTime> NotBefore { get; set; }

    }

    /// <summary>
    /// Certificate description.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class CertificateDescriptorType
    {
        /// <summary>
        /// Certificate Issuer.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string Issuer { get; set; }

        /// <summary>
        /// Certificate serial number.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Certificate Subject.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string Subject { get; set; }

        /// <summary>
        /// Certificate key usage.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string KeyUsage { get; set; }

        /// <summary>
        /// Certificate enhanced key usage.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string EnhancedKeyUsage { get; set; }

        /// <summary>
        /// Certificate friendly name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string FriendlyName { get; set; }

        /// <summary>
        /// Certificate expiration date.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public System.DateTime NotAfter { get; set; }

        /// <summary>
        /// Certificate valid from date.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public System.DateTime NotBefore { get; set; }

        /// <summary>
        /// Indicator certificate has private key.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public bool HasPrivateKey { get; set; }

        /// <summary>
        /// Certificate thumbprint.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string Thumbprint { get; set; }

    }

    /// <summary>
    /// Certificate filter database query.
    /// Only the filled fields are check for conditions.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class CertificateFilterType
    {
        /// <summary>
        /// Certificate thumbprint hash value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string Thumbprint { get; set; }

        /// <summary>
        /// Determines state of the certificate date.
        /// If true, then search certificates with the expired date.
        /// If false, then search certificates with the valid date.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<bool> IsExpired { get; set; }

        /// <summary>
        /// If true, then search certificates with the private key property.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<bool> HasPrivateKey { get; set; }

    }

    /// <summary>
    /// Certificate import report.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class CertificateImportReportType
    {
        /// <summary>
        /// Imported certificate store name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string StoreName { get; set; }

        /// <summary>
        /// User name who executed certificate import.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string UserName { get; set; }
    }

    /// <summary>
    /// Záznam o tržbě zasílaný na server.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class TrzbaType
    {
        /// <summary>
        /// Jedinečný identifikátor tržby.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public System.Guid GUID { get; set; }

        /// <summary>
        /// Režim ověření.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public bool overeni { get; set; }

        /// <summary>
        /// Daňové identifikační číslo poplatníka.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string eic_popl { get; set; }

        /// <summary>
        /// Daňové identifikační číslo pověřujícího poplatníka.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string eic_poverujiciho { get; set; }

        /// <summary>
        /// Pověření pro více poplatníků.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public bool povereni_vice_popl { get; set; }

        /// <summary>
        /// Identifikátor provozovny.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public int id_jednotky { get; set; }

        /// <summary>
        /// Identifikátor pokladního zařízení.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string id_pokl { get; set; }

        /// <summary>
        /// Pořadové číslo účtenky.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string porad_cis { get; set; }

        /// <summary>
        /// Datum a čas přijetí tržby.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public System.DateTime dat_trzby { get; set; }

        /// <summary>
        /// Celková částka tržby.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public decimal celk_trzba { get; set; }

        /// <summary>
        /// Částka určená k následnému čerpání nebo zúčtování.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<decimal> urceno_cerp_zuct { get; set; }

        /// <summary>
        /// Částka následného čerpání nebo zúčtování.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Nullable<decimal> cerp_zuct { get; set; }

        /// <summary>
        /// Určení portálu, kam má být zpráva přijata.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public bool UseTestPortal { get; set; }
    }

    /// <summary>
    /// Kolekce zpráv přijata/odmítnuta.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class ProcessingResultType
    {
        /// <summary>
        /// Typ odpovedi.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public ProcessingResultEnumType ResultType { get; set; }

        /// <summary>
        /// Uspesna odpoved prijata.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public PortalSuccessResponseType SuccessResponse { get; set; }

        /// <summary>
        /// Chybova odpoved prijata.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public PortalErrorResponseType ErrorResponse { get; set; }

        /// <summary>
        /// Exception message.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Flag for the message with communication closing.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public bool IsClosed { get; set; }

        /// <summary>
        /// Flag for the message with communication suspending.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public bool IsSuspended { get; set; }
    }

    /// <summary>
    /// Uspesna chybova zprava o prijmu do eTRZBY.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class PortalSuccessResponseType
    {
        /// <summary>
        /// Datum a cas prijeti zpravy Portalem eTRZBY.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public System.DateTime dat_prij { get; set; }

        /// <summary>
        /// Kod prijimaciho mista eTRZBY od MF.
        /// Prefix 907 je urcen jen pro test_eTRZBY.
        /// Prefix 3d93 je urcen jen pro ostra eTRZBY.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string pok { get; set; }

        /// <summary>
        /// Informace o typu spojeni.
        /// Pokud je false, jedna se o ostre spojeni.
        /// Pokud je true, jedna se o testovaci spojeni.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool test { get; set; }

        /// <summary>
        /// Pole varovani.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VarovaniType[] Varovani { get; set; }
    }

    /// <summary>
    /// Neuspesna chybova zprava o odmitnuti prijmu do eTRZBY.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class PortalErrorResponseType
    {
        /// <summary>
        /// Datum a cas odmitnuti zpravy Portalem eTRZBY.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> dat_odmit { get; set; }

        /// <summary>
        /// Informace o typu spojeni.
        /// Pokud je false, jedna se o ostre spojeni.
        /// Pokud je true, jedna se o testovaci spojeni.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public bool test { get; set; }

        /// <summary>
        /// Oduvodneni odmitnuti zpravy Portalem eTRZBY.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ChybaType Chyba { get; set; }

        /// <summary>
        /// Pole varovani.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VarovaniType[] Varovani { get; set; }
    }

    /// <summary>
    /// Obsah vzpravy v odpovedi v odpovedi dotazu treti strany.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class ChybaType
    {
        /// <summary>
        /// Kod chyby.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public int kod { get; set; }

        /// <summary>
        /// Text chybove zpravy.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public string Chyba { get; set; }
    }

    /// <summary>
    /// Obsah varovani v odpovedi GUQueryVystup.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class VarovaniType
    {
        /// <summary>
        /// Zaznam zpravy Portalem eTRZBY.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string Tag { get; set; }

        /// <summary>
        /// Kod Varovani.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> kod_varov { get; set; }

        /// <summary>
        /// Text chybove zpravy.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Varovani { get; set; }
    }

    /// <summary>
    /// Server configuration.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public class ServerConfigurationType
    {
        /// <summary>
        /// Certificate rules for all
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public CertificateAssignmentRuleType[] CertificateRules { get; set; }

        /// <summary>
        /// Configuration identifier.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string Tag { get; set; }
    }

    /// <summary>
    /// The outcome of one attempt to send a sale to the tax portal. The int value is what the persistors
    /// store in resp_type.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
    public enum ProcessingResultEnumType
    {
        [System.Runtime.Serialization.EnumMember]
        NoResponse = 0,
        [System.Runtime.Serialization.EnumMember]
        PokReceived = 1,
        [System.Runtime.Serialization.EnumMember]
        PortalSuccessReceived = 2,
        [System.Runtime.Serialization.EnumMember]
        PortalErrorReceived = 3,
        [System.Runtime.Serialization.EnumMember]
        PortalSoapFaultReceived = 4,
        [System.Runtime.Serialization.EnumMember]
        PortalCommunicationExceptionOccurred = 5,
        [System.Runtime.Serialization.EnumMember]
        PortalTimeoutExpired = 6,
        [System.Runtime.Serialization.EnumMember]
        UnspecifiedErrorOccurred = 7,

        // The sending task names the portal's Chyba answer by how much of the request it refused; on the
        // wire and in the database both are the portal error that GetTrzbaResult reports with its Chyba.
        PortalRequestIsFullyInvalid = PortalErrorReceived,
        PortalRequestIsPartiallyInvalid = PortalErrorReceived,
    }
}
