/*
 * Sends a patient scan query as a JSON POST to one URL and turns the JSON reply into a scan
 * result. Each instance keeps the URL it was given at construction; CreateUrl can build that URL
 * from a server name, a port and a database Guid. ProcessPatientQuery serializes the query's JSON
 * to UTF-8, chooses a proxy from the "proxy" app setting, writes the body, then parses the reply
 * as a JSON object. Failures while building, sending or parsing the request become a
 * QueryFailedResult instead of propagating. A BooleanSwitch controls the entry and exit trace
 * lines.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace raldezo.VelsaTo
{
    public class CgmserverQueryProcessor : IPatientScanQueryProcessor
    {
        /// <summary>
        /// The switch name is the lower-cased class name, and its default value "1" leaves tracing
        /// on unless configuration turns it off.
        /// </summary>
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(CgmserverQueryProcessor).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(CgmserverQueryProcessor)}", "1");
        /// <summary>
        /// This is the endpoint for every query this instance processes, and it cannot be changed
        /// after construction.
        /// </summary>
        private string url;
        public CgmserverQueryProcessor(string url)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{ System.Reflection.MethodBase.GetCurrentMethod().Name}|{DateTime.Now.ToString("o")}|{url}");

            this.url = url;

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{ System.Reflection.MethodBase.GetCurrentMethod().Name}|{DateTime.Now.ToString("o")}|{url}");
        }

        public static string CreateUrl(string serverName, string serverPort, Guid dbid)
        {
            return $"https://{serverName}:{serverPort}/servercore/G2/G2Invoke/{dbid.ToString("N")}";
        }

        public IScanQueryResult ProcessPatientQuery(IPatientScanQuery query)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Query|{DateTime.Now.ToString("o")}|{query}");

            // Both the try path and the catch path assign this, so the exit trace always has a
            // result to log.
            IScanQueryResult ret;
            try
            {
                JObject queryJson = query.QueryJson;
                string stringData = queryJson.ToString();
                byte[] bf = Encoding.UTF8.GetBytes(stringData);
                // A new request is created on every call, because an HttpWebRequest can be used
                // for only one exchange.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                string useProxy = ConfigurationManager.AppSettings["proxy"];
                // If the setting is missing, blank or "0", the proxy is turned off. Any other
                // value, such as "1" or "yes", uses the system default proxy.
                if(String.IsNullOrWhiteSpace(useProxy) || "0".Equals(useProxy))
                {
                    httpWebRequest.Proxy = null;
                }
                else
                {
                    httpWebRequest.Proxy = WebRequest.DefaultWebProxy;
                }

                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json; charset=utf-8";
                // The length is the UTF-8 byte count, not the character count, so a body
                // containing "é" is one byte longer than its string length.
                httpWebRequest.ContentLength = bf.Length;
                // The request stream is disposed before GetResponse is called, which finishes the
                // body that is sent.
                using (var serverStream = httpWebRequest.GetRequestStream())
                {
                    serverStream.Write(bf, 0, bf.Length);
                }

                WebResponse response;
                try
                {
                    response = httpWebRequest.GetResponse();
                }
                catch(WebException webEx)
                {
                    // HTTP error statuses arrive as a WebException that carries the server's
                    // response. Its body is read and traced without checking the switch, so server
                    // error text is always logged.
                    if(webEx.Response != null)
                    {
                        using (webEx.Response)
                        using (Stream stream = webEx.Response.GetResponseStream())
                        if (stream != null)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                stream.CopyTo(ms);
                                byte[] data = ms.ToArray();
                                string errorMessage = System.Text.UTF8Encoding.UTF8.GetString(data);
                                Trace.WriteLine($"ERR MSG");
                                Trace.WriteLine(errorMessage);
                            }
                        }
                    }

                    // The exception is rethrown so that the outer catch turns it into a
                    // QueryFailedResult.
                    throw webEx;
                }

                JObject responseJson;
                using (response)
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    // The reply must be a single JSON object. An array or invalid text throws here
                    // and ends up as a failed result.
                    responseJson = JObject.Parse(sr.ReadToEnd());
                }
                ret = new ScanQueryResult(responseJson);
            }
            catch (Exception ex)
            {
                // The query is kept with the exception so that the failed result can still report
                // the table name.
                ret = new QueryFailedResult(ex, query);
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Query|{DateTime.Now.ToString("o")}|{query}|{ret}");
            return ret;
        }


    }
}
