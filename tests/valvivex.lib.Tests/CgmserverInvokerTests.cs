using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using valvivex.lib.cgmserver;
using Xunit;

namespace valvivex.lib.Tests
{
    /// <summary>
    /// A core as the modules make them: the server, the call's content type, headers, method, time-out,
    /// basic authorisation and the place for the error body.
    /// </summary>
    public class TestCore : ICgmserverInvokerCore3, ICgmserverInvokerExtendedCore1, ICgmserverInvokerExtendedCore2,
        ICgmserverInvokerExtendedCore3, ICgmserverInvokerExtendedCore4, ICgmserverInvokerExtendedCore6
    {
        public string ClientVer => "1.0";
        public string AisAuthUserId => "auth";
        public Guid AisDbId => Guid.Empty;
        public int AisUserId => 1;
        public string ClientId => "client";
        public string CompName => "pc";
        public string G2ExtendedInfo => "";
        public string ServerName { get; set; } = "127.0.0.1";
        public string ServerPort { get; set; }
        public string AisType => "TEST";
        public string AisUrl => "test";
        public string ContentType => "application/json; charset=utf-8";
        public string ResponseAccept => "application/json";
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public string HttpMethod { get; set; } = "POST";
        public int Timeout { get; set; } = 10000;
        public string WebExceptionResponseBody { get; set; }
        public string BaseAuthorization { get; set; }
        public string ServerSchema => "http";
        public string ServerPath => "";
    }

    public class CgmserverInvokerTests
    {
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves one request: hands it to the check and answers with its status and body.
        /// </summary>
        static string Serve(int status, string answer, Func<ICgmserverInvoker, string> call, out string seen)
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            try
            {
                var server = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var request = context.Request;
                    string body;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    string description = string.Join("|", request.HttpMethod, request.Url.AbsolutePath, request.ContentType,
                        request.Headers["Accept"], request.Headers["Invoke"], request.Headers["Authorization"], body);
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return description;
                });
                Core = new TestCore { ServerPort = port.ToString(), BaseAuthorization = "Basic dXNlcjpwd2Q=" };
                Core.Headers["Invoke"] = "3";
                try
                {
                    return call(new ValvivexContainer().Resolve<ICgmserverInvokerFactory>().CreateCgmserverInvoker(0, Core));
                }
                finally
                {
                    Assert.True(server.Wait(10000));
                    seen = server.Result;
                }
            }
            finally
            {
                listener.Close();
            }
        }

        static TestCore Core;

        [Fact]
        public void Invoke_SendsTheCallTheCoreDescribes_AndReturnsTheBody()
        {
            string result = Serve(200, "{\"ok\":true}", i => i.Invoke(0, "/servercore/alcatraz/", "getTargets", "{\"a\":1}"), out string seen);
            Assert.Equal("{\"ok\":true}", result);
            Assert.Equal("POST|/servercore/alcatraz/getTargets|application/json; charset=utf-8|application/json|3|Basic dXNlcjpwd2Q=|{\"a\":1}", seen);
        }

        [Fact]
        public void Invoke_OnAnHttpError_FillsWebExceptionResponseBody_AndThrows()
        {
            WebException error = null;
            Serve(500, "{\"error\":\"INVALID\"}", i =>
            {
                Core.HttpMethod = "GET";
                error = Assert.Throws<WebException>(() => i.Invoke(0, "http://127.0.0.1:" + Core.ServerPort + "/", "ncc/validate", null));
                return null;
            }, out string seen);
            Assert.Equal(WebExceptionStatus.ProtocolError, error.Status);
            Assert.Equal("{\"error\":\"INVALID\"}", Core.WebExceptionResponseBody);
            Assert.StartsWith("GET|/ncc/validate|", seen);
        }
    }
}
