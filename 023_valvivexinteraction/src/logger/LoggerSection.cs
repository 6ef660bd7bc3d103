/*
 * A configuration section type that declares no properties of its own.
 */
using System.Configuration;
using System.Runtime.InteropServices;

namespace valvivex.interaction.logger
{
   [ComVisible(false)]
   public class LoggerSection : ConfigurationSection
   {
      public LoggerSection()
      {

      }
   }
}
