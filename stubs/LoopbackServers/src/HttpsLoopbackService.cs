// Base of the HTTPS stand-ins (the parts call these servers over TLS only): a TcpListener on 127.0.0.1:<port>,
// TLS through SslStream and a small HTTP/1.1 reader that hands each request to Handle.
// The server certificate is self-signed and issued to "CN=127.0.0.1, O=VALVIVEX loopback" (013 accepts chain
// errors only from an issuer naming VALVIVEX). It is the PFX in LOOPBACK_HTTPS_PFX (password in
// LOOPBACK_HTTPS_PASSWORD) when that is set, else one that openssl makes on first use in the temp folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace LoopbackServers
{
    public abstract class HttpsLoopbackService : ILoopbackService
    {
        TcpListener listener;

        public abstract string Name { get; }
        public abstract int DefaultPort { get; }
        public int Port { get; private set; }

        public class Request
        {
            public string Method;
            public string Path;
            public NameValueCollection Query;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string Body;
            public byte[] Data; // the body's bytes (a file uploaded)
        }

        public class Response
        {
            public int Status = 200;
            public string ContentType = "application/json";
            public string Body = "";
            public byte[] Data; // a binary body (a file), sent in place of Body when set
        }

        protected abstract Response Handle(Request request);

        /// <summary> A service that takes the connection over (a websocket) answers true once it is done with it. </summary>
        protected virtual bool Upgrade(Request request, Stream stream) => false;

        public void Start(int port)
        {
            var certificate = Certificate();
            Port = port;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() => Loop(certificate)) { IsBackground = true, Name = Name }.Start();
        }

        public void Stop() => listener?.Stop();

        void Loop(X509Certificate2 certificate)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client, certificate));
            }
        }

        void Serve(TcpClient client, X509Certificate2 certificate)
        {
            using (client)
            {
                try
                {
                    var ssl = new SslStream(client.GetStream(), false);
                    ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                    var request = Read(ssl);
                    if (Upgrade(request, ssl))
                        return;
                    Response response;
                    try { response = Handle(request); }
                    catch (Exception e) { response = new Response { Status = 500, ContentType = "text/plain", Body = e.Message }; }
                    byte[] body = response.Data ?? Encoding.UTF8.GetBytes(response.Body ?? "");
                    string head = "HTTP/1.1 " + response.Status + " " + ((HttpStatusCode)response.Status) + "\r\n"
                        + "Content-Type: " + response.ContentType + (response.Data == null ? "; charset=utf-8" : "") + "\r\n"
                        + "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    ssl.Write(headBytes, 0, headBytes.Length);
                    ssl.Write(body, 0, body.Length);
                    ssl.Flush();
                }
                catch (Exception) { }
            }
        }

        static Request Read(Stream stream)
        {
            var request = new Request();
            string[] first = ReadLine(stream).Split(' ');
            request.Method = first[0];
            string target = first.Length > 1 ? first[1] : "/";
            int q = target.IndexOf('?');
            request.Path = q < 0 ? target : target.Substring(0, q);
            // parsed here: System.Web's parser would replace the configuration system of an in-process host (Mono)
            request.Query = new NameValueCollection();
            foreach (var pair in (q < 0 ? "" : target.Substring(q + 1)).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
                request.Query[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            var body = new MemoryStream();
            if (request.Headers.TryGetValue("Content-Length", out var length) && int.TryParse(length, out int n))
            {
                var buffer = new byte[n];
                int read = 0;
                while (read < n)
                {
                    int r = stream.Read(buffer, read, n - read);
                    if (r <= 0) break;
                    read += r;
                }
                body.Write(buffer, 0, read);
            }
            else if (request.Headers.TryGetValue("Transfer-Encoding", out var coding) && coding.Equals("chunked", StringComparison.OrdinalIgnoreCase))
            {
                // a chunked upload: size lines in hex, each chunk followed by CRLF, a size of 0 at the end
                for (int size; (size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0; ReadLine(stream))
                {
                    var buffer = new byte[size];
                    for (int read = 0, r; read < size && (r = stream.Read(buffer, read, size - read)) > 0; read += r) { }
                    body.Write(buffer, 0, size);
                }
                for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream)) { }
            }
            request.Data = body.ToArray();
            request.Body = Encoding.UTF8.GetString(body.ToArray());
            return request;
        }

        static string ReadLine(Stream stream)
        {
            var line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r') line.WriteByte((byte)b);
            return Encoding.ASCII.GetString(line.ToArray());
        }

        // JSON of the plain shapes these services exchange: arrays of strings and flat objects.
        const string JsonStringPattern = "\"((?:[^\"\\\\]|\\\\.)*)\"";

        protected static string Json(string value)
        {
            if (value == null) return "null";
            var sb = new StringBuilder("\"");
            foreach (char c in value)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        protected static string Unescape(string json) =>
            Regex.Replace(json, @"\\(u[0-9a-fA-F]{4}|.)", m => m.Groups[1].Value.Length == 5
                ? ((char)Convert.ToInt32(m.Groups[1].Value.Substring(1), 16)).ToString()
                : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value == "t" ? "\t"
                : m.Groups[1].Value == "b" ? "\b" : m.Groups[1].Value == "f" ? "\f" : m.Groups[1].Value);

        /// <summary> The strings of a JSON array of strings, or null when the text is no such array. </summary>
        protected static List<string> ParseStringArray(string json)
        {
            if (!Regex.IsMatch(json ?? "", @"^\s*\[\s*(" + JsonStringPattern + @"\s*(,\s*" + JsonStringPattern + @"\s*)*)?\]\s*$"))
                return null;
            var list = new List<string>();
            foreach (Match m in Regex.Matches(json, JsonStringPattern))
                list.Add(Unescape(m.Groups[1].Value));
            return list;
        }

        /// <summary> The members of a flat JSON object (strings, numbers, true/false/null as text), or null when the text is no object. </summary>
        protected static Dictionary<string, string> ParseFlatObject(string json)
        {
            if (!Regex.IsMatch(json ?? "", @"^\s*\{.*\}\s*$", RegexOptions.Singleline))
                return null;
            var members = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(json, JsonStringPattern + @"\s*:\s*(" + JsonStringPattern + @"|-?\d+(?:\.\d+)?|true|false|null)"))
                members[Unescape(m.Groups[1].Value)] = m.Groups[3].Success ? Unescape(m.Groups[3].Value) : m.Groups[2].Value;
            return members;
        }

        static readonly object certificateLock = new object();

        static X509Certificate2 Certificate()
        {
            string pfx = Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PFX");
            string password = Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PASSWORD") ?? "loopback";
            lock (certificateLock)
            {
                if (string.IsNullOrEmpty(pfx))
                {
                    string dir = Path.Combine(Path.GetTempPath(), "loopback-https");
                    pfx = Path.Combine(dir, "server.pfx");
                    if (!File.Exists(pfx))
                    {
                        Directory.CreateDirectory(dir);
                        string work = Path.Combine(dir, "new-" + Process.GetCurrentProcess().Id);
                        string key = work + ".key.pem", cert = work + ".cert.pem";
                        OpenSsl($"req -x509 -newkey rsa:2048 -nodes -keyout \"{key}\" -out \"{cert}\" -days 3650 -subj \"/CN=127.0.0.1/O=VALVIVEX loopback\"");
                        // PBE-SHA1-3DES: the PKCS#12 algorithms that Mono reads
                        OpenSsl($"pkcs12 -export -out \"{work}.pfx\" -inkey \"{key}\" -in \"{cert}\" -passout pass:{password} -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg SHA1");
                        try { File.Move(work + ".pfx", pfx); }
                        catch (IOException) when (File.Exists(pfx)) { }
                        foreach (var f in new[] { key, cert, work + ".pfx" })
                            File.Delete(f);
                    }
                }
                return new X509Certificate2(pfx, password, X509KeyStorageFlags.Exportable);
            }
        }

        static void OpenSsl(string arguments)
        {
            var start = new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + arguments + ": " + error);
            }
        }
    }
}
