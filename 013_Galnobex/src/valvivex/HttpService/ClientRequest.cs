/*
 * Immutable description of one request: the target URI, the method, the HttpClient used and its
 * content. All four values are set once in the constructor and exposed read-only. The method uses
 * the valvivex HttpMethod type, not System.Net.Http.HttpMethod.
 */
using valvivex.HttpServiceInterface;
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using HttpMethod = valvivex.HttpServiceInterface.HttpMethod;

namespace valvivex.HttpService
{
    [ComVisible(false)]
    public class ClientRequest
    {

        public ClientRequest(Uri uri, HttpMethod httpMethod,HttpClient client,HttpContent httpContent)
        {
            Uri = uri;
            Client = client;
            Content = httpContent;
            HttpMethod = httpMethod;
        }

        public Uri Uri { get; }

        public HttpClient Client { get; }

        public HttpContent Content { get; }

        public HttpMethod HttpMethod { get; }
    }
}
