using System;
using System.Runtime.InteropServices;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="CertificateInfo"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificateInfo
    {
        bool Exists { get; }
        bool ExistsSpecified { get; }
        bool HasPrivateKey { get; }
        bool HasPrivateKeySpecified { get; }
        DateTime NotBefore { get; }
        bool NotBeforeSpecified { get; }
        string Thumbprint { get; }
        string Issuer { get; }
        string SerialNumber { get; }
        string Subject { get; }
        string FriendlyName { get; }
    }
}
