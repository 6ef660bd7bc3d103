namespace valvivex.lib.Certificates
{
    /// <summary>
    /// Picks one certificate: by thumbprint, else by issuer and serial number.
    /// </summary>
    public interface ICertificateSelector
    {
        string Issuer { get; set; }
        string SerialNumber { get; set; }
        string Thumbprint { get; set; }
    }
}
