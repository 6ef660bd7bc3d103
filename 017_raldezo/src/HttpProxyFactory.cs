/*
 * Picks the transport that sits behind a LoginConfig: MssqlProxy for the "DENTIST" type, a
 * cache-backed proxy when a COM handle is supplied, and otherwise a direct HTTP proxy.
 */
using System;

namespace raldezo
{
    public class HttpProxyFactory
    {
        public static IProxyConnection Create (String AisType, Object comMsmHandle)
        {
            IHttpProxy innerProxy;
            if (AisType == "DENTIST")
            {
                innerProxy = new MssqlProxy(comMsmHandle);
            }
            else
            {
                // COM passes Missing.Value for an omitted optional argument, so that value counts
                // as no handle.
                if (comMsmHandle != null && comMsmHandle != System.Reflection.Missing.Value)
                {
                    innerProxy = new CacheHttpProxy(new Dialog.CacheConnector(comMsmHandle, false));
                }
                else
                {
                    innerProxy = new DirectProxy();
                }
            }
            return new LoginConfig(innerProxy);
        }
    }
}
