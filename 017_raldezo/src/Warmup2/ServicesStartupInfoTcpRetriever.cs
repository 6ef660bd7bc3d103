/*
 * Gets the service startup status over .NET Remoting from a service on the loopback address,
 * calling the same function as the COM retriever with a timeout argument of 100, and wraps the raw
 * reply in a StartupMessage.
 */
using System;
using System.Diagnostics;
using DORRILIN.Interface;

namespace raldezo.Warmup2
{
    internal class ServicesStartupInfoTcpRetriever : IServicesStartupInfoRetriever
    {
        public const int PORTNUMBER = 12378;
        public const string SERVICENAME = "dorrilin.rem";

        public IStartupMessage RetrieveMessage()
        {
            var sURL = $"tcp://{System.Net.IPAddress.Loopback.ToString()}:{PORTNUMBER}/{SERVICENAME}";
            // This only creates a proxy; nothing connects until NetDo is called.
            IRemotingContract obj = (IRemotingContract) Activator.GetObject(typeof(IRemotingContract), sURL);
            object param = null;
            object func = "IValvivexServerSupport.WaitServicesStatus";
            object timeout = 100;

            // One null local fills all fourteen unused by-ref slots after the function name and
            // timeout.
            var s = obj.NetDo("INVOKE#DORRILIN", ref func, ref timeout,
                ref param, ref param, ref param, ref param,
                ref param, ref param, ref param, ref param, ref param, ref param, ref param,
                ref param, ref param, ref param).ToString();
            // The raw reply is always written to the trace, whatever the state of any trace
            // switch.
            Trace.WriteLine(s);
            return new StartupMessage(s);
        }
    }
}
