namespace valvivex.lib.Certificates
{
    /// <summary>
    /// Narrows the certificates a repository loads (null loads them all).
    /// </summary>
    public interface ICertificateFilter
    {
    }
}
