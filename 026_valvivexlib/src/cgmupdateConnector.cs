using valvivex.update;

namespace valvivex.lib
{
    /// <summary>
    /// Looks up an installed product of the program (see valvivex.update.ValvivexUpdateConnector).
    /// </summary>
    public static class cgmupdateConnector
    {
        /// <summary>
        /// The installed version of the product with that name, or null.
        /// </summary>
        public static string TryFindProductInfos(string productName)
        {
            return ValvivexUpdateConnector.FindVersion(productName);
        }
    }
}
