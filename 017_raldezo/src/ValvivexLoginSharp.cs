/*
 * Static entry points that run three ValvivexLogin operations over a caller-supplied IHttpProxy
 * and return their outcome as strings. Other results reach the caller through the streams and out
 * parameters it passes in. Each method writes entry and exit trace lines under the switch. On
 * failure it writes the exception text with Trace.WriteLine regardless of the switch and rethrows
 * it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Runtime.Caching;
using valvivex.lib;

namespace raldezo
{
    public class ValvivexLoginSharp
    {
        /// <summary>
        /// On by default through the "1" default value, unless configuration sets the switch
        /// otherwise.
        /// </summary>
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ValvivexLoginSharp).Name.ToLowerInvariant()
                                                        , "Protokoluje rozhranni " + typeof(ValvivexLoginSharp).ToString(), "1");

        public static string AisGetInfoByUrl(IHttpProxy proxy, string AisType, string AisUrl, Stream AisManifestStream, out string serverName, out string serverPort, out Guid? aisDbId)
        {
            // The out parameters are assigned first so the method meets the definite-assignment
            // rule on every path.
            serverName = null;
            serverPort = null;
            aisDbId = null;

            Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|+{1}.{2}|{3}|{4}|{5}",
                                        ssIntf.DisplayName,
                                        "ValvivexLoginSharp", "AisGetInfoByUrl", DateTime.Now.ToString("s"), AisType, AisUrl));
            string retVal = string.Empty;
            try
            {
                ILoginClient login = new LoginClient(proxy);
                bool result = ValvivexLogin.AisGetInfoByUrl(AisType, AisUrl, AisManifestStream, login, out serverName, out serverPort, out Guid resAisDbId);
                // The id is passed out only on success. For example, when result is false, aisDbId
                // stays null even though resAisDbId was assigned.
                if (result) aisDbId = resAisDbId;

                // Convert.ToString(bool) yields "True" or "False", so those are the only
                // non-exception return values.
                retVal = Convert.ToString(result);

                // Flushed only after a successful call, so data buffered in the manifest stream
                // reaches its target; on an exception it is not flushed.
                AisManifestStream.Flush();
            }
            catch (Exception p_e)
            {
                // Written without the switch, and `throw;` keeps the original stack trace.
                Trace.WriteLine(p_e.ToString());
                throw ;
            }
            
            Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|-{1}.{2}|{3}|{4}",
                                        ssIntf.DisplayName,
                                        "ValvivexLoginSharp", "AisGetInfoByUrl", DateTime.Now.ToString("s"), retVal));
            return retVal;
        }


        public static string AisStart(IHttpProxy proxy, Guid dbid, string serial, string key, string[] productCodes, Stream aisStartResult)
        {
            // Never reassigned, so a successful AisStart returns an empty string, and failure
            // shows only as an exception.
            string retVal = string.Empty;

            Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|+{1}.{2}|{3}|{4}|{5}|{6}|{7}",
                                        ssIntf.DisplayName,
                                        "ValvivexLoginSharp", "AisStart", DateTime.Now.ToString("s"), dbid, serial, "***", productCodes != null ? string.Join("^", productCodes) : "null"));
            try
            {
                Invoker intf = new Invoker(proxy);
                // A null productCodes becomes an empty array before it is passed on.
                ValvivexLogin.AisStart(dbid, serial, key, productCodes != null ? productCodes : new string[]{ }, aisStartResult, intf);

            }
            catch (Exception p_e)
            {
                Trace.WriteLine(p_e.ToString());
                throw ;
            }
                       
            Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|-{1}.{2}|{3}",
                                        ssIntf.DisplayName,
                                        "ValvivexLoginSharp", "AisStart", DateTime.Now.ToString("s")));
            return retVal;
        }

        public static string AisSubscribe(IHttpProxy proxy, string AisType, string AisUrl, string Certificate, Stream aisSubscribeResult)
        {
            string retVal = string.Empty;

            Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|+{1}.{2}|{3}|{4}|{5}|{6}",
                                        ssIntf.DisplayName,
                                        "ValvivexLoginSharp", "AisSubscribe", DateTime.Now.ToString("s"), AisType, AisUrl, Certificate));
            try
            {
                Invoker intf = new Invoker(proxy);
                // The operation's return value reaches the caller only as its Convert.ToString
                // text.
                retVal = Convert.ToString(ValvivexLogin.AisSubscribe(AisType, AisUrl, Certificate, aisSubscribeResult, intf));
            }
            catch (Exception p_e)
            {
                Trace.WriteLine(p_e.ToString());
                throw ;
            }

            Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|-{1}.{2}|{3}",
                                        ssIntf.DisplayName,
                                        "ValvivexLoginSharp", "AisSubscribe", DateTime.Now.ToString("s")));
            return retVal;
        }
    }
}
