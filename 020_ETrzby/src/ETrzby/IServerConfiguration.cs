using System;
using VALVIVEX.Tools.ComTypes;
using System.Runtime.InteropServices;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="ServerConfiguration"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IServerConfiguration
    {
        ICertificateAssignmentRuleCollection CertificateRules { get; }
        string Tag { get; }
        string ToXml();
        void SaveToComStream(IStream stream, int codePage);
    }
}
