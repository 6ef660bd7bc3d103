using System;
using System.Runtime.InteropServices;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="CertificateAssignmentRule"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificateAssignmentRule
    {
        int id_jednotky { get; }
        bool id_jednotkySpecified { get; }
        ICertificateInfo Certificate { get; }
        string eic_popl { get; }
        string id_pokl { get; }
        string Tag { get; }
    }
}
