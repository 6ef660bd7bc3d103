using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Tools.Helpers
{
    /// <summary>
    /// Skupiny serverů podle CsszServerType.
    /// </summary>
    [ComVisible(false)]
    public static class EnumHelper
    {
        /// <summary>Ostré servery (kladné ServerID).</summary>
        public static bool ProductionServers(CsszServerType serverType) => (int)serverType > 0;

        /// <summary>Servery, na které se posílá přes VALVIVEX Server (ServerID 3 a -3).</summary>
        public static bool ValvivexServers(CsszServerType serverType) =>
            serverType == CsszServerType.OSTRE_VIA_CGMSERVER || serverType == CsszServerType.TESTOVACI_VIA_CGMSERVER;
    }
}
