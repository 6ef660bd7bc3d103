namespace VALVIVEX.Tools
{
    /// <summary>
    /// Identifies a certificate by its issuer and serial number.
    /// </summary>
    /// <remarks>
    /// It stands in namespace VALVIVEX.Tools (not .Certificates): 006's certificate UI files import both
    /// VALVIVEX.Tools.Certificates and valvivex.lib.Certificates, and valvivex.lib.Certificates has its own
    /// ICertificateInfo (used by 011); from the VALVIVEX.Tools.UI.* namespaces this one is found first.
    /// </remarks>
    public interface ICertificateInfo
    {
        string Issuer { get; }
        string SerialNumber { get; }
    }
}
