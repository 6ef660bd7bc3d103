using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Stav odpovědi ČSSZ (Status, AplikacniStatus); NONE když stav chybí nebo ho nelze přečíst.
    /// </summary>
    [ComVisible(false)]
    public enum CsszResponseStatus
    {
        NONE = 0,
        OK,
        VAROVANI,
        CHYBA
    }
}
