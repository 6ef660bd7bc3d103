/*
 * Caches the last result of a single Vitax function, getEsAllPendingRequestCount, whose name is
 * matched case-insensitively. SetCachedResult stores the call result, return JSON, error message
 * and a timestamp. TryGetCachedResult returns them while they are less than one minute old. Any
 * other function name is ignored on store and always misses on lookup.
 */
using System;
using System.Diagnostics;

namespace raldezo.VelsaTo {

    /// <summary>
    /// Cache vysledky volani Vitax.  Zamerem je umoznit Vitaxu volat uri handlery
    /// ktere uz byly v prubehu zpracovani drive volany. Take tim snizime naslednou
    /// zatez nasich webovych serveru, kterou zpusobi az na serveru vyhodnoti nase
    /// interni cache na strane serveru.
    /// Vypocty budeme ukladat podle jmena funkce.
    /// </summary>
    public class VitaxCallCache {

        /// <summary>
        /// The default value "1" leaves tracing enabled unless configuration overrides it.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(
           typeof(VitaxCallCache).Name.ToLowerInvariant(),
           "Protokoluje rozhranni " + typeof(VitaxCallCache).ToString(),
           "1");

        // getEsAllPendingRequestCount
        private const string GETESALLPENDINGREQUESTCOUNT = "getEsAllPendingRequestCount";
        /// <summary>
        /// These four fields form one slot that each matching store overwrites.
        /// </summary>
        private int getEsAllPendingRequestCount_callResult;
        private string getEsAllPendingRequestCount_errorMessage;
        private string getEsAllPendingRequestCount_returnParamJson;
        /// <summary>
        /// This starts at DateTime.MinValue, so any lookup made before the first store misses.
        /// </summary>
        private DateTime getEsAllPendingRequestCount_timestamp;

        public void SetCachedResult(string function, int callResult, string returnParamJson, string errorMessage) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+SetCachedResult|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
                function, callResult, returnParamJson, errorMessage));

            // getEsAllPendingRequestCount
            if (GETESALLPENDINGREQUESTCOUNT.Equals(function, StringComparison.OrdinalIgnoreCase)) {

                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Save to cache|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
                    function, callResult, returnParamJson, errorMessage));

                this.getEsAllPendingRequestCount_callResult = callResult;
                this.getEsAllPendingRequestCount_returnParamJson = returnParamJson;
                this.getEsAllPendingRequestCount_errorMessage = errorMessage;
                // Uses local time, the same clock that TryGetCachedResult compares against.
                this.getEsAllPendingRequestCount_timestamp = DateTime.Now;
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-SetCachedResult|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
               function, callResult, returnParamJson, errorMessage));
        }

        /// <summary>
        /// On a miss, this returns false with the outputs set to 0, "" and "", not to the stored
        /// values.
        /// </summary>
        public bool TryGetCachedResult(string function, out int callResult, out string returnParamJson, out string errorMessage) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TryGetCachedResult|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), function));

            bool success = false;

            try {
                callResult = 0;
                returnParamJson = "";
                errorMessage = "";

                // getEsAllPendingRequestCount
                if (GETESALLPENDINGREQUESTCOUNT.Equals(function, StringComparison.OrdinalIgnoreCase)) {

                    // Example: a result stored at 10:00:00 and read at 10:00:59 gives a cutoff of
                    // 09:59:59, which is earlier, so it hits. Read at 10:01:00, the cutoff equals
                    // the timestamp, the strict comparison fails and the lookup misses.
                    var minusOneMinute = DateTime.Now.Subtract(TimeSpan.FromMinutes(1d));

                    if (minusOneMinute < this.getEsAllPendingRequestCount_timestamp) {
                        success = true;

                        callResult = this.getEsAllPendingRequestCount_callResult;
                        returnParamJson = this.getEsAllPendingRequestCount_returnParamJson;
                        errorMessage = this.getEsAllPendingRequestCount_errorMessage;

                        Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Load from cache|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
                            function, callResult, returnParamJson, errorMessage));
                    }
                }
            }
            catch (Exception ex) {
                // Logs the exception under the exit marker and rethrows it with "throw;", which
                // keeps the original stack trace.
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-TryGetCachedResult|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ex));
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-TryGetCachedResult|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
                 function, callResult, returnParamJson, errorMessage));

            return success;
        }
    }
}
