/*
 * Exposes a JSON startup reply through IStartupMessage, wrapping each element of the
 * ServiceStatuses array in a ServiceStatusAdaptor.
 */
using Newtonsoft.Json.Linq;

namespace raldezo.Warmup2
{
    public class StartupMessageAdaptor : IStartupMessage
    {
        public readonly JObject inner;

        public StartupMessageAdaptor(JObject inner)
        {
            this.inner = inner;
        }

        public IServiceStatus[] ServiceStatuses
        {
            get
            {
                IServiceStatus[] result;

                var statusesArray = inner.GetValue("ServiceStatuses") as JArray;
                if (statusesArray != null)
                {
                    result = new IServiceStatus[statusesArray.Count];

                    for (var i = 0; i < statusesArray.Count; i++)
                    {
                        // An element that is not a JSON object is wrapped as null.
                        var status = statusesArray[i] as JObject;
                        result[i] = new ServiceStatusAdaptor(status);
                    }
                }
                else
                {
                    // A missing or non-array ServiceStatuses gives an empty array, unlike
                    // StartupMessage, which returns null when the reply has no separator.
                    result = new IServiceStatus[0];
                }

                return result;
            }
        }

        public int UnstartedServiceCount => inner.GetValue("UnstartedServiceCount").Value<int>();
    }
}
