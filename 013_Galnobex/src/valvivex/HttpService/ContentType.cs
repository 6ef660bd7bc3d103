/*
 * Keeps a content-type string together with its media type and charset parts, and builds the
 * matching header value from them.
 */
using valvivex.HttpServiceHelpers;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;

namespace valvivex.HttpService
{
    [ComVisible(false)]
    internal class ContentType
    {
        public string ContentCharset { get; private set; }
        private string inner { get; set; } = "*/*";
        public string ContentMediaType { get; private set; } = "*/*";

        public ContentType()
        {
            ContentMediaType = "*/*";
            this.inner = "*/*";
        }

        public ContentType(string contentType)
        {
            inner = contentType;
            var values = contentType?.Split(';');
            if (values?.Length > 0)
            {
                ContentMediaType = values[0];
            }
            if (values?.Length > 1)
            {
                ContentCharset = values[1].Replace("charset=", "").Trim();
            }
        }

        /// <summary>
        /// Builds the text as "mediaType; charset=...". An empty charset leaves just the media
        /// type.
        /// </summary>
        public ContentType(string mediaType, string charset)
        {
            ContentMediaType = mediaType;
            ContentCharset = charset;
            inner = mediaType;
            if (charset.IsNotNullOrEmpty())
            {
                inner += $"; charset={charset.Replace("charset= ", "").Trim()}";
            }
        }

        public MediaTypeWithQualityHeaderValue GetContentHeader()
        {
            return new MediaTypeWithQualityHeaderValue(ContentMediaType)
            {
                CharSet = ContentCharset
            };
        }

        /// <summary>
        /// Declared with new, so it hides object.ToString and is only used through a
        /// ContentType-typed reference.
        /// </summary>
        public new string ToString()
        {
            return inner;
        }
    }
}
