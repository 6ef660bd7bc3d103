using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ETrzbyServer.PortalEET
{
    /// <summary>
    /// Posts a SOAP request to its URL and reads the answer. A connection failure throws
    /// <see cref="HttpRequestException"/>; no answer within <see cref="Timeout"/> throws
    /// <see cref="OperationCanceledException"/>. A non-success HTTP status still gives its body to read (a SOAP
    /// fault comes with status 500).
    /// </summary>
    internal class CommunicationSession
    {
        public CommunicationSession()
        {
            Timeout = TimeSpan.FromSeconds(10);
        }

        public TimeSpan Timeout { get; set; }

        public string LastRequestString { get; private set; }

        public string LastResponseString { get; private set; }

        public async Task<T> SendRequestAndGetResponseAsync<T>(SoapOutgoingMessage request, CancellationToken cancellationToken)
            where T : SoapIncomingMessage, new()
        {
            if (request == null) throw new ArgumentNullException("request");
            if (string.IsNullOrWhiteSpace(request.Url)) throw new InvalidOperationException("The request has no URL");

            byte[] requestBytes;
            using (var stream = new MemoryStream())
            {
                request.WriteToStream(stream);
                requestBytes = stream.ToArray();
            }
            LastRequestString = Encoding.UTF8.GetString(requestBytes);
            LastResponseString = null;

            using (var client = new HttpClient { Timeout = Timeout })
            using (var content = new ByteArrayContent(requestBytes))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("text/xml") { CharSet = "utf-8" };
                using (var message = new HttpRequestMessage(HttpMethod.Post, request.Url) { Content = content })
                {
                    message.Headers.Add("SOAPAction", "\"\"");
                    using (var response = await client.SendAsync(message, cancellationToken).ConfigureAwait(false))
                    {
                        var responseBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        LastResponseString = Encoding.UTF8.GetString(responseBytes);

                        var result = new T();
                        result.Load(responseBytes);
                        return result;
                    }
                }
            }
        }
    }
}
