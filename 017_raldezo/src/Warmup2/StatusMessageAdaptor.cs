/*
 * Decorates another startup message, passing its statuses through unchanged and counting one extra
 * unstarted service when isAlive is false; for example, an inner count of 0 with isAlive false
 * gives 1.
 */
namespace raldezo.Warmup2
{
    public class StatusMessageAdaptor : IStartupMessage
    {
        private readonly IStartupMessage message;
        private readonly bool isAlive;

        public StatusMessageAdaptor(IStartupMessage message, bool isAlive)
        {
            this.message = message;
            this.isAlive = isAlive;
        }

        public IServiceStatus[] ServiceStatuses => message.ServiceStatuses;

        public int UnstartedServiceCount => message.UnstartedServiceCount + (isAlive == false ? 1 : 0);
    }
}
