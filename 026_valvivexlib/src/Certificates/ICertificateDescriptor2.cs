using System.Security.Cryptography.X509Certificates;

namespace valvivex.lib.Certificates
{
    /// <summary>
    /// A certificate descriptor that holds the certificate itself.
    /// </summary>
    public interface ICertificateDescriptor2 : ICertificateDescriptor
    {
        X509Certificate2 Certificate { get; }
    }
}
