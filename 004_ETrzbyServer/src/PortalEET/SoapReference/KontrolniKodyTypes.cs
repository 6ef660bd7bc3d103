// Attribute enums of the v3 schema's control codes (PkpElementType, BkpElementType in PortalEET.cs):
// the one value each that the schema allows.
namespace ETrzbyServer.PortalEET.SoapReference {

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public enum PkpDigestType {
        /// <remarks/>
        SHA256,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public enum PkpCipherType {
        /// <remarks/>
        RSA2048,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public enum PkpEncodingType {
        /// <remarks/>
        base64,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public enum BkpDigestType {
        /// <remarks/>
        SHA1,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public enum BkpEncodingType {
        /// <remarks/>
        base16,
    }
}
