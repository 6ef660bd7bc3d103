using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Cílový server podání; hodnota je ServerID z XML uživatele (kladné = ostrý, záporné = testovací).
    /// </summary>
    [ComVisible(false)]
    public enum CsszServerType
    {
        OSTRE_ULOZISTE = 1,
        TESTOVACI_ULOZISTE = -1,
        OSTRE_ULOZISTE_BIS = 2,
        TESTOVACI_ULOZISTE_BIS = -2,
        OSTRE_VIA_CGMSERVER = 3,
        TESTOVACI_VIA_CGMSERVER = -3
    }
}
