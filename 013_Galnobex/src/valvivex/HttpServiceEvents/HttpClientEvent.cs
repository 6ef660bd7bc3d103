/*
 * Event-argument types for an HTTP call's lifecycle. One reports a cancellation and whether a
 * timeout or the user caused it. One carries the request as a ClientRequest, and one pairs the
 * response with how long the call took.
 */
using System;
using System.Net.Http;
using valvivex.HttpService;
using valvivex.HttpServiceInterface;
using valvivex.HttpServiceHelpers;

namespace valvivex.HttpServiceEvents
{
    public class HttpClientCancelEvent : EventArgs
    {

        /// <summary>
        /// Konstruktor
        /// </summary>
        public HttpClientCancelEvent(bool timeoutCancel)
        {
            this.TimeoutCancel = timeoutCancel;
            // The two flags are always opposite, so exactly one is true; passing false means a
            // user cancel.
            this.UserCancel = !timeoutCancel;
        }

        public bool TimeoutCancel { get; }

        public bool UserCancel { get; }

    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class HttpClientRequestEvent : EventArgs
    {

        /// <summary>
        /// Konstruktor
        /// </summary>
        public HttpClientRequestEvent(Uri uri,
            valvivex.HttpServiceInterface.HttpMethod httpMethod, HttpClient client, HttpContent httpContent)
        {
            // Builds the ClientRequest from its parts, so both constructors leave Request set.
            this.Request = new ClientRequest(uri, httpMethod, client, httpContent);
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public HttpClientRequestEvent(ClientRequest client)
        {
            this.Request = client;
        }

        public ClientRequest Request { get; }

    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class HttpClientResponseEvent : EventArgs
    {

        /// <summary>
        /// Konstruktor pro HttpResponseMessage
        /// </summary>
        public HttpClientResponseEvent(TimeSpan duration, HttpResponseMessage httpResponse)
        {
            this.HttpResponse = httpResponse;
            // Duration is only stored here; whoever raises the event measures it.
            this.Duration = duration;
        }

        public HttpResponseMessage HttpResponse { get; }

        public TimeSpan Duration { get; }

    }

}
