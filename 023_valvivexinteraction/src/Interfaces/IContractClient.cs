/*
 * Lets a registry entry say whether it serves a server ID and build the matching server contract.
 */
using System.Runtime.InteropServices;

namespace valvivex.interaction.Interfaces
{
	[ComVisible(false)]
	interface IContractClient
	{
		bool IsMine(int serverID);
		IServerContract GetContract(string aisType, string aisUrl, string serverName, string serverPort, string token);
	}
}
