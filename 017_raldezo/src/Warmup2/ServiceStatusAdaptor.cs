/*
 * Exposes the same four service fields by reading exact key names from a JSON object, for status
 * data that arrives as JSON rather than as a colon-separated record.
 */
using Newtonsoft.Json.Linq;

namespace raldezo.Warmup2
{
    public class ServiceStatusAdaptor : IServiceStatus
    {
        private readonly JObject inner;

        public ServiceStatusAdaptor(JObject inner)
        {
            this.inner = inner;
        }

        public string ServiceName => inner.GetValue("ServiceName").Value<string>();

        public int StartWin32Error => inner.GetValue("StartWin32Error").Value<int>();

        public string Status => inner.GetValue("Status").Value<string>();

        public int Win32Error => inner.GetValue("Win32Error").Value<int>();
    }
}
