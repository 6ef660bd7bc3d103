using System.Configuration;

namespace ETrzbyServer.Configuration
{
    /// <summary>
    /// The server's section of the host's configuration file:
    /// <code>
    /// &lt;section name="etrzbyServer" type="ETrzbyServer.Configuration.Defaults, ETrzbyServer" /&gt;
    /// &lt;etrzbyServer testPortalUrl="..." portalUrl="..."&gt;
    ///   &lt;aisDefinitions&gt;
    ///     &lt;add aisType="SAMPLE" persistorType="..." authProviderType="..." /&gt;
    ///   &lt;/aisDefinitions&gt;
    /// &lt;/etrzbyServer&gt;
    /// </code>
    /// A missing section reads as an empty one.
    /// </summary>
    public sealed class Defaults : ConfigurationSection
    {
        public const string SECTION_NAME = "etrzbyServer";

        private static Defaults _instance;

        public static Defaults Instance
        {
            get
            {
                if (_instance == null)
                    _instance = ConfigurationManager.GetSection(SECTION_NAME) as Defaults ?? new Defaults();
                return _instance;
            }
        }

        /// <summary>
        /// Maps each AIS type to the persistor and the auth provider that serve it.
        /// </summary>
        [ConfigurationProperty("aisDefinitions", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(AisDefinitionElementCollection))]
        public AisDefinitionElementCollection AisDefinitions
        {
            get { return (AisDefinitionElementCollection)this["aisDefinitions"]; }
        }

        /// <summary>
        /// The tax portal that test (playground) sales are sent to; empty keeps the sending task's own address.
        /// </summary>
        [ConfigurationProperty("testPortalUrl", DefaultValue = "")]
        public string TestPortalUrl
        {
            get { return (string)this["testPortalUrl"]; }
        }

        /// <summary>
        /// The tax portal that production sales are sent to; empty keeps the sending task's own address.
        /// </summary>
        [ConfigurationProperty("portalUrl", DefaultValue = "")]
        public string PortalUrl
        {
            get { return (string)this["portalUrl"]; }
        }
    }
}
