namespace valvivex.lib.Certificates
{
    /// <summary>
    /// Where a certificate repository put an imported certificate.
    /// </summary>
    public interface ICertificateImportReport
    {
        string StoreName { get; }
        string UserName { get; }
        string MachineName { get; }
    }
}
