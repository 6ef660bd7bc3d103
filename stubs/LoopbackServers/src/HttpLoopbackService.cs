// Base of the HTTP stand-ins: an HttpListener on http://127.0.0.1:<port>/ that hands each request to Handle.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LoopbackServers
{
    public abstract class HttpLoopbackService : ILoopbackService
    {
        HttpListener listener;

        public abstract string Name { get; }
        public abstract int DefaultPort { get; }
        public int Port { get; private set; }

        protected abstract void Handle(HttpListenerContext context);

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = Name }.Start();
        }

        public void Stop() => listener?.Close();

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { Handle(context); }
                    catch (Exception e) { Reply(context, 500, e.Message, "text/plain"); }
                });
            }
        }

        protected static string Body(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                return reader.ReadToEnd();
        }

        protected static void Reply(HttpListenerContext context, int status, string body, string contentType)
        {
            Reply(context, status, Encoding.UTF8.GetBytes(body ?? ""), contentType + "; charset=utf-8");
        }

        protected static void Reply(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
