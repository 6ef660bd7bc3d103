/*
 * Holds one client WebSocket connection and turns each complete incoming message into a UTF-8
 * string pushed to a subject. ConnectAsync opens the socket and starts ReceiveLoop, which
 * assembles frames and hands each message to ResponseReceived. DisconnectAsync closes and releases
 * the socket and its CancellationTokenSource, and Dispose starts it without waiting. The socket
 * and token source are shared fields replaced on each reconnect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace raldezo.pcdrctl
{
    public class WsClient : IDisposable
    {
        public IObservable<string> DataManagerInitializedSubject
        {
            get
            {
                return dataManagerInitializedSubject;
            }
        }

        private Subject<string> dataManagerInitializedSubject = new Subject<string>();

        private CancellationTokenSource CTS = null;

        private ClientWebSocket WS = null;

        private int receiveBufferSize = 8192;

        /// <summary>
        /// Sets the size of the receive buffer, fixed when a loop starts, and the initial capacity
        /// of each message stream.
        /// </summary>
        public int ReceiveBufferSize
        {
            get
            {
                return receiveBufferSize;
            }
            set
            {
                receiveBufferSize = value;
            }
        }

        public async Task ConnectAsync(string url, string subprotocol)
        {
            //  pokud WS existuje ale je uzavřen - dispose a znovu otvorit - pokus o obnovu wsp připojení
            //  pokud WS existuje a je open, vracíme - již jsme připojeni, ale nepošleme token pro komunikaci...
            if (WS != null)
            {
                // An open socket is kept as it is and nothing is sent; a socket in any other state
                // is disposed and replaced.
                if (WS.State == WebSocketState.Open)
                {
                    return;
                }
                WS.Dispose();
            }
       


            WS = new ClientWebSocket();
            WS.Options.AddSubProtocol(subprotocol);

            if (CTS != null)
            {
                CTS.Dispose();
            }
            CTS = new CancellationTokenSource();

            await WS.ConnectAsync(new Uri(url), CTS.Token);
            // StartNew with an async method yields a Task<Task>. Awaiting it waits only until the
            // loop reaches its first pending receive, so ConnectAsync completes while the loop
            // keeps running.
            await Task.Factory.StartNew(ReceiveLoop, CTS.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public async Task DisconnectAsync()
        {
            if (WS == null)
            {
               return;
            }

            if (WS.State == WebSocketState.Open)
            {
                // Sends a close frame, then starts the full close, waiting at most 300 ms before
                // cancelling the token that stops ReceiveLoop. A socket that is not open goes
                // straight to disposal.
                WS.CloseOutputAsync(WebSocketCloseStatus.Empty, "", CancellationToken.None).ContinueWith(t => WS.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None)).Wait(TimeSpan.FromMilliseconds(300.0));
                CTS.Cancel();
            }

            WS.Dispose();
            WS = null;
            CTS.Dispose();
            CTS = null;
        }

        /// <summary>
        /// DisconnectAsync contains no await, so its work runs synchronously here. Any exception
        /// lands in the returned task, which this continuation only logs.
        /// </summary>
        public void Dispose()
        {
            DisconnectAsync().ContinueWith(delegate (Task t)
            {
                if (t.Exception != null)
                {
                    Trace.WriteLine(t.Exception.ToString());
                }
            });
        }

        private async Task ReceiveLoop()
        {
            CancellationToken loopToken = CTS.Token;
            MemoryStream outputStream = null;
            WebSocketReceiveResult webSocketReceiveResult = null;
            byte[] buffer = new byte[ReceiveBufferSize];
            try
            {
                while (!loopToken.IsCancellationRequested)
                {
                    outputStream = new MemoryStream(ReceiveBufferSize);
                    // Frames are appended until EndOfMessage, so one message may span several
                    // receives of up to ReceiveBufferSize bytes.
                    do
                    {
                        webSocketReceiveResult = await WS.ReceiveAsync(new ArraySegment<byte>(buffer), CTS.Token);
                        if (webSocketReceiveResult.MessageType != WebSocketMessageType.Close)
                        {
                            outputStream.Write(buffer, 0, webSocketReceiveResult.Count);
                        }
                    }
                    while (!webSocketReceiveResult.EndOfMessage);
                    // A Close message ends the loop; text and binary messages alike go on to
                    // ResponseReceived.
                    if (webSocketReceiveResult.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    outputStream.Position = 0L;
                    ResponseReceived(outputStream);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any error other than cancellation is logged and passed to subscribers through
                // OnError; cancellation from DisconnectAsync ends the loop quietly.
                Trace.WriteLine(ex.ToString());
                dataManagerInitializedSubject.OnError(ex);
            }
            finally
            {
                outputStream?.Dispose();
            }
        }

        private void ResponseReceived(Stream inputStream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                inputStream.CopyTo(ms);
                byte[] arr = ms.ToArray();
                string s = Encoding.UTF8.GetString(arr);

                Trace.WriteLine("ResponseReceived");
                Trace.WriteLine(s);

                dataManagerInitializedSubject.OnNext(s);
            }
        }
    }
}
