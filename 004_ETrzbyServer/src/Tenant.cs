using System.Diagnostics;

namespace ETrzbyServer
{
    /// <summary>
    /// It encapsulates a tenant information
    /// </summary>
    [DebuggerDisplay("{AisType}|{AisUrl}")]
    public class Tenant
    {
        /// <summary>
        /// It instantiates a new tenant instance
        /// </summary>
        /// <param name="aisType">Resolved AIS type</param>
        /// <param name="aisUrl">Resolved AIS URL (without query string)</param>
        public Tenant(string aisType, string aisUrl)
        {
            if (string.IsNullOrWhiteSpace(aisType))
            {
                throw new System.ArgumentNullException("aisType");
            }
            if (string.IsNullOrWhiteSpace(aisUrl))
            {
                throw new System.ArgumentNullException("aisUrl");
            }

            AisType = aisType;
            AisUrl = aisUrl;
        }

        /// <summary>
        /// A resolved AIS type
        /// </summary>
        public string AisType { get; private set; }
        /// <summary>
        /// A resolved AIS URL (without query string)
        /// </summary>
        public string AisUrl { get; private set; }
        /// <summary>
        /// A tenant-related tag, it could be a user context
        /// </summary>
        public object Tag { get; set; }
    }
}
