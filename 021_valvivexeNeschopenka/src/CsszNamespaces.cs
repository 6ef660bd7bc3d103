using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Prefixy jmenných prostorů zpráv ČSSZ; hodnota je klíč v NamespaceManagerBuilder.Namespaces.
    /// </summary>
    [ComVisible(false)]
    public enum CsszNamespaces
    {
        URN = 0,
        URN1 = 1,
        URN2 = 2,
        URN3 = 3,
        SOAPENV = 9
    }
}
