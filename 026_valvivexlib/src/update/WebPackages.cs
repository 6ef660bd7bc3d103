using System;
using System.IO;
using System.Net;
using System.Text;

namespace valvivex.update
{
    /// <summary>
    /// Downloads from the update pages of the application server (/upgrade/...), signed in with the licence
    /// (basic authorisation serial:licence).
    /// </summary>
    public static class WebPackages
    {
        public static byte[] rawWebRequest(string url, string serial, string licence)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            if (!string.IsNullOrEmpty(serial) || !string.IsNullOrEmpty(licence))
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((serial ?? "") + ":" + (licence ?? "")));
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
