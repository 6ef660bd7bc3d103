namespace valvivex.lib.Certificates
{
    /// <summary>
    /// The certificate user interface that a part provides to the container.
    /// </summary>
    public interface IValvivexCertificateUI
    {
        ICertificateSelector CreateCertificateSelector();
    }
}
