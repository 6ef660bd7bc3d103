/*
 * Runs a small local HTTP server that turns browser requests to open a patient into events. The
 * constructor registers one listener prefix, starts the HttpListener and starts the request loop
 * without awaiting it, so construction returns while the loop waits for connections. The loop
 * serves requests one at a time until the shared CancellationTokenSource is cancelled. A GET on
 * the open-patient path with a non-blank id pushes that id into a subject, which callers reach
 * through GetG2OpenPatientObs. Dispose cancels the token and then stops and closes the listener.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using valvivex.lib;

namespace raldezo.MEDEVIO
{
    public class MedevioHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener(); // set the address and listen on them
        private readonly Task listenTask;
        /// <summary>
        /// Every valid id the loop receives is published here; outside code reaches it only as an
        /// IObservable.
        /// </summary>
        private readonly ISubject<string> g2OpenPatientSubject = new Subject<string>();
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Format string for the success page; {0} receives the HTML-encoded id.
        /// </summary>
        public static string pageData = "<!DOCTYPE><html>Zaznamenán požadavek na otevření pacienta s RČ: {0}</html>";

        /// <summary>
        /// The port comes from the medeviolocalserverport app setting, or 8000 when the setting is
        /// absent. HttpListener requires the trailing slash on a prefix.
        /// </summary>
        public static string url = "http://localhost:" + (System.Configuration.ConfigurationManager.AppSettings["medeviolocalserverport"] ?? "8000") + "/";
        /// <summary>
        /// Trace switch for entry and exit logging; the default value "1" turns it on unless
        /// configuration overrides it.
        /// </summary>
        private static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(
            typeof(MedevioHttpServer).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(MedevioHttpServer).ToString(), "1");

        /// <summary>
        /// konstruktor
        /// </summary>
        public MedevioHttpServer()
        {
            listener.Prefixes.Add(url);
            listener.Start();
            Trace.WriteLine(string.Format("Listening for connections on {0}", url));
            // Handle requests
            // Kick off the server loop
            this.listenTask = HandleIncomingConnections();
        }

        /// <summary>
        /// zničení
        /// </summary>
        public void Dispose()
        {
            // Cancelling first lets the loop see IsCancellationRequested, and stopping the
            // listener then interrupts a pending GetContextAsync. Stop and Close are guarded
            // separately, so a failure in one is only traced and does not skip the other.
            this.cts.Cancel();
            try
            {
                listener.Stop();
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error during listener.Stop {ex.ToString()}");
            }
            try
            { 
                listener.Close();
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error during listener.Close {ex.ToString()}");
            }
        }

        /// <summary>
        /// get Observable pro udalost
        /// </summary>
        public IObservable<string> GetG2OpenPatientObs()
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+GetG2CreatePatientDataRequestObserver|{DateTime.Now:o}");
            IObservable<string> retVal;
            try
            {
                retVal = this.g2OpenPatientSubject;
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "EBooking.ComStarter.Backup", new StackTrace(true));
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-GetG2CreatePatientDataRequestObserver|{DateTime.Now:o}");
            return retVal;
        }


        /// <summary>
        /// Handles listening on defined url until cancelled.
        /// </summary>
        public async Task HandleIncomingConnections()
        {
            while (!this.cts.IsCancellationRequested)
            {
                // Will wait here until we hear from a connection
                var ctx = await listener.GetContextAsync();
                // A context obtained after cancellation is not served; the loop exits instead.
                if (this.cts.IsCancellationRequested)
                {
                    break;
                }

                // Peel out the requests and response objects
                var req = ctx.Request;
                var resp = ctx.Response;
                try
                {
                resp.ContentEncoding = Encoding.UTF8;
                // gen. data
                int httpStatusCode = 404;
                byte[] data = null;


                Trace.WriteLine(req.Url.ToString());
                Trace.WriteLine(req.HttpMethod);
                Trace.WriteLine(req.UserHostName);
                Trace.WriteLine(req.UserAgent);
                Trace.WriteLine("");

                if (req.HttpMethod == "GET" && req.Url.AbsolutePath == "/ui/openrc")
                {
                    var rc = req.QueryString.Get("id");
                    // A missing or whitespace-only id yields 400 and publishes nothing; for
                    // example /ui/openrc?id=%20 is answered with "error: 400".
                    if (!string.IsNullOrWhiteSpace(rc))
                    {
                        Trace.WriteLine(string.Format("openrc requested: {0}", rc));
                        // Subscribers are notified before the response is written.
                        this.g2OpenPatientSubject.OnNext(rc);
                        // The id is HTML-encoded before it goes into the page.
                        data = Encoding.UTF8.GetBytes(string.Format(pageData, WebUtility.HtmlEncode(rc)));
                        resp.ContentType = "text/html; charset=utf-8";
                        httpStatusCode = 200;
                    }
                    else
                    {
                        httpStatusCode = 400;
                    }
                }

                resp.StatusCode = httpStatusCode;
                // Both error statuses share a plain-text body such as "error: 404", so every
                // response carries a body whose length is set just below.
                if (data == null)
                {
                    data = Encoding.UTF8.GetBytes(string.Format("error: {0}", httpStatusCode));
                    resp.ContentType = "text/plain; charset=utf-8";
                }
                resp.ContentLength64 = data.Length;

                // The write uses the loop's token, so cancellation can abort it; the resulting
                // exception is traced by the catch below.
                await resp.OutputStream.WriteAsync(data, 0, data.Length, this.cts.Token);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Error handling request {ex.ToString()}");
                }
                finally
                {
                    // Closing in finally ends every served response, including ones whose handling
                    // threw.
                    resp.Close();
                }
            }
            return;
        }
    }

}
