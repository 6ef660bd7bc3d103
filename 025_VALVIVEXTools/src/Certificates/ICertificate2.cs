using System.Security.Cryptography.X509Certificates;

namespace VALVIVEX.Tools.Certificates
{
    /// <summary>
    /// An object that holds an X.509 certificate.
    /// </summary>
    public interface ICertificate2
    {
        X509Certificate2 Certificate { get; }
    }
}
