/*
 * Empty section type used to add the logger section to the exe configuration.
 */
using System.Configuration;
using System.Runtime.InteropServices;

namespace Galnobex.Tools.logger
{
	[ComVisible(false)]
	public class LoggerSection : ConfigurationSection
	{
	}
}
