using System;
using System.Configuration;

namespace ETrzbyServer.Configuration
{
    /// <summary>
    /// The AIS definitions, keyed by AIS type (compared without case).
    /// </summary>
    public sealed class AisDefinitionElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new AisDefinitionElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((AisDefinitionElement)element).AisType;
        }

        /// <summary>
        /// Gives the definition of an AIS type, or null when none is configured.
        /// </summary>
        public AisDefinitionElement GetSpecificAisDefinition(string aisType)
        {
            foreach (AisDefinitionElement def in this)
            {
                if (string.Equals(def.AisType, aisType, StringComparison.OrdinalIgnoreCase))
                    return def;
            }
            return null;
        }
    }
}
