/*
 * Parses a status reply of the form "<count>|<record><char 22><record>…". For example,
 * "2|a:0:Stopped:0" followed by char 22 and "b:0:Running:0" gives an UnstartedServiceCount of 2
 * and two ServiceStatus entries.
 */
using System;

namespace raldezo.Warmup2
{
    public class StartupMessage : IStartupMessage
    {
        public readonly string resultMessage;

        public StartupMessage(string message)
        {
            resultMessage = message;
        }

        public IServiceStatus[] ServiceStatuses
        {
            get
            {
                IServiceStatus[] result = null;
                var pos = resultMessage.IndexOf("|", StringComparison.Ordinal);
                if (pos != -1)
                {
                    // Everything after the first "|" is split on character code 22, and empty
                    // entries are dropped.
                    var strings = resultMessage.Remove(0, pos + 1).Split(new[] {new string((char) 22, 1)},
                        StringSplitOptions.RemoveEmptyEntries);
                    result = new ServiceStatus[strings.Length];
                    for (var i = 0; i < strings.Length; i++)
                        result[i] = new ServiceStatus(strings[i]);
                }

                // When the reply has no "|", the result is null rather than an empty array.
                return result;
            }
        }

        public int UnstartedServiceCount
        {
            get
            {
                // -1 means the reply had no "|". A non-numeric prefix makes Convert.ToInt32 throw.
                var result = -1;
                var pos = resultMessage.IndexOf("|", StringComparison.Ordinal);
                if (pos != -1) result = Convert.ToInt32(resultMessage.Substring(0, pos));
                return result;
            }
        }
    }
}
