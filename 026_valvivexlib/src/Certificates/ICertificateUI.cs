using System;
using System.Security.Cryptography.X509Certificates;

namespace valvivex.lib.Certificates
{
    /// <summary>
    /// The picker over the user's personal certificate store that a part provides to the container.
    /// </summary>
    public interface ICertificateUI
    {
        X509Certificate2 SelectCertificate4PersonalStore(X509Certificate2 preferredCertificate, IntPtr dlgOwnerHandle);

        X509Certificate2 SelectCertificate4PersonalStore(VALVIVEX.Tools.ICertificateInfo preferredCertificate, IntPtr dlgOwnerHandle);
    }
}
