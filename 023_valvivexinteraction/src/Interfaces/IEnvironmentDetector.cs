/*
 * Reports one environment flag through IsArmy, hidden from COM clients.
 */
using System.Runtime.InteropServices;

namespace valvivex.interaction.Interfaces
{
	[ComVisible(false)]
	interface IEnvironmentDetector
	{
		bool IsArmy();
	}
}
