using System;
using System.Runtime.InteropServices;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="TrzbaRecord"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITrzbaRecord
    {
        string GUID { get; }
        string celk_trzba { get; }
        string urceno_cerp_zuct { get; }
        string cerp_zuct { get; }
        DateTime dat_prij { get; }
        bool overeni { get; set; }
        string eic_popl { get; set; }
        string eic_poverujiciho { get; set; }
        bool povereni_vice_popl { get; set; }
        int id_jednotky { get; set; }
        string id_pokl { get; set; }
        string porad_cis { get; set; }
        System.DateTime dat_trzby { get; set; }
        string pok { get; set; }
        System.DateTime Created { get; set; }
        bool Closed { get; set; }
        bool Suspended { get; set; }
        string AuthUser { get; set; }
        string ClientMachineName { get; set; }
        bool UseTestPortal { get; set; }
        string ToXml();
    }
}
