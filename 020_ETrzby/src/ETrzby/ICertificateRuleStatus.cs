using System;
using System.Runtime.InteropServices;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="CertificateRuleStatus"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificateRuleStatus
    {
        DateTime CertificateNotAfter { get; }
        bool CertificateNotAfterSpecified { get; }
        bool RuleExists { get; }
        bool CertificateExists { get; }
        bool CertificateHasPrivateKey { get; }
    }
}
