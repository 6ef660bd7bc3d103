using System.Configuration;

namespace ETrzbyServer.Configuration
{
    /// <summary>
    /// One AIS type with the assembly-qualified names of its persistor and auth provider.
    /// </summary>
    public sealed class AisDefinitionElement : ConfigurationElement
    {
        [ConfigurationProperty("aisType", IsRequired = true, IsKey = true)]
        public string AisType
        {
            get { return (string)this["aisType"]; }
        }

        [ConfigurationProperty("persistorType", IsRequired = true)]
        public string PersistorType
        {
            get { return (string)this["persistorType"]; }
        }

        [ConfigurationProperty("authProviderType", IsRequired = true)]
        public string AuthProviderType
        {
            get { return (string)this["authProviderType"]; }
        }
    }
}
