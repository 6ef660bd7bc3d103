/*
 * Gives callers the message stream of a WebSocket connection to the server named by the parent,
 * creating the WsClient lazily on first request. The connection is started in the background. A
 * failed attempt clears the cached client so that the next request tries again, and Dispose
 * releases whichever client is current.
 */
using valvivex.lib;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace raldezo.pcdrctl
{
    public class ComWsClient : IDisposable
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComWsClient).Name.ToLowerInvariant(), string.Concat("Protokoluje rozhranni ", typeof(ComWsClient).ToString()), "1");

        private readonly IComWsClientParent parent;

        private WsClient wsClient = null;

        public ComWsClient(IComWsClientParent parent)
        {
            this.parent = parent;
        }

        public void Dispose()
        {
            try
            {
                if (wsClient != null)
                {
                    wsClient.Dispose();
                    wsClient = null;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }

        public IObservable<string> GetG2OpenPatientObs()
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetG2CreatePatientDataRequestObserver|{1}", new object[] { ssIntf.DisplayName, DateTime.Now.ToString("o") }));

            IObservable<string> result;
            try
            {
                // Reuses the cached client when there is one. The returned subject exists before
                // the connection completes, so subscribers can attach at once and receive messages
                // once the receive loop runs.
                WsClient client = wsClient;
                if (client == null)
                {
                    client = Connect(parent.ServerName);
                }
                result = client.DataManagerInitializedSubject;
            }
            catch (Exception ex)
            {
                ValvivexContainer.FailException(ex, "EBooking.ComStarter.Backup", new StackTrace(fNeedFileInfo: true));
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-GetG2CreatePatientDataRequestObserver|{1}", new object[] { ssIntf.DisplayName, DateTime.Now.ToString("o") }));
            return result;
        }

        private WsClient Connect(string servername)
        {
            // Port 12343 is the same value PcdrProductFamilyResolver.ResolveServerPort returns;
            // the "pcdrctl" subprotocol is offered in the handshake.
            string url = $"wss://{servername}:12343/pcdrctl/api1/";
            string subprotocol = "pcdrctl";

            WsClient client = new WsClient();
            wsClient = client;
            Trace.WriteLine("before ConnectAsync");
            // ConnectAsync is not awaited, so this method returns before the handshake, and
            // connection errors surface only in this continuation.
            wsClient.ConnectAsync(url, subprotocol).ContinueWith(delegate (Task t)
            {
                if (t.Exception != null)
                {
                    Trace.WriteLine(t.Exception.ToString());
                    // Clears the field only if no newer client has replaced it meanwhile, then
                    // disposes the failed client, logging any error.
                    if (wsClient == client)
                    {
                        wsClient = null;
                    }
                    try
                    {
                        client.Dispose();
                    }
                    catch (Exception exc)
                    {
                        Trace.WriteLine(exc.ToString());
                    }
                }
            });
            Trace.WriteLine("before connect thread wait");
            return client;
        }




    }
}
