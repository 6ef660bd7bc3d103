/*
 * Turns AIS definitions from configuration into objects: it looks up a definition by AIS type and
 * creates its persistor or auth provider type by reflection, or builds one persistor per distinct
 * persistor type across all definitions. Each call creates new instances.
 */
using ETrzbyServer.Configuration;
using ETrzbyServer.Persistence;
using System;
using System.Collections.Generic;

namespace ETrzbyServer
{
    internal static class ServerContext
    {
        internal static IPersistor GetPersistor(string aisType)
        {
            AisDefinitionElement def =
                Defaults.Instance.AisDefinitions.GetSpecificAisDefinition(aisType ?? string.Empty);

            if (def != null)
            {
                // With throwOnError true, Type.GetType throws when the configured type name cannot
                // be loaded instead of returning null; a null aisType is looked up as an empty
                // string.
                Type persistorType = Type.GetType(def.PersistorType, true);
                return (IPersistor)Activator.CreateInstance(persistorType);
            }
            else
                return null;
        }
        internal static IPersistor[] GetAllConfiguredPersistors()
        {
            List<IPersistor> persistors = new List<IPersistor>();

            Dictionary<Type, bool> persistorTypes = new Dictionary<Type, bool>();
            foreach (AisDefinitionElement def in Defaults.Instance.AisDefinitions)
            {
                var t = Type.GetType(def.PersistorType, true);
                // Definitions sharing a persistor type yield one instance, so that persistor's
                // records are loaded once at startup.
                if (!persistorTypes.ContainsKey(t))
                {
                    IPersistor persistor = (IPersistor)Activator.CreateInstance(t);

                    persistors.Add(persistor);
                    persistorTypes.Add(t, true);
                }
            }

            return persistors.ToArray();
        }
        internal static Authentication.IETrzbyAuthProvider GetAuthProvider(string aisType)
        {
            AisDefinitionElement def =
                Defaults.Instance.AisDefinitions.GetSpecificAisDefinition(aisType ?? string.Empty);

            if (def != null)
            {
                Type authProviderType = Type.GetType(def.AuthProviderType, true);
                return (Authentication.IETrzbyAuthProvider)Activator.CreateInstance(authProviderType);
            }
            else
                return null;
        }
    }
}
