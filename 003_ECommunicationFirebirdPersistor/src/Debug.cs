/*
 * Offers a lazily created single instance and a static Log method, which the persistor calls with
 * error messages and command text.
 */
namespace ECommunicationFirebirdPersistor
{
    class Debug
    {
        private Debug()
        {
        }
        private static Debug debug;
        public static Debug Instance()
        {
            if (debug == null)
                debug = new Debug();
            return debug;
        }

        public static void Log(string Msg)
        {
        }
    }
}
