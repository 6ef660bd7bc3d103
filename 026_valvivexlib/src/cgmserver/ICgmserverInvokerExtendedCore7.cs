using System.Security.Cryptography.X509Certificates;

namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// The client certificate of the TLS connection.
    /// </summary>
    public interface ICgmserverInvokerExtendedCore7
    {
        X509Certificate2 SslCertificate { get; }
    }
}
