/*
 * Finds contract clients by reflection: each type in the executing assembly that implements
 * IContractClient is built through its public parameterless constructor and yielded lazily, so
 * every enumeration creates fresh instances.
 */
using valvivex.interaction.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace valvivex.interaction.Contracts
{
    class ContractRegistry : IContractRegistry
    {
        public IEnumerable<IContractClient> GetContractClient()
        {
            var contractClientType = typeof(IContractClient);
            foreach (var implType in Assembly.GetExecutingAssembly().GetTypes().Where(t => t.GetInterfaces().Contains(contractClientType)))
            {
                // Creates the object from the assembly and type names; the returned handle has to
                // be unwrapped to reach the instance.
                var handle = Activator.CreateInstance(Assembly.GetAssembly(implType).GetName().FullName, implType.FullName);
                yield return (IContractClient)handle.Unwrap();
            }
        }

        internal static IContractRegistry Default { get; } = new ContractRegistry();
    }
}
