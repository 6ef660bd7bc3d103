/*
 * Static wrappers around ValvivexLoginSharp and ValvivexLogin calls for the AIS startup steps:
 * looking up server info by URL, subscribing to obtain a database id, initializing modules and
 * starting. Each method catches any exception, writes it to Trace and returns it instead of
 * throwing, so a null return means the call did not throw. Responses are written into a
 * MemoryStream and traced as UTF-8 text. exAisSubscribe also parses the SOAP reply to extract a
 * database Guid, which is the kind of id the module and start methods take as their first
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using valvivex.lib;

namespace raldezo
{
    public class SharpValvivexLogin
    {
        #region Trace
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(SharpValvivexLogin).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(SharpValvivexLogin).ToString(), "1");
        #endregion Trace

        /// <summary>
        /// The result string must be "True" or "False"; any other value throws, and the exception
        /// is returned. aisDbId is set to null before the call and is not reset in the catch, while
        /// serverName and serverPort become null on any failure.
        /// </summary>
        public static Exception exAisGetInfoByUrl(IHttpProxy proxy, InputData inputData, out string serverName, out string serverPort, out Guid? aisDbId, string aisType, string aisUrl)
        {
            Exception exception = null;
            aisDbId = null;
            try
            {
                using (MemoryStream responseStream = new MemoryStream())
                {
                    string s = ValvivexLoginSharp.AisGetInfoByUrl(proxy, inputData.AisType, inputData.AisUrl, responseStream, out serverName, out serverPort, out aisDbId);
                    // The response body is logged only after the call returns without throwing.
                    Trace.WriteLine(UTF8Encoding.UTF8.GetString(responseStream.ToArray()));
                    if ("True".Equals(s))
                    {
                        aisType = inputData.AisType;
                        aisUrl = inputData.AisUrl;
                    }
                    else if ("False".Equals(s))
                    {
                        aisType = inputData.AisType;
                        aisUrl = inputData.AisUrl;
                    }
                    else
                        throw new InvalidOperationException(String.Format("Invalied case {0}.", s));
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                serverName = null;
                serverPort = null;
                exception = e;
            }
            return exception;
        }

        public static Exception exAisInitModule(Guid aisDbId, List<ValvivexServerModule> modules, IHttpProxy proxy, InputData inputData)
        {
            Exception exception = null;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+{1}.{2}|{3:s}", ssIntf.DisplayName, nameof(SharpValvivexLogin), nameof(ValvivexLogin.AisInitModule), DateTime.Now));
            try
            {
                var _invoker = new Invoker(proxy);
                // modules records the modules already initialized: an entry already in it is
                // skipped, and each newly initialized one is appended. Repeated calls with the
                // same list therefore initialize each module once. A failure ends the loop and
                // leaves the earlier modules in the list.
                foreach (var module in inputData.Modules)
                {
                    if (!modules.Contains(module))
                    {
                        using (var outputStream = new MemoryStream())
                        {
                            // The output stream only receives the response and is discarded
                            // unread.
                            ValvivexLogin.AisInitModule(aisDbId, module.Name, module.Version, outputStream, _invoker);
                            outputStream.Flush();
                        }
                        modules.Add(module);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                exception = e;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-{1}.{2}|{3:s}", ssIntf.DisplayName, nameof(SharpValvivexLogin), nameof(ValvivexLogin.AisInitModule), DateTime.Now));
            return exception;
        }

        /// <summary>
        /// The reply is loaded as XML, so a malformed response comes back as the returned
        /// exception; nothing is read from the document.
        /// </summary>
        public static Exception exAisStart(Guid dbid, IHttpProxy proxy, InputData inputData)
        {
            Exception exception = null;
            try
            {
                using (MemoryStream responseStream = new MemoryStream())
                {
                    ValvivexLoginSharp.AisStart(proxy, dbid, inputData.Serial, inputData.Key, inputData.ProductCodes, responseStream);
                    // Rewinds so Load reads from the start; ToArray below ignores the stream
                    // position.
                    responseStream.Seek(0, SeekOrigin.Begin);
                    // A null XmlResolver stops resolution of external DTDs and entities while
                    // loading.
                    var doc = new XmlDocument { XmlResolver = null };
                    var ns = new XmlNamespaceManager(doc.NameTable);
                    ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                    ns.AddNamespace("c", "http://cz.valvivex.com/");
                    doc.Load(responseStream);
                    Trace.WriteLine(UTF8Encoding.UTF8.GetString(responseStream.ToArray()));
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                exception = e;
            }
            return exception;
        }

        public static Exception exAisSubscribe(out Guid? dbid, IHttpProxy proxy, InputData inputData)
        {
            Exception exception = null;
            dbid = null;
            try
            {
                using (MemoryStream responseStream = new MemoryStream())
                {
                    string s = ValvivexLoginSharp.AisSubscribe(proxy, inputData.AisType, inputData.AisUrl, inputData.Certificate, responseStream);
                    Trace.WriteLine(UTF8Encoding.UTF8.GetString(responseStream.ToArray()));
                    // Only a "True" result is parsed. Any other result returns no exception and
                    // leaves dbid null, so callers must check dbid as well.
                    if ("True".Equals(s))
                    {
                        responseStream.Seek(0, SeekOrigin.Begin);
                        var doc = new XmlDocument { XmlResolver = null };
                        var ns = new XmlNamespaceManager(doc.NameTable);
                        ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                        ns.AddNamespace("c", "http://cz.valvivex.com/");
                        doc.Load(responseStream);
                        // The path expects response/serverResponse wrapped around the SOAP
                        // envelope. Text that is not a valid Guid makes the constructor throw, and
                        // that exception is caught and returned.
                        var dbidNode = doc.SelectSingleNode("/response/serverResponse/s:Envelope/s:Body/c:AisSubscribeResponse/c:AisSubscribeResult/text()", ns);
                        if (dbidNode != null)
                        {
                            dbid = new Guid(dbidNode.Value.Trim());
                        }
                        else
                        {
                            exception = new InvalidOperationException(String.Format("Nebylo vytvořena databáze"));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                exception = e;
            }
            return exception;
        }
    }
}
