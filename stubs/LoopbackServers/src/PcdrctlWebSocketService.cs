// Stands in for the application server's notification websocket "pcdrctl/api1/" (subprotocol "pcdrctl") that 017
// (raldezo.pcdrctl.WsClient) listens to for requests to open a patient: wss on 127.0.0.1 (the certificate of the
// HTTPS stand-ins). It keeps the sockets that connect and pushes to each of them, as one text message, the body of
// every POST to /pcdrctl/api1/ (the request to open a patient that a caller sends to the server); the POST is answered
// with the number of sockets that got it. The code names the port 12343 for this socket: runs start it there
// ("pcdrctl=12343").
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace LoopbackServers
{
    public class PcdrctlWebSocketService : HttpsLoopbackService
    {
        public override string Name => "pcdrctl";
        public override int DefaultPort => 18520;

        readonly List<Stream> sockets = new List<Stream>();

        protected override Response Handle(Request request)
        {
            if (request.Path.TrimEnd('/') != "/pcdrctl/api1")
                return new Response { Status = 404, ContentType = "text/plain", Body = "Not found: " + request.Path };
            if (request.Method != "POST" || string.IsNullOrEmpty(request.Body))
                return new Response { Status = 400, ContentType = "text/plain", Body = "POST the message to push." };
            int sent = 0;
            lock (sockets)
            {
                foreach (var socket in sockets.ToArray())
                {
                    try { Frame(socket, 0x1, Encoding.UTF8.GetBytes(request.Body)); sent++; }
                    catch (Exception) { sockets.Remove(socket); }
                }
            }
            Console.WriteLine("pcdrctl: pushed " + request.Body + " to " + sent + " socket(s)");
            return new Response { ContentType = "text/plain", Body = sent.ToString() };
        }

        /// <summary> The websocket handshake (RFC 6455) on a connection that asks to upgrade; the connection stays open. </summary>
        protected override bool Upgrade(Request request, Stream stream)
        {
            if (!request.Headers.TryGetValue("Upgrade", out string upgrade) || !upgrade.Equals("websocket", StringComparison.OrdinalIgnoreCase))
                return false;
            string accept;
            using (var sha1 = SHA1.Create())
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(request.Headers["Sec-WebSocket-Key"].Trim() + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            bool protocol = request.Headers.TryGetValue("Sec-WebSocket-Protocol", out string protocols) && protocols.Contains("pcdrctl");
            string head = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n"
                + (protocol ? "Sec-WebSocket-Protocol: pcdrctl\r\n" : "") + "\r\n";
            byte[] bytes = Encoding.ASCII.GetBytes(head);
            lock (sockets)
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                sockets.Add(stream);
            }
            Console.WriteLine("pcdrctl: socket connected");
            // read the client's frames until it closes (answering its close); the frames it sends carry nothing for us
            try
            {
                while (true)
                {
                    int b0 = stream.ReadByte(), b1 = stream.ReadByte();
                    if (b0 < 0 || b1 < 0) break;
                    long length = b1 & 0x7F;
                    if (length == 126) length = (stream.ReadByte() << 8) | stream.ReadByte();
                    else if (length == 127) { length = 0; for (int i = 0; i < 8; i++) length = (length << 8) | (uint)stream.ReadByte(); }
                    var mask = new byte[(b1 & 0x80) != 0 ? 4 : 0];
                    Read(stream, mask);
                    Read(stream, new byte[length]);
                    if ((b0 & 0x0F) == 0x8)
                    {
                        lock (sockets)
                            Frame(stream, 0x8, new byte[0]);
                        break;
                    }
                }
            }
            catch (Exception) { }
            lock (sockets)
                sockets.Remove(stream);
            Console.WriteLine("pcdrctl: socket closed");
            return true;
        }

        static void Read(Stream stream, byte[] buffer)
        {
            for (int read = 0, r; read < buffer.Length; read += r)
                if ((r = stream.Read(buffer, read, buffer.Length - read)) <= 0)
                    throw new EndOfStreamException();
        }

        /// <summary> One unmasked frame from the server, FIN set. </summary>
        static void Frame(Stream stream, int opcode, byte[] payload)
        {
            var frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
                frame.WriteByte((byte)payload.Length);
            else
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            frame.Write(payload, 0, payload.Length);
            stream.Write(frame.ToArray(), 0, (int)frame.Length);
            stream.Flush();
        }
    }
}
