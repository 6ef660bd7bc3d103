using System;

namespace valvivex.lib.Certificates
{
    /// <summary>
    /// The certificate user interface with the picker over any repository.
    /// </summary>
    public interface IValvivexCertificateUI2 : IValvivexCertificateUI
    {
        ICertificateDescriptor SelectCertificateFromRepository(IntPtr dlgOwnerHandle, ICertificateFormSettings certificateFormSettings,
            ICertificateSelector initCertificate, ICertificateRepository catalog, string caption);
    }
}
