/*
 * Records module usage asynchronously with a producer–consumer queue. AppendUsage only enqueues a
 * Request. A lowest-priority thread, started in the constructor, takes requests one at a time and,
 * for each one, reads a state document from a COM object created by CLSID into an MSXML DOM, adds
 * a usageModul element and writes the document back. Dispose cancels the shared token and waits
 * for that thread, so requests still queued at that point are not processed.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Xml;
using Dialog.Goblin;

namespace raldezo.Usage
{
    public class UsageDeffered : IUsage, IDisposable
    {
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(
            typeof(UsageDeffered).Name.ToLowerInvariant(),
            $@"Protokoluje rozhranni {typeof(UsageDeffered)}", "1");

        /// <summary>
        /// The token from this source is handed to the consumer thread. Cancelling it ends a
        /// blocked Take and trips the checks between processing steps.
        /// </summary>
        private readonly CancellationTokenSource cts;

        /// <summary>
        /// Unbounded queue, so AppendUsage never waits for the consumer.
        /// </summary>
        private readonly BlockingCollection<Request> queue;

        /// <summary>
        /// Created as a foreground thread, so the process stays alive until Dispose cancels and
        /// joins it.
        /// </summary>
        private readonly Thread thread;

        public UsageDeffered()
        {
            queue = new BlockingCollection<Request>();
            cts = new CancellationTokenSource();
            thread = new Thread(Consume);
            thread.Priority = ThreadPriority.Lowest;
            // Consume is static, so the token and the queue reach it through this tuple rather
            // than through instance fields.
            thread.Start(new Tuple<CancellationToken, BlockingCollection<Request>>(cts.Token, queue));
        }

        public void AppendUsage(string prodName, string date, string name, string expiry, string userName)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+AppendUsage|{DateTime.Now:o}|{prodName}|{date}|{name}|{expiry}|{userName}");
            var r = new Request(prodName, date, name, expiry, userName);
            queue.Add(r);
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-AppendUsage|{DateTime.Now:o}|{prodName}|{date}|{name}|{expiry}|{userName}");
        }

        public void Dispose()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Dispose|{DateTime.Now:o}");
            try
            {
                // Cancel must come before Join. Otherwise the consumer stays blocked in Take and
                // Join never returns.
                cts.Cancel();
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|joining thread|{DateTime.Now:o}");
                thread.Join();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.ToString());
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Dispose|{DateTime.Now:o}");
        }

        /// <summary>
        /// Reads, edits and writes back one usage record. A token check sits between every step, so
        /// cancellation takes effect only at step boundaries; a COM call already running is not
        /// interrupted, and a record cancelled before SetStateMelviLix is lost.
        /// </summary>
        private static void AppendUsageInternal(CancellationToken token, Request request)
        {
            token.ThrowIfCancellationRequested();
            var mscBuilder = Type.GetTypeFromCLSID(Guid.Parse("{829E7D02-F395-46e0-B2AA-806E5D7E392B}"));
            var builderObject = Activator.CreateInstance(mscBuilder);

            token.ThrowIfCancellationRequested();

            var domType = Type.GetTypeFromProgID("Msxml2.DOMDocument.6.0");
            var domObject = Activator.CreateInstance(domType);

            token.ThrowIfCancellationRequested();

            // The late-bound call takes the product name and fills the supplied DOM object with
            // the current state.
            mscBuilder.InvokeMember("GetStateMelviLix", BindingFlags.InvokeMethod, null, builderObject,
                new[] {request.prodName, domObject});

            var xm = new XmlDocument {XmlResolver = null};

            token.ThrowIfCancellationRequested();

            // The DOM object is read as an IStream through StreamAdaptor so that the managed
            // XmlDocument can parse it.
            Stream s = new StreamAdaptor((IStream) domObject);

            xm.Load(s);

            token.ThrowIfCancellationRequested();

            UpdateUsageDocument(xm, request.date, request.name, request.expiry, request.userName);

            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                token.ThrowIfCancellationRequested();

                xm.Save(ms);
                ms.Flush();
                // ToArray copies the serialized document, so the bytes remain valid after the
                // stream is disposed.
                bytes = ms.ToArray();
            }

            token.ThrowIfCancellationRequested();

            // A fresh DOM instance of the same type receives the edited bytes, and that instance
            // is what gets written back.
            var documentObject = Activator.CreateInstance(domType);
            domType.InvokeMember("load", BindingFlags.InvokeMethod, null, documentObject, new object[] {bytes});

            token.ThrowIfCancellationRequested();

            mscBuilder.InvokeMember("SetStateMelviLix", BindingFlags.InvokeMethod, null, builderObject,
                new[] {documentObject});

            token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Consumer loop run on the worker thread. Take blocks until a request arrives or the token
        /// is cancelled. An OperationCanceledException, whether from Take or from
        /// AppendUsageInternal's checks, ends the loop. Any other exception is logged, and the loop
        /// moves on to the next request. The outer catch covers a state argument that is not the
        /// expected tuple.
        /// </summary>
        private static void Consume(object obj)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Consume|{DateTime.Now:o}|{obj}");
            try
            {
                var tup = (Tuple<CancellationToken, BlockingCollection<Request>>) obj;

                var token = tup.Item1;
                var queue = tup.Item2;

                while (true)
                    try
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|waiting for usage|{DateTime.Now:o}");
                        var r = queue.Take(token);
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|received usage|{DateTime.Now:o}|{r}");
                        AppendUsageInternal(token, r);
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|appended usage|{DateTime.Now:o}|{r}");
                    }
                    catch (OperationCanceledException)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|Přerušeno čekání pomocí OperationCanceledException|{DateTime.Now:o}");
                        break;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|Selhalo AppendUsageInternal|{DateTime.Now:o}");
                        Trace.WriteLine(ex.ToString());
                    }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Consume|{DateTime.Now:o}|{obj}");
        }

        /// <summary>
        /// Expects /cover/dialogExtension in the namespace mapped to "i". It creates feedbackData
        /// and moduleUsage only when they are missing, then always appends a new usageModul, so
        /// repeated calls add entries instead of replacing them.
        /// </summary>
        private static void UpdateUsageDocument(XmlDocument hDoc, string date, string name, string expiry,
            string userName)
        {
            var nsmgr = new XmlNamespaceManager(hDoc.NameTable);
            nsmgr.AddNamespace("i", "http://imed.solnenix.cz/");

            var dialogextension = hDoc.SelectSingleNode("/i:cover/i:dialogExtension", nsmgr) as XmlElement;

            var feedbackdata = hDoc.SelectSingleNode("/i:cover/i:dialogExtension/i:feedbackData", nsmgr) as XmlElement;
            if (feedbackdata == null)
                feedbackdata =
                    dialogextension.AppendChild(hDoc.CreateNode(XmlNodeType.Element, "feedbackData",
                        "http://imed.solnenix.cz/")) as XmlElement;

            var modulusage =
                hDoc.SelectSingleNode("/i:cover/i:dialogExtension/i:feedbackData/i:moduleUsage", nsmgr) as XmlElement;
            if (modulusage == null)
                modulusage =
                    feedbackdata.AppendChild(hDoc.CreateNode(XmlNodeType.Element, "moduleUsage",
                        "http://imed.solnenix.cz/")) as XmlElement;

            var usage =
                modulusage.AppendChild(hDoc.CreateNode(XmlNodeType.Element, "usageModul", "http://imed.solnenix.cz/")) as
                    XmlElement;

            usage.SetAttribute("date", date);
            usage.SetAttribute("name", name);
            // The expiry attribute is left out for null, empty or whitespace values; the other
            // three attributes are always set.
            if (!string.IsNullOrWhiteSpace(expiry))
                usage.SetAttribute("expiry", expiry);
            usage.SetAttribute("UserName", userName);
        }

        /// <summary>
        /// Immutable snapshot of one AppendUsage call, queued for the worker thread.
        /// </summary>
        private class Request
        {
            public readonly string date;
            public readonly string expiry;
            public readonly string name;
            public readonly string prodName;
            public readonly string userName;

            public Request(string prodName, string date, string name, string expiry, string userName)
            {
                this.prodName = prodName;
                this.date = date;
                this.name = name;
                this.expiry = expiry;
                this.userName = userName;
            }
        }
    }
}
