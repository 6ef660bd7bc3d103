/*
 * Implements IValvivexServerClient with two calls. AisGetInfoByUrl builds a login client over an
 * HTTP proxy chosen by AisType and the COM handle, then forwards to ValvivexLogin. GetAisList asks
 * the server named by the given core for its database list as JSON and parses the reply into an
 * AisList. Both write entry and exit trace lines under a switch that is on by default.
 */
using System;
using System.IO;
using System.Net;
using valvivex.lib.cgmserver;
using valvivex.lib;

namespace raldezo
{
    public class ValvivexServerClient : IValvivexServerClient
    {
        private static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(ValvivexServerClient).Name.ToLowerInvariant()
                                                                        , "Protokoluje rozhranni " + typeof(ValvivexServerClient).ToString(), "1");
        public bool AisGetInfoByUrl(object comMsmHandle, string AisType, string AisUrl, Stream AisManifest, out string ServerName, out string ServerPort, out Guid DbId)
        {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|+{1}.{2}|{3}|{4}|{5}",
                                         ssIntf.DisplayName,
                                         "ValvivexServerClient", "AisGetInfoByUrl", System.DateTime.Now.ToString("s"), AisType, AisUrl));

            // The proxy is chosen from AisType and the COM handle, and the login client sends its
            // requests through it.
            ILoginClient login = new LoginClient(HttpProxyFactory.Create(AisType, comMsmHandle));
            bool retval = ValvivexLogin.AisGetInfoByUrl(AisType, AisUrl, AisManifest, login, out ServerName, out ServerPort, out DbId);

            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|-{1}.{2}|{3}|{4}|{5}|{6}|{7}",
                                         ssIntf.DisplayName,
                                         "ValvivexServerClient", "AisGetInfoByUrl", System.DateTime.Now.ToString("s"), retval, ServerName, ServerPort, DbId));
            return retval;
        }

        public AisList GetAisList(ICgmserverInvokerCore core)
        {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|+{1}.{2}|{3}",
                                         ssIntf.DisplayName,
                                         "ValvivexServerClient", "GetAisList", System.DateTime.Now.ToString("s")));
            // Starts as an empty list, so a null or empty reply, or a caught WebException, returns
            // an empty AisList rather than null.
            AisList retval = new AisList();
            try
            {

                string result = new valvivex.lib.ValvivexContainer().Resolve<valvivex.lib.cgmserver.ICgmserverInvokerFactory>()
                    .CreateCgmserverInvoker(0, core).Invoke(0, $"https://{core.ServerName}:{core.ServerPort}/", $"servercore/G2/GetAisList", null);// result is json     

                // Only a non-empty reply is parsed; otherwise the empty list from above is kept.
                if (Tools.IsNotNullOrEmpty(result))
                {
                    retval = AisList.LoadFromJson(result);
                }
            }
            catch (WebException p_e)
            {

                System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                                string.Format("[{0}]|*{1}.{2}|{3}|{4}",
                                                 ssIntf.DisplayName,
                                                 "ValvivexServerClient", "GetAisList", System.DateTime.Now.ToString("s"), p_e.Message));
            }

            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                       string.Format("[{0}]|-{1}.{2}|{3}",
                                        ssIntf.DisplayName,
                                        "ValvivexServerClient", "GetAisList", System.DateTime.Now.ToString("s")));
            return retval;
        }
    }
}
