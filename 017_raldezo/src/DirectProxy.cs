/*
 * Sends a SOAP request as an HTTP POST to a fixed local endpoint and returns the response body as
 * a string. The call blocks until the reply is read or the request times out, tracing each stage
 * when the switch is on.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Diagnostics;

namespace raldezo
{
    public class DirectProxy : IHttpProxy
    {
        private static BooleanSwitch itf = new BooleanSwitch(typeof(DirectProxy).Name.ToLowerInvariant(), "Protokoluje " + typeof(DirectProxy).Name, "1");

        public DirectProxy()
        {
        }

        #region IHttpProxy Members

        public void WebInvokeSoap(string dir, int timeout, out string outStream, string inStream, string soapAction, string username, string password)
        {
            Trace.WriteLineIf(itf.Enabled, String.Format("[{0}]|+SoapPx|{1}|{2}|{3}|{4}|{5}", itf.DisplayName, DateTime.Now.ToString("o"), timeout, inStream, soapAction, username));
            outStream = "";
            // dir becomes the URL path on the fixed loopback endpoint.
            var url = String.Format("http://127.0.0.1:12385/{0}", dir);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Setting no proxy keeps the loopback request from being routed through a system-wide
            // proxy.
            request.Proxy = null;
            // HttpWebRequest.Timeout is in milliseconds.
            request.Timeout = timeout;
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", soapAction);

            // Encodes as UTF-8 without a byte-order mark. ContentLength is the byte count, not the
            // character count, so "é" counts as 2.
            UTF8Encoding encoding = new UTF8Encoding(false);
            Byte[] bytesInStream = encoding.GetBytes(inStream);
            request.ContentLength = bytesInStream.Length;

            // The body must be written and the stream closed before GetResponse sends the request.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bytesInStream, 0, bytesInStream.Length);
            }
            Trace.WriteLineIf(itf.Enabled, String.Format("[{0}]|GetResponse|{1}", itf.DisplayName, DateTime.Now.ToString("o")));
            // Throws WebException on a timeout or an error status.
            var webResponse = (HttpWebResponse)request.GetResponse();
            using (webResponse)
            {
                Trace.WriteLineIf(itf.Enabled, String.Format("[{0}]|FileUploaded|{1}", itf.DisplayName, DateTime.Now.ToString("o")));

                using (Stream stream = webResponse.GetResponseStream())
                {
                    // The reply is decoded with the charset that the response reports.
                    Encoding encode = Encoding.GetEncoding(webResponse.CharacterSet);
                    using (StreamReader streamReader = new StreamReader(stream, encode))
                    {
                        outStream = streamReader.ReadToEnd();
                        Trace.WriteLineIf(itf.Enabled, String.Format("[{0}]|outStream|{1}|{2}", itf.DisplayName, DateTime.Now.ToString("o"), outStream));
                    }
                }

            }
            Trace.WriteLineIf(itf.Enabled, String.Format("[{0}]|-SoapPx|{1}", itf.DisplayName, DateTime.Now.ToString("o")));
        }

        #endregion
    }
}
