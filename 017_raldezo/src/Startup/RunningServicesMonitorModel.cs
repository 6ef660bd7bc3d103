/*
 * Backs a window that waits until server services report ready, polling the server through
 * IDorrilinSimpleFuncInvoker on each timer tick until a deadline. Init must supply the timer
 * enable and disable delegates before the first timer_Tick. Each tick pauses the timer, makes one
 * blocking WaitServicesStatus call, stores the pipe-delimited reply or the thrown exception,
 * raises PropertyChanged for Items and resumes the timer. The stored reply is reparsed into
 * ServiceStatusRecordWrapper records whenever Items or ShouldGiveUp is read, and each record
 * becomes a user message. canClose becomes true when the reply code is 0, when the caller ignores
 * the status, or when the deadline is within one period.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Windows.Forms.VisualStyles;
using raldezo.Startup;
using System.Diagnostics;

namespace raldezo.Startup
{
    public class RunningServicesMonitorModel : INotifyPropertyChanged, IDisposable
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(RunningServicesMonitorModel).Name.ToLowerInvariant()
        , $@"Protokoluje rozhranni {typeof(RunningServicesMonitorModel)}", "1");
        private IDorrilinSimpleFuncInvoker callFuncer;
        private bool canClose;
        private System.Action disableTimer;
        private System.Action enableTimer;
        /// <summary>
        /// Exception from the last failed status call; a successful call clears it, and while set
        /// it shows as an extra Item.
        /// </summary>
        private Exception lastDcomException;
        /// <summary>
        /// Last raw reply, seeded by the constructor so Items can show a state before the first
        /// tick.
        /// </summary>
        private string lastResult;
        /// <summary>
        /// Upper bound in ms on the wait passed to each status call, and the margin below which the
        /// deadline counts as reached.
        /// </summary>
        private const int TEST_PERIOD_MS = 50;
        private DateTime utcUntil;

        public RunningServicesMonitorModel(IDorrilinSimpleFuncInvoker callFuncer, DateTime utcUntil, string lastResult)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+RunningResvicesMonitorModel|{DateTime.Now:o}|{callFuncer}|{utcUntil}|{lastResult}");
            this.callFuncer = callFuncer;
            this.lastResult = lastResult;
            this.utcUntil = utcUntil;
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-RunningResvicesMonitorModel|{DateTime.Now:o}|{callFuncer}|{utcUntil}|{lastResult}");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool CanClose
        {
            get { return canClose; }
        }

        public Item[] Items
        {
            get
            {
                ServiceStatusRecordWrapper[] items = GetItemsRecWs();

                // At most one extra Item comes from the last call failure; the one-element array
                // lets it join the LINQ chain only when it is non-null.
                IEnumerable<Item> dcomMessages = new Exception[] { lastDcomException }.Where(x => x != null)
                    .Select(ex => new Item($"Selhalo volání serveru PC DOKTOR: {this.ExtractRelevantErrorMessage(ex)}",
                        "Odeslat exception", "", ex));
                // Union uses Item's default equality, which is by reference, so in practice it
                // appends the failure message after all record messages.
                Item[] ret = items.SelectMany(rec =>
                    BuildResultMessage(rec))
                    .Union(dcomMessages).ToArray();
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{nameof(Items)}.get|{DateTime.Now:o}|{ret.Length}");
                return ret;
            }
        }

        public string LastResult
        {
            get {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{nameof(LastResult)}.get|{DateTime.Now:o}|{lastResult}");
                return lastResult;
            }
        }

        /// <summary>
        /// Return true when there is at least one service in state that is not Running
        /// </summary>
        public bool ShouldGiveUp
        {
            get
            {
                // All is true for an empty sequence, so with no parsed records this returns false.
                // A record makes it true when either code is missing, unparsable or non-zero; for
                // example, "Svc:0:Stopped:5" gives true.
                bool ret = !GetItemsRecWs().All(itemRecW => itemRecW.ServiceErrorInt.HasValue && itemRecW.ServiceErrorInt.Value == 0
                                                        && itemRecW.StartErrorInt.HasValue && itemRecW.StartErrorInt.Value == 0);
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{nameof(ShouldGiveUp)}.get|{DateTime.Now:o}|{ret}");
                return ret;
            }
        }

        /// <summary>
        /// The reply counts as done when its first '|' field parses to 0, or unconditionally when
        /// isIgnored is set. Examples: "0|..." gives true, "1|Svc:0:Stopped:0" gives false, and
        /// null or blank gives false.
        /// </summary>
        public static bool TestFuncResult(string res, bool isIgnored)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{nameof(TestFuncResult)}|{DateTime.Now:o}|{res}|{isIgnored}");
            bool shouldCloseFlag = false;
            if (isIgnored)
            {
                shouldCloseFlag = true;
            }
            else if (!string.IsNullOrWhiteSpace(res))
            {
                string[] splitted = res.Split('|');
                if (splitted.Length > 0 && int.TryParse(splitted[0], out var errCode) && errCode == 0)
                {
                    shouldCloseFlag = true;
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{nameof(TestFuncResult)}|{DateTime.Now:o}|{res}|{isIgnored}|{shouldCloseFlag}");
            return shouldCloseFlag;
        }

        public void Dispose()
        {
        }

        public bool timer_Tick(bool isClosing, bool isIgnored)
        {
            // The timer stays stopped while the possibly slow call runs, so ticks cannot overlap;
            // the finally block restarts it unless the window is closing. Init must have set both
            // delegates.
            disableTimer();

            try
            {
                // Example: with the deadline 2000 ms away, the call is made with a 50 ms period;
                // at 40 ms away no call is made and closing is allowed.
                double totalMilliseconds = this.utcUntil.Subtract(DateTime.UtcNow).TotalMilliseconds;
                if (totalMilliseconds > TEST_PERIOD_MS)
                {
                    // This branch requires more than TEST_PERIOD_MS remaining, so Min always
                    // yields 50 here. It is passed to CallFunc by ref as a boxed double.
                    object retryPeriod = Math.Min(TEST_PERIOD_MS, totalMilliseconds);

                    string res = this.callFuncer.CallFunc("IValvivexServerSupport.WaitServicesStatus", ref retryPeriod);
                    // The reply replaces lastResult before the GUI update so Items reflects it; a
                    // success also clears any earlier failure.
                    this.lastResult = res;
                    this.lastDcomException = null;
                    this.UpdateGui();
                    if (TestFuncResult(res, isIgnored))
                        this.canClose = true;
                }
                else
                {
                    this.canClose = true;
                }
            }
            catch (Exception ex)
            {
                // A failed call keeps the previous lastResult and canClose. The GUI then shows the
                // stored records plus the failure message.
                this.lastDcomException = ex;
                this.UpdateGui();
            }
            finally
            {
                if(!isClosing)
                {
                    enableTimer();
                }
            }

            // canClose is never reset, so once it is true every later tick returns true.
            return this.canClose;
        }

        public void UpdateGui()
        {
            // Raised on the thread that called UpdateGui, here from timer_Tick. Listeners re-read
            // Items, which reparses lastResult. The ShouldGiveUp read afterwards only writes a
            // trace line.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Items"));
            var shouldGiveUp = this.ShouldGiveUp;
            System.Diagnostics.Trace.WriteLine($"shouldGiveUp:{shouldGiveUp}");
        }
        internal void Init(System.Action enableTimer, System.Action disableTimer)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{nameof(Init)}|{DateTime.Now:o}|{enableTimer}|{disableTimer}");
            this.enableTimer = enableTimer;
            this.disableTimer = disableTimer;
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{nameof(Init)}|{DateTime.Now:o}|{enableTimer}|{disableTimer}");
        }

        /// <summary>
        /// Turns one record into one Item. A service error code that does not parse gives an
        /// unexpected-error message with the raw text. A non-zero code is rendered through
        /// Win32Exception. Code 0 gives a service-not-running message with its state, extended by a
        /// start failure text when StartErrorInt is non-zero. Start error 5 instead sets the link
        /// caption about insufficient permissions.
        /// </summary>
        private static Item[] BuildResultMessage(ServiceStatusRecordWrapper r)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{nameof(BuildResultMessage)}|{DateTime.Now:o}|{r}");
            Item[] ret = new Item[0];
            if (r.ServiceErrorInt.HasValue)
            {
                if (r.ServiceErrorInt.Value == 0)
                {
                    string serviceLinkText = null;
                    StringBuilder msg = new StringBuilder();
                    msg.AppendFormat("Služba {0} neběží. Její stávající stav je:\"{1}\".", r.ServiceName, r.ServiceState);
                    if (r.StartError != null)
                    {
                        if (r.StartErrorInt.HasValue)
                        {
                            if (r.StartErrorInt.Value != 0)
                            {
                                if (r.StartErrorInt.Value == 5)
                                {
                                    serviceLinkText =
                                        "Automatické spuštění není možné, nemáte dostatečná oprávnění.";
                                    msg.AppendFormat(" ");
                                }
                                else
                                {
                                    // Win32Exception(int) looks up the system message for that
                                    // error code, so the text follows the OS language.
                                    string s = new Win32Exception(r.StartErrorInt.Value).Message;
                                    msg.AppendFormat(" Spuštění služby nebylo možné, kvůli chybě \"{0}\".", s);
                                }
                            }
                        }
                    }
                    // The link caption stays null unless start error 5 was seen, while the link
                    // target is always set.
                    ret = new[]
                    {
                        new Item(msg.ToString(), serviceLinkText,
                            "http://www.vendor-support.example/download/servis/jak-spustit-sluzby-serveru.htm")
                    };
                }
                else
                {
                    string s = new Win32Exception(r.ServiceErrorInt.Value).Message;
                    ret = new[] { new Item($"Stav služby {r.ServiceName} nebylo možné získat kvůli chybě \"{s}\".", null, null) };
                }
            }
            else
            {
                ret = new[]
                {
                    new Item($"Stav služby {r.ServiceName} nebylo možné získat kvůli neočekávané chybě \"{r.ServiceError}\".", null, null)
                };
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{nameof(BuildResultMessage)}|{DateTime.Now:o}|{r}|{ret}");
            return ret;
        }

        /// <summary>
        /// When the failure is a TargetInvocationException wrapping a COMException, the inner
        /// message is used. Any other exception, or any other inner type, keeps the outer message.
        /// </summary>
        private string ExtractRelevantErrorMessage(Exception ex)
        {
            string ret = ex.Message;
            TargetInvocationException ex2 = ex as TargetInvocationException;
            if (ex2 != null && ex2.InnerException != null)
            {
                COMException ex3 = ex2.InnerException as COMException;
                if (ex3 != null)
                {
                    ret = ex3.Message;
                }
            }
            return ret;
        }

        /// <summary>
        /// Expects a count, '|', then records separated by the 0x16 character. Nothing is returned
        /// unless there are at least two '|' fields and the count parses as positive; the count is
        /// not checked against the number of records. Example: "1|Svc:0:Stopped:5" gives one
        /// record.
        /// </summary>
        private ServiceStatusRecordWrapper[] GetItemsRecWs()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{nameof(GetItemsRecWs)}|{DateTime.Now:o}");
            ServiceStatusRecordWrapper[] ret = new ServiceStatusRecordWrapper[0];
            if (!string.IsNullOrWhiteSpace(this.lastResult))
            {
                string[] splitted = this.lastResult.Split('|');
                if (splitted.Length > 1)
                {
                    if (int.TryParse(splitted[0], out var serviceToMonitorCount) && serviceToMonitorCount > 0)
                    {
                        ret = splitted[1].Split('\x16').Select(itemRec => new ServiceStatusRecordWrapper(itemRec)).ToArray();
                    }
                }   
            }
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{nameof(GetItemsRecWs)}|{DateTime.Now:o}|{ret.Length}");
            return ret;
        }
    }
}
