/*
 * Supplies the contract clients that a server manager searches in order.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace valvivex.interaction.Interfaces
{
	[ComVisible(false)]
	interface IContractRegistry
	{
		IEnumerable<IContractClient> GetContractClient();
	}
}
