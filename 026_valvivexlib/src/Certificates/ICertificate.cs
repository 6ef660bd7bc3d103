using System.Security.Cryptography.X509Certificates;

namespace valvivex.lib.Certificates
{
    /// <summary>
    /// An object that holds a certificate.
    /// </summary>
    public interface ICertificate
    {
        X509Certificate2 Certificate { get; }
    }
}
