using System;
using System.Runtime.InteropServices;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="CertificateAssignmentRuleCollection"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificateAssignmentRuleCollection
    {
        ICertificateAssignmentRule this[int index] { get; }
        System.Collections.IEnumerator GetEnumerator();
        int Count { get; }
    }
}
