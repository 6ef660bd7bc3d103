/*
 * Declares an empty configuration section type with no properties of its own.
 */
using System.Configuration;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace valvivex.eNeschopenka.logger
{
    [ComVisible(false)]
    public class LoggerSection : ConfigurationSection
    {
    }
}
