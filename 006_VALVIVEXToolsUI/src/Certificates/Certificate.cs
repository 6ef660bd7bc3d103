/*
 * The certificate as this part hands it out: VALVIVEX.Tools' Certificate that is also the
 * ICertificateDescriptor2 of valvivex.lib (VALVIVEX.Tools cannot name valvivex.lib's interfaces,
 * since valvivex.lib builds on it). Inside VALVIVEX.Tools.UI.Certificates the name Certificate
 * means this class.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using valvivex.lib.Certificates;

namespace VALVIVEX.Tools.UI.Certificates
{
    [ComVisible(false)]
    public class Certificate : VALVIVEX.Tools.Certificates.Certificate, ICertificateDescriptor2
    {
        public Certificate(X509Certificate2 certificate) : base(certificate)
        {
        }

        X509Certificate2 ICertificateDescriptor2.Certificate => InnerCertificate;
    }
}
