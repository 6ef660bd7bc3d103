/*
 * Reads named configuration values as strings or integers, using the given defaults when a value
 * is absent.
 */
using System.Runtime.InteropServices;

namespace valvivex.interaction.Interfaces
{
	[ComVisible(false)]
	internal interface IServerConfiguration
	{
		string GetString(string key, string defaultValue = null);
		int GetInt(string key, int defaultValue = 0);
	}
}
