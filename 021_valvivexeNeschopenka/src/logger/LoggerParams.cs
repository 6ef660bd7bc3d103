/*
 * Pairs a name with an arbitrary value; the constructor overwrites the empty-string default, null
 * included.
 */
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.logger
{
    [ComVisible(false)]
    public class LoggerParams
    {
        public string name { get; set; } = "";
        public object value { get; set; }

        public LoggerParams(string name, object o)
        {
            this.name = name;
            this.value = o;
        }
    }
}
