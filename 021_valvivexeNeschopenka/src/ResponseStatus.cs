using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Stav odeslání zapisovaný do HttpStatusCssz, když odpověď ČSSZ nepřišla.
    /// </summary>
    [ComVisible(false)]
    public enum ResponseStatus
    {
        Cancel
    }
}
