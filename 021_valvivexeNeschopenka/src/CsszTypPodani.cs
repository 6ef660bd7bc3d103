using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Typ podání (formuláře) DPN a NP.
    /// </summary>
    [ComVisible(false)]
    public enum CsszTypPodani
    {
        RDPN1,
        RDPN3,
        PTDPN,
        HOL,
        ZOLUSU,
        ZOLOSOU,
        ZPNPUS,
        ZUSPVY,
        HOLNP,
        PDP,
        PHDZD,
        PTNP,
        RPDP1,
        RPDP2,
        RPOP1,
        RPOP2
    }
}
