/*
 * Runs server-status functions, picked by name, against an analyzer that is resolved from a
 * container once, at construction.
 */
using System;
using valvivex.lib;
using raldezo.Startup;

namespace raldezo
{
    class DirectDorrilinSimpleFuncInvoker : IDorrilinSimpleFuncInvoker
    {
        IValvivexServerServicesStatusAnalyzer valvivexServerSupport;

        public DirectDorrilinSimpleFuncInvoker()
        {
            ValvivexContainer container = new ValvivexContainer();
            valvivexServerSupport = container.Resolve<IValvivexServerServicesStatusAnalyzer>();
            // A null resolution becomes NotSupportedException, so a constructed instance always
            // holds an analyzer.
            if (valvivexServerSupport == null)
            {
                throw new NotSupportedException("MSQLdp.dll nepodporuje rozhranní IValvivexServerServicesStatusAnalyzer");
            }
        }

        public String CallFunc(String function, ref Object v2)
        {
            String result = null;
            // Matching is exact and case-sensitive; any other name throws NotImplementedException.
            switch (function) {
                case "IValvivexServerSupport.GetServicesStatus":
                    result = valvivexServerSupport.GetServicesStatus();
                    break;
                case "IValvivexServerSupport.WaitServicesStatus":
                    // v2 is read only here, through Convert.ToInt32, so 500, 500L and "500" all
                    // give 500. It is never written back.
                    Int32 pauseForChange = Convert.ToInt32(v2);
                    result = valvivexServerSupport.WaitServicesStatus(pauseForChange);
                    break;
                default:
                    throw new NotImplementedException("Unsoported IcgmServerSupport function :" + function);
            }

            return result;
        }
    }

}
