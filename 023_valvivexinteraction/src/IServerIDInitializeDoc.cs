/*
 * Exposes a server name and port as strings, hidden from COM clients.
 */
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
	[ComVisible(false)]
	public interface IServerIDInitializeDoc
	{
		string ServerName { get; }
		string ServerPort { get; }
	}
}
