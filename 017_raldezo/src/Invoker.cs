/*
 * Sends a request's SOAP body through an IHttpProxy to the server's auth endpoint and turns the
 * reply into an IResponse. It throws when there is no reply or when the reply reports failure, so
 * callers only ever receive successful responses.
 */
using System;
using System.Diagnostics;

namespace raldezo
{
    public class Invoker
    {
        /// <summary>
        /// Timeout that the one-argument Invoke passes to the proxy.
        /// </summary>
        public const int DEFAULT_TIMEOUT = 4000;

        /// <summary>
        /// Trace switch that is on by default ("1") unless configuration sets it otherwise.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(Invoker).Name.ToLowerInvariant(), @"Protokoluje rozhranni " + typeof(Invoker).ToString(), "1");

        private IHttpProxy proxy;

        public Invoker(IHttpProxy proxy)
        {
            Trace.WriteLineIf(Invoker.ssIntf.Enabled,
                string.Format("[{0}]|+{1}|{2}",
                        Invoker.ssIntf.DisplayName,
                        "LoginClient.LoginClient",
                        DateTime.Now.ToString("s")
                     )
                );

            this.proxy = proxy;

            Trace.WriteLineIf(Invoker.ssIntf.Enabled,
                string.Format("[{0}]|-{1}|{2}",
                        Invoker.ssIntf.DisplayName,
                        "LoginClient.LoginClient",
                        DateTime.Now.ToString("s")
                     )
                );
        }

        public IResponse Invoke(IRequest request)
        {
            return Invoke(request, DEFAULT_TIMEOUT);
        }

        public IResponse Invoke(IRequest request, int timeout)
        {
            Trace.WriteLineIf(Invoker.ssIntf.Enabled,
                string.Format("[{0}]|+{1}|{2}",
                        Invoker.ssIntf.DisplayName,
                        "Invoker.Invoke",
                        DateTime.Now.ToString("s")
                     )
                );

            string _response = null;

            string _request = request.RequestString;

            // Every request goes to the same path; requests differ only in their body and
            // SoapAction. The proxy hands back the reply text through the out parameter.
            this.proxy.WebInvokeSoap("/servercore/Auth", timeout, out _response, _request, request.SoapAction, null, null);

            if (_response == null)
            {
                // A null reply means the proxy produced no response text. It is treated as an
                // error and is never passed to OpenResponse.
                throw new ApplicationException("Server neodpověděl na SOAP volání.");
            }

            // The request parses its own reply, so each request type decides which response type
            // it gets.
            IResponse response = request.OpenResponse(_response);

            // A failure reported by the server becomes an exception whose message names the
            // request's class and gives the server's error text.
            if (response.IsFailure)
            {
                throw new ApplicationException(
                    string.Format(
                        "Při provádění operace {0} došlo k chybě :{1}",
                        request.GetType().Name,
                        response.ErrorMessage
                     ));
            }

            // The exit trace is written only on success; both error paths leave the method without
            // it.
            Trace.WriteLineIf(Invoker.ssIntf.Enabled,
                string.Format("[{0}]|-{1}|{2}",
                        Invoker.ssIntf.DisplayName,
                        "Invoker.Invoke",
                        DateTime.Now.ToString("s")
                     )
                );

            return response;
        }
    }
}
