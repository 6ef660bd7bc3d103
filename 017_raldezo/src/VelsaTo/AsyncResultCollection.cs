/*
 * Tracks commands sent to a background worker by string cookies and matches their replies, so
 * callers can collect results by polling, synchronously behind a wait dialog, or as JSON documents
 * raised to a parent. Commands are registered by cookie and queued to a
 * ValvivexAssitConnectorThread that runs on its own thread. The worker hands back first-stage
 * results carrying a raw cookie, and ProcessDpJson later receives a JSON event whose raw cookie is
 * mapped back to the original cookie. A call is complete when its first-stage result reports a
 * nonzero code, or when it reports zero and the matching event has been stored. popAsyncResult
 * reads that shared state and removes a finished cookie's entries, while login calls are also
 * counted and their failures are pushed to an observable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Windows.Forms;

//Interface between Async Interface and ASSIST Interface containing the complete business logic.
//Async Interface coordinates the VALVIVEX/ASSIST callbacks and builds the inteded interface from the observatble data listeners. 

namespace raldezo.VelsaTo
{
    /// <summary>
    /// Owns the worker thread, four cookie-keyed dictionaries and the set of pending login cookies.
    /// The dictionaries are ConcurrentDictionary instances used through IDictionary, because they
    /// are written both from the worker's queue-changed callback and from whichever thread calls
    /// ProcessDpJson or the public methods.
    /// </summary>
    public class AsyncResultCollection : IDisposable
    {
        //Switch for detailed tracelogging, can be enables in App.Config
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(AsyncResultCollection).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(AsyncResultCollection).ToString(), "1");

        /// <summary>
        /// Source of cookies. aquireCookie increments it atomically, so the first cookie handed out
        /// is "1", the next "2", and so on.
        /// </summary>
        private volatile int asyncCookieCount = 0;
        /// <summary>
        /// Maps the raw cookie carried by a worker result to the cookie this class issued. Entries
        /// are added when results are drained and removed by performCancelCommand.
        /// </summary>
        private IDictionary<String, String> asyncCookieByRawAsyncCookie = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Parsed JSON events by cookie, written by ProcessDpJson. This is the second stage that
        /// finishes a call whose first-stage result code was 0.
        /// </summary>
        private IDictionary<String, AsyncEventWrapper> asyncResults = new ConcurrentDictionary<string, AsyncEventWrapper>();
        /// <summary>
        /// Receives a new object for each failed login and for each relogin signal, so subscribers
        /// learn only that a failure happened, not which call failed.
        /// </summary>
        private ISubject<object> loginInstitutionFailure = new Subject<object>();
        /// <summary>
        /// Number of logins that finished with code 0 since the last ResetLoginCount.
        /// LoginInstitutionDone and the relogin check in ProcessDpJson both test it for being above
        /// zero.
        /// </summary>
        private int loginInstitutionCount = 0;
        /// <summary>
        /// Cookies of login calls that have not finished yet. HashSet is not thread-safe, so every
        /// access here happens inside a lock on the set itself.
        /// </summary>
        private HashSet<string> loginInstitutionsAsyncCookies = new HashSet<string>();
        private IAsyncResultCollectionParent parent;
        /// <summary>
        /// First-stage results from the worker by cookie, filled in processAllBackgroundCommands.
        /// </summary>
        private IDictionary<String, StateCallCustomfunction_Result> synchoCommandResultsByAsyncCookie = new ConcurrentDictionary<String, StateCallCustomfunction_Result>();
        /// <summary>
        /// Registered calls by cookie. Presence marks a cookie as live: popAsyncResult reports
        /// psAborted when the entry is missing, for example after cancelAsync or after a finished
        /// result was already popped.
        /// </summary>
        private IDictionary<String, IStateCallCustomfunction_Call> synchoCommandsByAsyncCookie = new ConcurrentDictionary<String, IStateCallCustomfunction_Call>();
        /// <summary>
        /// Cancelling this token ends a synchronous wait with an exception. The same token is also
        /// handed to the worker.
        /// </summary>
        private CancellationToken token;
        private Thread thread;
        private ValvivexAssitConnectorThread worker;
        /// <summary>
        /// The handler is attached before the thread starts, so queue-changed events raised by the
        /// new thread reach it. The parent is passed to ConsumerProc as the thread's start
        /// argument.
        /// </summary>
        public AsyncResultCollection(IAsyncResultCollectionParent parent, CancellationToken token)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+AsyncResultCollection|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            this.parent = parent;
            this.token = token;
            worker = new ValvivexAssitConnectorThread(token);
            worker.StateCallCustomfunctionResultQueueChanged += Worker_StateCallCustomfunctionResultQueueChanged;
            thread = new Thread(worker.ConsumerProc);
            thread.Start(parent);
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-AsyncResultCollection|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Raised with a cookie when that call completes. ProcessDpJson raises it after storing the
        /// matching event, and the worker callback raises it when a first-stage result has a
        /// nonzero code. Each Adaptor filters by its own cookie.
        /// </summary>
        public event Action<String> StateCallCustomfunctionSynchronousDone;

        public bool LoginInstitutionDone
        {
            get { return (loginInstitutionCount > 0); }
        }

        /// <summary>
        /// Exposed only as IObservable, so outside code can subscribe but cannot push failures
        /// itself.
        /// </summary>
        public System.IObservable<Object> LoginInstitutionFailure
        {
            get { return loginInstitutionFailure; }
        }

        /// <summary>
        /// Returns true only when the result was already complete; that result is consumed and
        /// discarded by the pop. For an unknown cookie the pop gives psAborted, the removals do
        /// nothing and false is returned.
        /// </summary>
        public bool cancelAsync(string asyncCookie)
        {
            AsyncResult tmp;
            PopStatus popResult = popAsyncResult(asyncCookie, out tmp);
            asyncResults.Remove(asyncCookie);
            synchoCommandsByAsyncCookie.Remove(asyncCookie);
            // performCancelCommand removes the call and event entries again. Its added effect is
            // dropping the first-stage result and the raw-cookie mapping, so a late event for a
            // pending call finds no match in ProcessDpJson and is ignored.
            if (popResult == PopStatus.psPending)
            {
                performCancelCommand(asyncCookie);
            }
            return popResult == PopStatus.psFinished;
        }

        /// <summary>
        /// Normal queue. Login and shutdown commands go through priorityCommandsEnqueue instead.
        /// </summary>
        public void commandsEnqueue(ISerializedDpCall command)
        {
            worker.commandsEnqueue(command);
        }

        /// <summary>
        /// Waits at most one second for the consumer thread. The join result is only traced, so
        /// Dispose returns even when the thread is still running, and only then detaches the
        /// queue-changed handler.
        /// </summary>
        public void Dispose()
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|final wait for queue thread ...|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            bool waitResult = thread.Join(1000);
            worker.StateCallCustomfunctionResultQueueChanged -= Worker_StateCallCustomfunctionResultQueueChanged;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|...wait finished|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), waitResult));
        }

        /// <summary>
        /// Queues a shutdown command on the priority queue, then waits up to one second for the
        /// consumer thread to end. As in Dispose, the join result is only traced.
        /// </summary>
        public void InitHostShutdown()
        {
            priorityCommandsEnqueue(new InitHostShutdown_Call());
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|waiting for finish ...|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            bool waitResult = thread.Join(1000);
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|cancelling token source ...|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), waitResult));
        }

        /// <summary>
        /// Starts a login call and returns its cookie for PopAsyncResult or cancelAsync. Holding
        /// the lock across enqueue and Add keeps processLoginOrganization from scanning the set
        /// between them. A fast reply therefore waits for the cookie to be listed, and the login is
        /// still counted.
        /// </summary>
        public string PerformLoginOrganization(string startInfoLoginJson)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+PerformLoginOrganization|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), startInfoLoginJson));
            string asyncCookie;
            lock (loginInstitutionsAsyncCookies)
            {
                var call = new StateCallCustomfunction_Call(aquireCookie(), "host:vitax", "loginInstitution", startInfoLoginJson);
                // The call is registered before it is queued, so a result that arrives quickly is
                // never popped as psAborted for an unknown cookie.
                synchoCommandsByAsyncCookie[call.AsyncCookie] = call;
                priorityCommandsEnqueue(call);
                loginInstitutionsAsyncCookies.Add(call.AsyncCookie);
                asyncCookie = call.AsyncCookie;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-PerformLoginOrganization|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), startInfoLoginJson, asyncCookie));
            return asyncCookie;
        }

        /// <summary>
        /// Public wrapper over popAsyncResult. When the status is psPending or psAborted,
        /// callResult is 0 and jsonResult is the text "null", the same values a successful empty
        /// result would give, so callers must check the status. For example, a first-stage code of
        /// 5 yields psFinished, 5 and "null".
        /// </summary>
        public PopStatus PopAsyncResult(string asyncCookie, out int callResult, out string jsonResult)
        {
            AsyncResult asyncResult;
            PopStatus resultStatus = popAsyncResult(asyncCookie, out asyncResult);
            if (resultStatus == PopStatus.psFinished && asyncResult != null)
            {
                callResult = asyncResult.callResult;
                jsonResult = asyncResult.jsonResult;
                return resultStatus;
            }
            callResult = default(int);
            jsonResult = "null";
            return resultStatus;
        }

        public void ProcessDpJson(String json)
        {
            // WaitOne with no timeout blocks until the worker's mutex is free. The body runs only
            // when it returns true, so this processing never overlaps other code holding the same
            // mutex.
            if (worker.StateCallCustomfunctionMutex.WaitOne())
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|aquired StateCallCustomfunctionMutex|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                try
                {
                    // Draining comes first, so a first-stage result and raw-cookie mapping queued
                    // by the worker just before this event are present. Otherwise the raw-cookie
                    // lookup below would miss and the event would be dropped with only a trace.
                    processAllBackgroundCommands();
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|parsing json|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    AsyncEventWrapper newAsyncEvent;
                    // AsyncEvent contains all possible AssistCall fields and will be used everywher from now on, ignoring the operation type which is always the same internally
                    if (AsyncEventWrapper.TryParse(json, out newAsyncEvent))
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|json parsed|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), newAsyncEvent));

                        // Not so nice: Relogin needed in error cases
                        var moduleErrorCode = newAsyncEvent.GetModuleErrorCode();
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|is relogin needed|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleErrorCode));
                        // Relogin signal: only checked once at least one login has succeeded and
                        // the event's call result is 0. A module code of "13" or "57" pushes a
                        // failure, and the event is still matched and processed below.
                        if (loginInstitutionCount > 0 && newAsyncEvent.GetCallResult() == 0)
                        {
                            if ("13".Equals(moduleErrorCode) || "57".Equals(moduleErrorCode))
                            {
                                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|loginInstitution FAILED - moduleerrorcode|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), loginInstitutionCount, moduleErrorCode));
                                loginInstitutionFailure.OnNext(new Object());
                            }
                        }

                        var rawAssistAsyncCookie = newAsyncEvent.GetRawAssistAsyncCookie();
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|rawAssistAsyncCookie|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), rawAssistAsyncCookie));
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|lookup synchoCommandResultsByRawAsyncCookie|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), rawAssistAsyncCookie));
                        string asyncCookie;
                        // An event whose raw cookie has no mapping, for example because its call
                        // was cancelled, is discarded here.
                        if (asyncCookieByRawAsyncCookie.TryGetValue(rawAssistAsyncCookie, out asyncCookie))
                        {
                            StateCallCustomfunction_Result stateCallCustomfunctionResult;
                            if (synchoCommandResultsByAsyncCookie.TryGetValue(asyncCookie, out stateCallCustomfunctionResult))
                            {
                                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|lookup succeeded adding event|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult));
                                // The event is stored before processLoginOrganization runs, so a
                                // login call that this event answers finishes and is counted in
                                // the same pass.
                                asyncResults[stateCallCustomfunctionResult.AsyncCookie] = newAsyncEvent;
                                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|lookup call|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult.AsyncCookie));
                                IStateCallCustomfunction_Call theCall;
                                if (synchoCommandsByAsyncCookie.TryGetValue(stateCallCustomfunctionResult.AsyncCookie, out theCall))
                                {
                                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|lookup call|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult.AsyncCookie, theCall));
                                    try
                                    {
                                        // Calls of other types raise no document here.
                                        // StateCallCustomfunctionSynchronous builds and raises its
                                        // own document once its wait ends.
                                        if (theCall is StateCallCustomfunction_Call)
                                        {
                                            // processLoginOrganization may pop and remove the
                                            // entries for this very cookie. The document is built
                                            // from theCall, the first-stage result and the event
                                            // already held in locals, so it is unaffected.
                                            processLoginOrganization();
                                            String dp = buildDpFromStateCallCustomfunctionJsonForRaise((StateCallCustomfunction_Call)theCall, stateCallCustomfunctionResult, newAsyncEvent);
                                            parent.RaiseDpJsonToListeners(dp);
                                            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|Raising DpJson finished|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult, newAsyncEvent.GetCallResult(), dp));
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|Raising DpJson FAILED|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult, newAsyncEvent.GetCallResult(), e));
                                    }
                                }
                                else
                                {
                                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|lookup NOT call|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult.AsyncCookie));
                                }

                                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|calling StateCallCustomfunctionSynchronousDone|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult.AsyncCookie));
                                // Raised whatever the call type and even after a caught exception,
                                // so an Adaptor waiting on this cookie is always woken once the
                                // event has been matched.
                                if (!string.IsNullOrWhiteSpace(stateCallCustomfunctionResult.AsyncCookie) && StateCallCustomfunctionSynchronousDone != null)
                                {
                                    StateCallCustomfunctionSynchronousDone.Invoke(stateCallCustomfunctionResult.AsyncCookie);
                                }
                                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|calling StateCallCustomfunctionSynchronousDone.called|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult.AsyncCookie));
                            }
                            else
                            {
                                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|lookup NOT succeeded adding event|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            }
                        }
                        else
                        {
                            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|lookup async event NOT succeeded |{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                        }
                    }
                    else
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|json NOT parsed|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    }
                }
                finally
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|releasing StateCallCustomfunctionMutex|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    // Released in finally, so an exception cannot leave the mutex owned, which
                    // would make the next ProcessDpJson block.
                    worker.StateCallCustomfunctionMutex.ReleaseMutex();
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ProcessDpJson|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), json));
        }

        /// <summary>
        /// Makes LoginInstitutionDone false and switches off the relogin check in ProcessDpJson
        /// until another login succeeds.
        /// </summary>
        public void ResetLoginCount()
        {
            loginInstitutionCount = 0;
        }

        /// <summary>
        /// Always returns 0. The outcome comes later through PopAsyncResult with the returned
        /// cookie, through the raised document, or through StateCallCustomfunctionSynchronousDone.
        /// </summary>
        public int StateCallCustomfunctionAsync(String plugin, String function, String paramNameJson, out String asyncCookie)
        {
            var call = new StateCallCustomfunction_Call(aquireCookie(), plugin, function, paramNameJson);
            synchoCommandsByAsyncCookie[call.AsyncCookie] = call;
            commandsEnqueue(call);
            asyncCookie = call.AsyncCookie;
            return 0;
        }

        /// <summary>
        /// Sends a call and blocks in a modal wait window until it completes. It returns the call's
        /// result code, -998 when the dialog ends with No, or -999 for any other result except Yes.
        /// It throws OperationCanceledException when the token fires during the final wait. Every
        /// path that returns also raises a document to the parent.
        /// </summary>
        public int StateCallCustomfunctionSynchronous(String plugin, String function, String paramNameJson, out string returnParamJson, Int32 hwndParent = -1, Int32 maxStartTimeout = -1)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+StateCallCustomfunctionSynchronous|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), plugin, function, hwndParent, paramNameJson));

            int stateCallCustomfunctionResultValue;
            // The cookie exists before the call, so the Adaptor is subscribed before anything is
            // queued and a completion cannot be raised before a listener is in place.
            String synchroCookie = aquireCookie();
            using (var synchroRequest = new Adaptor(this, synchroCookie))
            {
                var waitWindow = new VelsaToWaitWindow();
                waitWindow.RegisterEvent(synchroRequest);

                var call = new StateCallCustomfunctionSynchronous_Call(synchroCookie, plugin, function, paramNameJson);
                synchoCommandsByAsyncCookie[call.AsyncCookie] = call;
                commandsEnqueue(call);

                // hwndParent 0 shows the dialog without an owner and disables the show timer. -1
                // shows it without an owner with the timer left on. Any other value is treated as
                // the owner window's handle.
                if (hwndParent == 0)
                {
                    waitWindow.DisableShowTimer();
                }
                DialogResult dlgResult;
                if (hwndParent == -1 || hwndParent == 0)
                {
                    dlgResult = waitWindow.ShowDialog();
                }
                else
                {
                    // NativeWindow.FromHandle returns the NativeWindow already assigned to that
                    // handle in this process, or null. For any other window the raw handle is
                    // wrapped instead.
                    var void_hWndParent = (IWin32Window)System.Windows.Forms.NativeWindow.FromHandle(new IntPtr(hwndParent)) ?? new AuthTest.WindowWrapper(new IntPtr(hwndParent));
                    dlgResult = waitWindow.ShowDialog(void_hWndParent);
                }
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here explicitly.
                waitWindow.Dispose();
                if (dlgResult == DialogResult.Yes)
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|call finished waiting for handle|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    // WaitAny returns the lowest index among signalled handles, so a cancelled
                    // token wins even when the result has also arrived. The adaptor's
                    // ManualResetEvent stays set, so a completion that came while the dialog was
                    // open is not missed.
                    if (WaitHandle.WaitAny(new WaitHandle[] { token.WaitHandle, synchroRequest.WaitHandle }) == 0)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|wait FAILED|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                        throw new OperationCanceledException(String.Format("Přerušelna funkce {0}", function));
                    }
                    returnParamJson = "null";
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|before PopAsyncResult|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    // The pop status is not examined here: a pending or aborted pop leaves a
                    // result of 0 and "null".
                    PopAsyncResult(synchroCookie, out stateCallCustomfunctionResultValue, out returnParamJson);
                }
                else if (dlgResult == DialogResult.No)
                {
                    // Cancelling drops the call's entries, so a reply that arrives later is
                    // ignored.
                    cancelAsync(synchroCookie);
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|call user canceled|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    stateCallCustomfunctionResultValue = -998; // Cancel
                    returnParamJson = "null";
                }
                else
                {
                    cancelAsync(synchroCookie);
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|call terminated|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    stateCallCustomfunctionResultValue = -999; // Terminate
                    returnParamJson = "null";
                }
                if (returnParamJson == null)
                {
                    returnParamJson = "null";
                }
                // Raised for every outcome, including user cancel and terminate, which carry -998
                // or -999 as callResult.
                var dp = buildDpFromStateCallCustomfunctionSynchronousJsonForRaise(call, stateCallCustomfunctionResultValue, returnParamJson);
                parent.RaiseDpJsonToListeners(dp);
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-StateCallCustomfunctionSynchronous|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResultValue));
            return stateCallCustomfunctionResultValue;
        }

        private static string escapeJsonString(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Interlocked.Increment makes concurrent callers get distinct cookies. After int.MaxValue
        /// it wraps to int.MinValue, giving "-2147483648".
        /// </summary>
        private string aquireCookie()
        {
            return Interlocked.Increment(ref asyncCookieCount).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds a document such as
        /// {"operation":"StateCallCustomfunctionAsync","asynccookie":7,"plugin":"p","function":"f","paramNameJson":{...},"callResult":0,"errorMessage":"","returnParamJson":null}.
        /// The cookie is written without quotes, so it appears as a JSON number. paramNameJson and
        /// returnParamJson are inserted as raw JSON text, and only the error message goes through
        /// escapeJsonString.
        /// </summary>
        private String buildDpFromStateCallCustomfunctionJsonForRaise(StateCallCustomfunction_Call p, StateCallCustomfunction_Result stateCallCustomfunctionResult, AsyncEventWrapper asyncEvent)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            builder.Append("\"operation\":\"StateCallCustomfunctionAsync\"");
            builder.Append(",\"asynccookie\":");
            if (!string.IsNullOrWhiteSpace(p.AsyncCookie))
            {
                builder.Append(p.AsyncCookie.ToString());
            }
            builder.Append(",\"plugin\":\"");
            builder.Append(p.Plugin);
            builder.Append("\",\"function\":\"");
            builder.Append(p.Function);
            builder.Append("\",\"paramNameJson\":");
            builder.Append(p.ParamNameJson);
            builder.Append(",\"callResult\":");
            builder.Append(asyncEvent.GetCallResult());
            builder.Append(",\"errorMessage\":\"");
            if (!string.IsNullOrWhiteSpace(asyncEvent.GetErrorMessage()))
            {
                builder.Append(escapeJsonString(asyncEvent.GetErrorMessage()));
            }
            builder.Append("\",\"returnParamJson\":");
            if (!string.IsNullOrWhiteSpace(asyncEvent.GetReturnParamJson()))
            {
                builder.Append(asyncEvent.GetReturnParamJson());
            }
            else
            {
                builder.Append("null");
            }
            builder.Append("}");
            return builder.ToString();
        }

        /// <summary>
        /// Uses the same operation name and layout as the asynchronous builder, so listeners see
        /// one document shape. The errorMessage is always empty here, and the code is formatted
        /// with the invariant culture, for example -998.
        /// </summary>
        private String buildDpFromStateCallCustomfunctionSynchronousJsonForRaise(StateCallCustomfunctionSynchronous_Call p, int callResult, string resultJson)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            builder.Append("\"operation\":\"StateCallCustomfunctionAsync\"");
            builder.Append(",\"asynccookie\":");
            if (!string.IsNullOrWhiteSpace(p.AsyncCookie))
            {
                builder.Append(p.AsyncCookie.ToString());
            }
            builder.Append(",\"plugin\":\"");
            builder.Append(p.Plugin);
            builder.Append("\",\"function\":\"");
            builder.Append(p.Function);
            builder.Append("\",\"paramNameJson\":");
            builder.Append(p.ParamNameJson);
            builder.Append(",\"callResult\":");
            builder.Append(callResult.ToString(CultureInfo.InvariantCulture));
            builder.Append(",\"errorMessage\":\"");
            builder.Append("\",\"returnParamJson\":");
            if (!string.IsNullOrWhiteSpace(resultJson))
            {
                builder.Append(resultJson);
            }
            else
            {
                builder.Append("null");
            }
            builder.Append("}");
            return builder.ToString();
        }

        /// <summary>
        /// Clears every entry for the cookie. The raw-cookie mapping is removed first, because it
        /// can only be found through the stored first-stage result. For an unknown cookie every
        /// removal does nothing.
        /// </summary>
        private void performCancelCommand(string asyncCookie)
        {
            StateCallCustomfunction_Result result;
            if (synchoCommandResultsByAsyncCookie.TryGetValue(asyncCookie, out result))
            {
                if (!string.IsNullOrWhiteSpace(result.RawAsyncCookie))
                {
                    asyncCookieByRawAsyncCookie.Remove(result.RawAsyncCookie);
                }
            }
            synchoCommandResultsByAsyncCookie.Remove(asyncCookie);
            synchoCommandsByAsyncCookie.Remove(asyncCookie);
            asyncResults.Remove(asyncCookie);
        }

        /// <summary>
        /// Outcomes: no registered call gives psAborted. A call without a first-stage result gives
        /// psPending. A nonzero first-stage code gives psFinished without waiting for an event. A
        /// zero code gives psPending until the event is stored, then psFinished with the event's
        /// data.
        /// </summary>
        private PopStatus popAsyncResult(String asyncCookie, out AsyncResult asyncResult)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+PopAsyncResult|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
            PopStatus result;
            IStateCallCustomfunction_Call theCall;
            if (synchoCommandsByAsyncCookie.TryGetValue(asyncCookie, out theCall))
            {
                StateCallCustomfunction_Result stateCallCustomfunctionResult;
                if (synchoCommandResultsByAsyncCookie.TryGetValue(asyncCookie, out stateCallCustomfunctionResult))
                {
                    // A failed first-stage result finishes immediately. Code 3, for example,
                    // yields callResult 3, an empty errorMessage and "null".
                    if (stateCallCustomfunctionResult.CallResult == 0)
                    {
                        AsyncEventWrapper asyncEvent;
                        if (asyncResults.TryGetValue(asyncCookie, out asyncEvent))
                        {
                            asyncResult = new AsyncResult()
                            {
                                callResult = asyncEvent.GetCallResult(),
                                errorMessage = asyncEvent.GetErrorMessage(),
                                jsonResult = asyncEvent.GetReturnParamJson()
                            };
                            // The pop consumes the result: after this a second pop for the same
                            // cookie returns psAborted.
                            performCancelCommand(asyncCookie);
                            result = PopStatus.psFinished;
                        }
                        else
                        {
                            asyncResult = null;
                            result = PopStatus.psPending;
                        }
                    }
                    else
                    {
                        asyncResult = new AsyncResult()
                        {
                            callResult = stateCallCustomfunctionResult.CallResult,
                            errorMessage = "",
                            jsonResult = "null"
                        };
                        performCancelCommand(asyncCookie);
                        result = PopStatus.psFinished;
                    }
                }
                else
                {
                    result = PopStatus.psPending;
                    asyncResult = null;
                }
            }
            else
            {
                asyncResult = null;
                result = PopStatus.psAborted;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-PopAsyncResult|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
            return result;
        }

        private void priorityCommandsEnqueue(ISerializedDpCall command)
        {
            worker.priorityCommandsEnqueue(command);
        }

        /// <summary>
        /// Moves every queued worker result into the shared maps and returns them in dequeue order.
        /// The worker callback inspects their codes, while ProcessDpJson ignores the returned
        /// array.
        /// </summary>
        private StateCallCustomfunction_Result[] processAllBackgroundCommands()
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ProcessDpJson|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            Queue<StateCallCustomfunction_Result> tmpQueue = new Queue<StateCallCustomfunction_Result>();
            StateCallCustomfunction_Result stateCallCustomfunctionResult;
            while (worker.TryPopStateCallCustomfunctionResult(out stateCallCustomfunctionResult))
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|PopStateCallCustomfunctionResult|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), stateCallCustomfunctionResult));
                synchoCommandResultsByAsyncCookie[stateCallCustomfunctionResult.AsyncCookie] = stateCallCustomfunctionResult;
                // A repeated raw cookie overwrites the earlier mapping, so the latest result wins.
                asyncCookieByRawAsyncCookie[stateCallCustomfunctionResult.RawAsyncCookie] = stateCallCustomfunctionResult.AsyncCookie;
                tmpQueue.Enqueue(stateCallCustomfunctionResult);
            }
            return tmpQueue.ToArray();
        }

        /// <summary>
        /// Settles every pending login that can now be popped. Code 0 increments the login count
        /// and any other code pushes a failure. Logins still pending stay in the set for a later
        /// pass. The set is copied with ToArray and removals are deferred, because a HashSet cannot
        /// change while it is being enumerated.
        /// </summary>
        private void processLoginOrganization()
        {
            lock (loginInstitutionsAsyncCookies)
            {
                Queue<String> removeLoginInstitutionsAsyncCookies = new Queue<String>();
                foreach (var loginInstitutionAsyncCookie in loginInstitutionsAsyncCookies.ToArray())
                {
                    int callResult;
                    string resultJson;
                    var resultStatus = PopAsyncResult(loginInstitutionAsyncCookie, out callResult, out resultJson);
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|loginInstitutions pop result|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), loginInstitutionAsyncCookie, callResult, resultJson, resultStatus));
                    if (resultStatus == PopStatus.psFinished)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|Login Institution|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), loginInstitutionAsyncCookie, callResult, resultJson));
                        if (callResult == 0)
                        {
                            loginInstitutionCount++;
                            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|loginInstitution sucessful|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), loginInstitutionCount));
                        }
                        else
                        {
                            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|loginInstitution FAILED|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), loginInstitutionCount));
                            loginInstitutionFailure.OnNext(new Object());
                        }
                        removeLoginInstitutionsAsyncCookies.Enqueue(loginInstitutionAsyncCookie);
                    }
                }
                foreach (var loginInstitutionAsyncCookie in removeLoginInstitutionsAsyncCookies)
                {
                    loginInstitutionsAsyncCookies.Remove(loginInstitutionAsyncCookie);
                }
            }
        }

        /// <summary>
        /// Runs when the worker reports new results. A nonzero code raises the done event at once,
        /// because popAsyncResult already treats such a call as finished without a JSON event. A
        /// synchronous wait for it therefore ends here rather than in ProcessDpJson.
        /// </summary>
        private void Worker_StateCallCustomfunctionResultQueueChanged()
        {
            var results = processAllBackgroundCommands();
            foreach (var result in results)
            {
                if (result.CallResult != 0 && StateCallCustomfunctionSynchronousDone != null)
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|calling StateCallCustomfunctionSynchronousDone async call failed|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result.AsyncCookie, result.CallResult));
                    StateCallCustomfunctionSynchronousDone.Invoke(result.AsyncCookie);
                }
            }
        }

        //Private adapter, glueing synchronous results to asynchronous callbacks
        private class Adaptor : IDisposable, IVelsaToWaitWindowParent
        {
            /// <summary>
            /// Same switch name and default as the outer class, so both classes follow one
            /// configuration entry.
            /// </summary>
            private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(AsyncResultCollection).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(AsyncResultCollection).ToString(), "1");

            private String asyncCookie;
            private AsyncResultCollection asyncResultCollection;
            /// <summary>
            /// Stays signalled once set, so a wait that starts after the completion still returns
            /// immediately.
            /// </summary>
            private ManualResetEvent receivedResult = new ManualResetEvent(false);

            /// <summary>
            /// Subscribes to the collection's done event for its lifetime. Dispose must run to
            /// detach it, which the using block in StateCallCustomfunctionSynchronous guarantees.
            /// </summary>
            public Adaptor(AsyncResultCollection asyncResultCollection, String asyncCookie)
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Adaptor|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
                asyncResultCollection.StateCallCustomfunctionSynchronousDone += asyncResultCollection_StateCallCustomfunctionSynchronousDone;
                this.asyncResultCollection = asyncResultCollection;
                this.asyncCookie = asyncCookie;
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Adaptor|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
            }

            /// <summary>
            /// Parameterless event raised once for each matching completion, for whoever subscribes
            /// to this adaptor.
            /// </summary>
            public event Action StateCallCustomfunctionSynchronousDone;

            public WaitHandle WaitHandle
            {
                get { return receivedResult; }
            }

            /// <summary>
            /// Detaches the handler before disposing the wait event, so completions raised after
            /// this point no longer reach Set.
            /// </summary>
            public void Dispose()
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Dispose|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
                asyncResultCollection.StateCallCustomfunctionSynchronousDone -= asyncResultCollection_StateCallCustomfunctionSynchronousDone;
                receivedResult.Dispose();
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Dispose|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
            }

            /// <summary>
            /// Every Adaptor sees every completion, so only its own cookie counts: an adaptor for
            /// "4" ignores "5". It runs on whichever thread raised the collection's event.
            /// </summary>
            void asyncResultCollection_StateCallCustomfunctionSynchronousDone(String asyncCookie)
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+asyncResultCollection_StateCallCustomfunctionSynchronousDone|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
                if (String.Equals(this.asyncCookie, asyncCookie))
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|SET receivedResult|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
                    receivedResult.Set();
                    if (StateCallCustomfunctionSynchronousDone != null)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|raising event StateCallCustomfunctionSynchronousDone|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
                        StateCallCustomfunctionSynchronousDone.Invoke();
                    }
                }
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-asyncResultCollection_StateCallCustomfunctionSynchronousDone|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), asyncCookie));
            }
        }
    }
}
