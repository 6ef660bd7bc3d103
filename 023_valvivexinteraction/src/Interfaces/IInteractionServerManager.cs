/*
 * Returns a server contract chosen from an optional XML configuration string.
 */
using valvivex.interaction.Tools;

namespace valvivex.interaction.Interfaces
{
	interface IInteractionServerManager
	{
		IServerContract AllocationServer(string config);
	}
}
