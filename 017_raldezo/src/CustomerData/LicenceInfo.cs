using System.Linq;
using System.Runtime.InteropServices;
using valvivex.lib.CustomerData;

using CC = raldezo.cgmserver.ClientRawCore;

namespace raldezo.CustomerData
{
    /// <summary>
    /// Information object for CustomerData
    /// </summary>
    [ComVisible(false)]
    public class LicenceInfo : ILicenceInfo
    {
        private readonly CC inner = null;
        private string customerID = null;
        /// <summary>
        /// Key, user customer identification, if not specified value of sapId of ValvivexServer.AIS object is
        /// </summary>
        public string CustomerID { get => customerID ?? inner.SapId; set => customerID = value; }
        /// <summary>
        /// Serial number from action key of user
        /// </summary>
        public string Serial => inner.Serial;
        /// <summary>
        /// License of CGMclient device
        /// </summary>
        public string Licence => inner.Licence;
        /// <summary>
        /// LsmClid of CGMclient device
        /// </summary>
        public string LsmClid => inner.LsmClid;
        /// <summary>
        /// Only constructor
        /// </summary>
        /// <param name="clientRawCore">instance of CC</param>
        public LicenceInfo(CC clientRawCore)
        {
            this.inner = clientRawCore;
        }

    }
}
