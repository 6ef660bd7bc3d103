/*
 * A WebResponse whose stream and content type are plain settable properties, so a WebException can
 * carry response data. ContentLength is 0 when there is no stream.
 */
using System.IO;
using System.Net;

namespace valvivex.HttpService
{
    public class CustomWebResponse : WebResponse
    {
        public Stream Content { get; set; }

        public override Stream GetResponseStream() => Content;

        public override string ContentType { get; set; }

        public override long ContentLength => Content?.Length ?? 0;
    }
}
