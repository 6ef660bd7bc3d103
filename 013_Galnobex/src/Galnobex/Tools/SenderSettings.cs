/*
 * Holds the settings for one HTTP request: the target URI, the method, the body bytes, the Accept
 * and content type values, the timeout, the authorization and the invoke ID. It also declares
 * event hooks for the request's lifecycle. DPGWTokenService fills one in Init and passes it to
 * HttpSender in Send.
 */
using valvivex.HttpServiceEvents;
using valvivex.HttpServiceTools;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Galnobex.Tools
{
    [ComVisible(false)]
    public class SenderSettings
    {
        public Uri Uri { get; set; }
        public string Method { get; set; }
        public byte[] Content { get; set; } = null;
        public string Accept { get; set; } = "*/*";
        public int TimeOut { get; set; } = 30000;
        /// <summary>
        /// Only code in this assembly can set this; DPGWTokenService sets it to true.
        /// </summary>
        public bool UseValvivexServer { get; internal set; } = false;
        public string ContentType { get; set; } = "*/*";

        public event EventHandler<HttpClientCancelEvent> OnCancel;

        public event EventHandler<EventArgs> OnError;

        public event EventHandler<EventArgs> OnSuccess;

        public event EventHandler<EventArgs> OnFailed;

        public event EventHandler<HttpClientRequestEvent> OnBeforeSend;

        public event EventHandler<HttpClientResponseEvent> OnAfterSend;

        public event EventHandler<ValidateRemoteCertificate> OnValidateRemoteCertificate;

        /// <summary>
        /// Typed as object, so any value can serve as the ID; it starts at 1.
        /// </summary>
        public object InvokeID { get; set; } = 1;
        public string Authorization { get; set; } = null;
    }
}
