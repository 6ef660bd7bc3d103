namespace valvivex.lib.Certificates
{
    /// <summary>
    /// Names a certificate by issuer and serial number (the members come from VALVIVEX.Tools.ICertificateInfo).
    /// </summary>
    public interface ICertificateInfo : VALVIVEX.Tools.ICertificateInfo
    {
    }
}
