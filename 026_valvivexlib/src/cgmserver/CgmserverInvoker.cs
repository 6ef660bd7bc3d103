/*
 * The HTTP(S) call to the application server. The address is the base address and the function
 * joined by one slash; a base address that is not absolute (for example "/servercore/alcatraz/") is
 * taken under the server root: ICgmserverInvokerCore4.AbsoluteUri when the core has it, else
 * scheme://ServerName:ServerPort with the scheme of ICgmserverInvokerExtendedCore6 (https by default).
 * Method, time-out, content type, accept, headers, basic authorisation, client certificate and
 * cancellation come from the extended cores the core implements. The body of the answer is returned;
 * on an HTTP error the body of the error answer goes to ICgmserverInvokerExtendedCore3.WebExceptionResponseBody
 * and the WebException is thrown on.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace valvivex.lib.cgmserver
{
    public class CgmserverInvoker : ICgmserverInvoker
    {
        readonly ICgmserverInvokerCore core;

        public CgmserverInvoker(ICgmserverInvokerCore core)
        {
            if (core == null)
                throw new ArgumentNullException("core");
            this.core = core;
        }

        public string Invoke(int hwnd, string baseUrl, string function, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(BuildUrl(baseUrl, function));
            var ext1 = core as ICgmserverInvokerExtendedCore1;
            request.Method = !string.IsNullOrEmpty(ext1?.HttpMethod) ? ext1.HttpMethod : (body != null ? "POST" : "GET");
            if (core is ICgmserverInvokerExtendedCore2 ext2 && ext2.Timeout > 0)
            {
                request.Timeout = ext2.Timeout;
                request.ReadWriteTimeout = ext2.Timeout;
            }
            var core3 = core as ICgmserverInvokerCore3;
            if (!string.IsNullOrEmpty(core3?.ResponseAccept))
                request.Accept = core3.ResponseAccept;
            if (core3?.Headers != null)
            {
                foreach (var header in core3.Headers)
                    request.Headers[header.Key] = header.Value;
            }
            if (core is ICgmserverInvokerExtendedCore4 ext4 && !string.IsNullOrEmpty(ext4.BaseAuthorization))
                request.Headers[HttpRequestHeader.Authorization] = ext4.BaseAuthorization;
            if (core is ICgmserverInvokerExtendedCore7 ext7 && ext7.SslCertificate != null)
                request.ClientCertificates.Add(ext7.SslCertificate);

            var cancellation = (core as ICgmserverInvokerExtendedCore5)?.CancellationTokenSource;
            using (cancellation?.Token.Register(request.Abort))
            {
                try
                {
                    if (body != null && request.Method != "GET" && request.Method != "HEAD")
                    {
                        request.ContentType = !string.IsNullOrEmpty(core3?.ContentType) ? core3.ContentType : "application/json; charset=utf-8";
                        var bytes = Encoding.UTF8.GetBytes(body);
                        request.ContentLength = bytes.Length;
                        using (var stream = request.GetRequestStream())
                            stream.Write(bytes, 0, bytes.Length);
                    }
                    using (var response = (HttpWebResponse)request.GetResponse())
                        return ReadBody(response);
                }
                catch (WebException e) when (e.Response is HttpWebResponse errorResponse)
                {
                    if (core is ICgmserverInvokerExtendedCore3 ext3)
                        ext3.WebExceptionResponseBody = ReadBody(errorResponse);
                    throw;
                }
            }
        }

        string BuildUrl(string baseUrl, string function)
        {
            string root = baseUrl ?? string.Empty;
            if (!Uri.TryCreate(root, UriKind.Absolute, out Uri absolute) || absolute.IsFile)
                root = Join(ServerRoot(), root);
            return string.IsNullOrEmpty(function) ? root : Join(root, function);
        }

        string ServerRoot()
        {
            if (core is ICgmserverInvokerCore4 core4 && !string.IsNullOrEmpty(core4.AbsoluteUri))
                return core4.AbsoluteUri;
            var ext6 = core as ICgmserverInvokerExtendedCore6;
            string scheme = string.IsNullOrEmpty(ext6?.ServerSchema) ? "https" : ext6.ServerSchema;
            string root = scheme + "://" + core.ServerName + (string.IsNullOrEmpty(core.ServerPort) ? "" : ":" + core.ServerPort);
            return string.IsNullOrEmpty(ext6?.ServerPath) ? root : Join(root, ext6.ServerPath);
        }

        static string Join(string left, string right)
        {
            if (string.IsNullOrEmpty(right))
                return left;
            if (string.IsNullOrEmpty(left))
                return right;
            return left.TrimEnd('/') + "/" + right.TrimStart('/');
        }

        static string ReadBody(HttpWebResponse response)
        {
            Encoding encoding = Encoding.UTF8;
            try
            {
                if (!string.IsNullOrEmpty(response.CharacterSet))
                    encoding = Encoding.GetEncoding(response.CharacterSet);
            }
            catch (ArgumentException)
            {
            }
            using (var stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream, encoding))
                return reader.ReadToEnd();
        }
    }
}
