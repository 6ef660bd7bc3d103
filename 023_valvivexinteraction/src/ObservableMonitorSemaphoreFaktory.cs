/*
 * Collects pending results for COM clients and both pushes them and hands them out on request.
 * SemaphoreResults maps an id, compared without regard to case, to a PickupMessage. Start polls
 * GetSemaphoreResults every 3 seconds and forwards each non-empty aggregate XML to a Subject,
 * which is returned wrapped for COM. GetSemaphoreResults combines the unexpired messages into one
 * Results document, stamping each message with its id, and removes messages older than 3 minutes.
 * Confirm returns one message by id and removes it, or returns an error Result; ConfirmXml returns
 * the same text as an IStream.
 */
using valvivex.interaction.logger;
using valvivex.interaction.Tools;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;

namespace valvivex.interaction
{
    [Guid("EA0E69FE-0407-4465-B5F9-FDF55BA7D657")]
    [ComVisible(true)]
    public class ObservableMonitorSemaphoreFaktory
    {
        internal ConcurrentDictionary<string, PickupMessage> SemaphoreResults { get; private set; } = new ConcurrentDictionary<string, PickupMessage>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Messages expire this many minutes after their Timestamp and are removed on the next
        /// poll.
        /// </summary>
        private const double expiredTimeout = 3; // minuty
        private System.Reactive.Subjects.Subject<string> _notificationSubject;

        /// <summary>
        /// Spuštění monitorování očekávání
        /// </summary>
        /// <returns></returns>
        public object Start()
        {
            Logger.MethodAndTrace(new LoggerParams("Thread.ID", Thread.CurrentThread.ManagedThreadId));

            // Unconfirmed messages stay in the dictionary, so every 3 seconds subscribers receive
            // the full Results document again until each message is confirmed or expires. Each
            // call starts another timer and replaces _notificationSubject.
            Observable.Interval(TimeSpan.FromSeconds(3)).Select(_ => GetSemaphoreResults()).Where(semaphore => !string.IsNullOrEmpty(semaphore)).Subscribe(_notificationSubject = new System.Reactive.Subjects.Subject<string>());
            return new ComObservableStringWrap(_notificationSubject);
        }

        /// <summary>
        /// Potvrzení vyzvednutí položky
        /// </summary>
        /// <param name="highestInteractionId"></param>
        public string Confirm(string highestInteractionId)
        {
            Logger.MethodAndTrace();
            // When nothing is waiting, an error Result with a fixed message is returned without
            // any lookup.
            if (SemaphoreResults == null || SemaphoreResults.Count() == 0)
            {
                XDocument xout = new XDocument(
                    new XElement("Results",
                        new XElement("Result",
                            new XElement("highestInteractionId", highestInteractionId),
                            new XElement("exception", "Exception"),
                            new XElement("message", "Nejsou žádné zprávy pro vyzvednutí.")
                        )
                    )
                );
                return xout.Root.ToString();
            }
            try
            {
                // The == comparison is case-sensitive even though the dictionary is not, so the id
                // must match the stored key exactly. If nothing matches, the default pair has a
                // null Key.
                var SemaphoreResult = SemaphoreResults.FirstOrDefault(item => item.Key == highestInteractionId);
                if (SemaphoreResult.Key == null || SemaphoreResult.Value == null)
                {
                    XDocument xout = new XDocument(
                        new XElement("Results",
                            new XElement("Result",
                                new XElement("highestInteractionId", highestInteractionId),
                                new XElement("exception", "Exception"),
                                new XElement("message", "Zpráva nebyla nalezena.")
                            )
                        )
                    );

                    return xout.Root.ToString();
                }
                else
                {
                    // The entry is removed before its Data is serialised. The Data includes
                    // highestInteractionId only if a poll has already stamped it.
                    SemaphoreResults.TryRemove(highestInteractionId, out PickupMessage onlyConfirmation); //jen confirmace zmizení
                    return XmlTool.ToXDocument(SemaphoreResult.Value.Data).Root.ToString();
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, false);
                XDocument xout = new XDocument(
                    new XElement("Results",
                        new XElement("Result",
                            new XElement("highestInteractionId", highestInteractionId),
                            new XElement("exception", "Exception"),
                            new XElement("message", exc.Message)
                        )
                    )
                );
                return xout.Root.ToString();
            }
        }

        public System.Runtime.InteropServices.ComTypes.IStream ConfirmXml(string highestInteractionId)
        {
            Logger.MethodAndTrace();
            var jsonResult = Confirm(highestInteractionId);
            System.Runtime.InteropServices.ComTypes.IStream result = null;
            // The result stays null only when Confirm returns null or empty text.
            if (Tool.IsNotNullOrEmpty(jsonResult))
            {
                result = StreamConventor.FromString(null);
                new Xml(jsonResult).ToIStream(result);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the dictionary is empty, and the Where filter in Start then drops it.
        /// </summary>
        internal string GetSemaphoreResults()
        {
            if (SemaphoreResults.Count == 0)
            {
                return null;
            }
            else
            {
                XDocument xout = null;

                foreach (var SemaphoreResult in SemaphoreResults)
                {
                    DateTime ts = SemaphoreResult.Value.Timestamp;
                    // For example, a Timestamp of 10:00 stays included while the current local
                    // time is before 10:03.
                    if (ts.AddMinutes(expiredTimeout) > DateTime.Now) // expiration: za X minut se smaže
                    {
                        try
                        {
                            xout = xout ?? new XDocument(new XElement("Results"));
                            // Writes into the stored Data itself, so repeated polls set the same
                            // value again.
                            SemaphoreResult.Value.Data.CreateOrEditSingleValue("highestInteractionId", SemaphoreResult.Key);
                            xout.Root.Add(XmlTool.ToXDocument(SemaphoreResult.Value.Data).Root);
                        }
                        catch (Exception exc)
                        {
                            xout.Root.Add(
                                new XElement("Result",
                                    new XElement("highestInteractionId", SemaphoreResult.Key),
                                    new XElement("exception", "Exception"),
                                    new XElement("message", exc.Message)
                                )
                            );
                            Logger.Exception(exc, false);
                        }
                    }
                    else
                    {
                        // ConcurrentDictionary allows removal while it is being enumerated, so
                        // expired entries are dropped during the same loop.
                        SemaphoreResults.TryRemove(SemaphoreResult.Key, out PickupMessage onlyConfirmation); //jen confirmace zmizení
                    }
                }
                // Null when every entry has expired, which also suppresses the notification.
                return xout?.Root.ToString();
            }
        }
    }
}
