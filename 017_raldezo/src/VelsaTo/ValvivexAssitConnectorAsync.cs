/*
 * Exposes a COM-visible connector that turns most host calls into command objects queued on an
 * AsyncResultCollection, returning 0 or a number made locally instead of waiting for the queued
 * work. JSON events arriving through DpJson are classified, complete two one-shot initialization
 * subjects, can trigger a patient scan, and are then handed to the collection and fanned out by
 * late binding to every registered listener, including the BubbleManager registered in the
 * constructor. StartVitaX stores a path and login JSON in a replay subject. The program is
 * launched once the VelsatoInitialized event has arrived, and the organization login runs once
 * VitaxInitialized has, whichever comes first in time. Synchronous custom-function calls pass
 * through a result cache and can copy their JSON result into a caller-supplied XML document, and
 * InitHostShutdown requests a quit, cancels the shared token and can kill processes by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using valvivex.lib;
using valvivex.lib.VelsaTo;
using Dialog.Goblin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace raldezo.VelsaTo
{
    /// <summary>
    /// Derives from MarshalByRefObject so it can be used across remoting boundaries; the
    /// parameterless constructor wires the subscriptions, the queue owner and the bubble manager,
    /// and every member relies on that having run.
    /// </summary>
    [ComVisible(true)]
    [Guid("9668238E-C2C0-41E2-8B2E-44D3665EDAC8")]
    public class ValvivexAssitConnectorAsync : MarshalByRefObject, IDpConnector, IBubbleLogicParent,
        IAsyncResultCollectionParent, IDpAsyncConnector, IDisposable
    {
        /// <summary>
        /// Trace switch named after the lower-cased class name; its default value "1" leaves it
        /// enabled unless configuration says otherwise, and every Trace.WriteLineIf in this class
        /// checks it.
        /// </summary>
        private static BooleanSwitch ssIntf =
            new BooleanSwitch(typeof(ValvivexAssitConnectorAsync).Name.ToLowerInvariant(),
                $"Protokoluje rozhranni {typeof(ValvivexAssitConnectorAsync)}", "1");

        /// <summary>
        /// Completes on the first VelsatoInitialized event; an AsyncSubject emits its value only
        /// after OnCompleted and then also to late subscribers, which makes the launch subscription
        /// independent of call order.
        /// </summary>
        private readonly AsyncSubject<Object> velsatoInitialized = new AsyncSubject<Object>();
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Listener objects keyed by the cookie that EventListenerRegister hands out;
        /// RaiseDpJsonToListeners walks this map for every DpJson event.
        /// </summary>
        private readonly IDictionary<Int32, Object> listeners = new Dictionary<Int32, Object>();
        /// <summary>
        /// Replays every StartVitaxInfo ever set, so a subscriber attached after StartVitaX still
        /// receives it; each further StartVitaX call adds another entry that both subscriptions act
        /// on.
        /// </summary>
        private readonly ReplaySubject<StartVitaxInfo> startVitaxCalled = new ReplaySubject<StartVitaxInfo>();

        /// <summary>
        /// Consulted only by the synchronous custom-function call, with a key that
        /// TryGetCachedResult derives from the function name.
        /// </summary>
        private readonly VitaxCallCache vitaxCallCache = new VitaxCallCache();
        /// <summary>
        /// Completes on the first VitaxInitialized event and gates the organization login the same
        /// way velsatoInitialized gates the launch.
        /// </summary>
        private readonly AsyncSubject<Object> vitaxInitialized = new AsyncSubject<Object>();
        /// <summary>
        /// Owns the command queue and the asynchronous results; every queued call and every DpJson
        /// event passes through it.
        /// </summary>
        private AsyncResultCollection asyncResultCollection;
        /// <summary>
        /// Becomes null once InitHostShutdown or Dispose has disposed it.
        /// </summary>
        private BubbleManager bubbleManager;
        private string bubbleManagerHostSystemVersion;
        /// <summary>
        /// Cookie of the bubble manager's own listener registration; Dispose revokes it again.
        /// </summary>
        private Int32 bubbleManagerRevokeCookie;
        private IDisposable velsatoInitializedSubscription;
        /// <summary>
        /// Next cookie to hand out; the post-increment makes the first registration 0 and the
        /// second 1.
        /// </summary>
        private Int32 lastListenerId;

        /// <summary>
        /// Configured by either Initialize overload, and asked for a scan processor on every scan
        /// event.
        /// </summary>
        private PatientQueryProcessorFactory patientQueryProcessorFactory;
        /// <summary>
        /// Counter behind StateBeginObjectState; it is changed only through Interlocked, so
        /// concurrent calls each get a distinct value.
        /// </summary>
        private volatile Int32 stateObject;
        /// <summary>
        /// Set by Login and copied into every PatientScanQuery; it stays null until Login is
        /// called.
        /// </summary>
        private string userId;
        private IDisposable vitaxInitializedSubscription;
        /// <summary>
        /// Backing field of the startVitaxInfo property; assign it through the property so the
        /// replay subject is notified.
        /// </summary>
        private StartVitaxInfo _startVitaxInfo;

        public ValvivexAssitConnectorAsync()
        {
            // Optional file trace: when the DorrilinLog app setting holds a path, trace output is
            // appended to that file, opened with shared read/write access so other processes can
            // still read and write it.
            string dorrilinLog = System.Configuration.ConfigurationManager.AppSettings["DorrilinLog"];
            if (dorrilinLog != null)
            {
                // Any failure to open the log file is swallowed, so a bad path never prevents the
                // connector from being created.
                try
                {
                    // Trace.Listeners is shared by all instances, so this check by name keeps a
                    // second connector from adding another listener and writing every line twice.
                    if (Trace.Listeners["dorrilin"] == null)
                    {
                        StreamWriter w = new StreamWriter(new FileStream(dorrilinLog, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                        // AutoFlush pushes each trace line to the file at once instead of holding
                        // it in the writer's buffer.
                        w.AutoFlush = true;
                        Trace.Listeners.Add(new TextWriterTraceListener(w, "dorrilin"));
                    }
                }
                catch
                {
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+ValvivexAssitConnector|{DateTime.Now:o}");

            // Created before the subscriptions below, which call into it; it receives cts.Token,
            // which InitHostShutdown later cancels.
            asyncResultCollection = new AsyncResultCollection(this, cts.Token);

            // SelectMany subscribes to the replay subject only after velsatoInitialized has
            // emitted, so the program is launched for every stored StartVitaxInfo once
            // VelsatoInitialized has come in, in either order. Example: StartVitaX at t=1 and the
            // event at t=5 launch at t=5; the event at t=1 and StartVitaX at t=5 also launch at
            // t=5.
            velsatoInitializedSubscription =
                velsatoInitialized
                    .SelectMany(startVitaxCalled)
                    .Where(startInfo => startInfo != null)
                    .Subscribe(startInfo =>
                    {
                        Trace.WriteLine($"StartVitax:startInfo:{startInfo.VitaxPath}");
                        // Disposing the Process object only releases the handle; the launched
                        // program keeps running.
                        Process p = new Process();
                        p.StartInfo = new ProcessStartInfo(startInfo.VitaxPath);
                        p.Start();
                        p.Dispose();
                    });

            asyncResultCollection
                .LoginInstitutionFailure
                .Buffer(TimeSpan.FromMinutes(1))
                .Where(l => l.Count > 0)
                .Select(dummy => new object());

            // Same pattern as the launch: once VitaxInitialized has arrived, the organization
            // login runs with each stored login JSON, whether StartVitaX came earlier or later.
            vitaxInitializedSubscription =
                vitaxInitialized.SelectMany(startVitaxCalled)
                    .Where(startInfo => startInfo != null)
                    .Subscribe(startInfo =>
                    {
                        asyncResultCollection.PerformLoginOrganization(startInfo.LoginJson);
                        // The trace reads VxInstitutionUid, which parses LoginJson again just to
                        // pick out that value.
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|+PerformLoginOrganization|{DateTime.Now:o}|{startInfo.VxInstitutionUid}");
                    });

            patientQueryProcessorFactory = new PatientQueryProcessorFactory();
            bubbleManager = new BubbleManager(this);
            // The bubble manager is registered as an ordinary listener, so it receives every
            // DpJson event through RaiseDpJsonToListeners; being the first registration, it gets
            // cookie 0.
            bubbleManagerRevokeCookie = EventListenerRegister(bubbleManager);
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-ValvivexAssitConnector|{DateTime.Now:o}");
        }

        /// <summary>
        /// Null until InitSetDbPath finds the host-system executable under its binary path.
        /// </summary>
        public string BubbleManagerHostSystemVersion => bubbleManagerHostSystemVersion;

        /// <summary>
        /// Reads the backing field once into a local so the null check and the read see the same
        /// object; returns null when StartVitaX was never called or the login JSON has no
        /// vxInstitutionUid.
        /// </summary>
        public string VxInstitutionUid
        {
            get
            {
                string vxInstitutionUid = null;
                StartVitaxInfo startVitaxInfoC = startVitaxInfo;
                if (startVitaxInfoC != null)
                {
                    vxInstitutionUid = startVitaxInfoC.VxInstitutionUid;
                }

                return vxInstitutionUid;
            }
        }

        /// <summary>
        /// Setting this is the only way a StartVitaxInfo reaches the subscriptions. The field is
        /// stored first and the value is then pushed into the replay subject, which runs the launch
        /// or login synchronously on the caller's thread when the matching initialized event has
        /// already arrived.
        /// </summary>
        private StartVitaxInfo startVitaxInfo
        {
            get { return _startVitaxInfo; }
            set
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|+startVitaxInfo.set|{DateTime.Now:o}|{value}");

                _startVitaxInfo = value;
                startVitaxCalled.OnNext(value);

                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|-startVitaxInfo.set|{DateTime.Now:o}|{value}");
            }
        }

        private CancellationToken token => cts.Token;

        /// <summary>
        /// Like every Build* member, this only queues a command and returns 0 at once; the effect
        /// happens later on the collection's worker.
        /// </summary>
        [DispId(25)]
        public Int32 BuildClear([In] String collectionName)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+BuildClear|{DateTime.Now:o}");

            asyncResultCollection.commandsEnqueue(new BuildClear_Call {collectionName = collectionName});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-BuildClear|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(26)]
        public Int32 BuildClearAll()
        {
            asyncResultCollection.commandsEnqueue(new BuildClearAll_Call());
            return 0;
        }

        /// <summary>
        /// Returns the empty string set here; the result of the queued BuildGet_Call is not routed
        /// into this return value.
        /// </summary>
        [DispId(24)]
        public String BuildGet([In] String collectionName)
        {
            String json = "";
            asyncResultCollection.commandsEnqueue(new BuildGet_Call {collectionName = collectionName});
            return json;
        }

        [DispId(23)]
        public Int32 BuildListAddItem([In] String collectionName, [In] String item)
        {
            asyncResultCollection.commandsEnqueue(
                new BuildListAddItem_Call {collectionName = collectionName, item = item});
            return 0;
        }

        [DispId(22)]
        public Int32 BuildListBegin([In] String collectionName)
        {
            asyncResultCollection.commandsEnqueue(new BuildListBegin_Call {collectionName = collectionName});
            return 0;
        }

        /// <summary>
        /// Takes exactly 25 column values, p0 to p24, and copies them unchanged into the queued
        /// call; no value is checked here, so null passes through as well.
        /// </summary>
        [DispId(21)]
        public Int32 BuildTableAddRow([In] String collectionName, [In] String p0, [In] String p1, [In] String p2,
            [In] String p3, [In] String p4, [In] String p5, [In] String p6, [In] String p7, [In] String p8,
            [In] String p9, [In] String p10, [In] String p11, [In] String p12, [In] String p13, [In] String p14,
            [In] String p15, [In] String p16, [In] String p17, [In] String p18, [In] String p19, [In] String p20,
            [In] String p21, [In] String p22, [In] String p23, [In] String p24)
        {
            asyncResultCollection.commandsEnqueue(new BuildTableAddRow_Call
            {
                collectionName = collectionName,
                p0 = p0, p1 = p1, p2 = p2, p3 = p3, p4 = p4, p5 = p5, p6 = p6, p7 = p7, p8 = p8, p9 = p9, p10 = p10,
                p11 = p11, p12 = p12, p13 = p13, p14 = p14, p15 = p15, p16 = p16, p17 = p17, p18 = p18, p19 = p19,
                p20 = p20, p21 = p21, p22 = p22, p23 = p23, p24 = p24
            });
            return 0;
        }

        [DispId(20)]
        public Int32 BuildTableBegin([In] String collectionName, [In] Int32 columnRow)
        {
            asyncResultCollection.commandsEnqueue(new BuildTableBegin_Call
            {
                collectionName = collectionName, columnRow = columnRow
            });
            return 0;
        }

        /// <summary>
        /// Delegates to the collection with a cookie as handed out by StateCallCustomfunctionAsync;
        /// the boolean comes straight from cancelAsync.
        /// </summary>
        [DispId(32)]
        public bool CancelAsync([In] string asyncCookie)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+CancelAsync|{DateTime.Now:o}|{asyncCookie}");

            var result = asyncResultCollection.cancelAsync(asyncCookie);

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-CancelAsync|{DateTime.Now:o}|{asyncCookie}");

            return result;
        }

        /// <summary>
        /// Teardown releases the bubble manager first, then the collection, and the two
        /// subscriptions last; each null check lets a second call, or an earlier InitHostShutdown,
        /// pass without disposing anything twice.
        /// </summary>
        public void Dispose()
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+Dispose|{DateTime.Now:o}");

            // Revoking before disposing ensures that a DpJson event arriving during teardown is
            // not forwarded to an already disposed bubble manager.
            EventListenerRevoke(bubbleManagerRevokeCookie);
            
            if (bubbleManager != null)
            {
                bubbleManager.Dispose();
                bubbleManager = null;
            }
            
            asyncResultCollection.Dispose();
            
            if (vitaxInitializedSubscription != null)
            {
                vitaxInitializedSubscription.Dispose();
                vitaxInitializedSubscription = null;
            }

            if (velsatoInitializedSubscription != null)
            {
                velsatoInitializedSubscription.Dispose();
                velsatoInitializedSubscription = null;
            }

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-Dispose|{DateTime.Now:o}");
        }

        /// <summary>
        /// Only the first matching classification runs its branch, tested in the order shown.
        /// Whatever the kind, the JSON is afterwards passed to the collection and to every
        /// listener, so scan and initialization events reach them too.
        /// </summary>
        [DispId(999)]
        public void DpJson(String json)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+raldezo.ComStarter.DpJson|{DateTime.Now:o}|{json}");
            
            if (VelsatoEventAnalyzer.IsVelsatoInitialized(json))
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|VelsatoInitialized|{DateTime.Now:o}");

                // OnCompleted is what makes the AsyncSubject emit; later VelsatoInitialized events
                // find the subject already completed and change nothing, so the launch
                // subscription is armed once.
                velsatoInitialized.OnNext(new Object());
                velsatoInitialized.OnCompleted();
            }
            else if (VelsatoEventAnalyzer.IsScanPatient(json))
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|ScanPatient|{DateTime.Now:o}");
                // The scan runs synchronously on this thread before the event is forwarded below;
                // its outcome is queued, not returned.
                PerformScan(json);
            }
            else if (VelsatoEventAnalyzer.IsVitaxInitialized(json))
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|VitaxInitialized|{DateTime.Now:o}");
                vitaxInitialized.OnNext(new object());
                vitaxInitialized.OnCompleted();
            }
            else if (VelsatoEventAnalyzer.IsVitaxClosed(json))
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|VitaxClosed|{DateTime.Now:o}");
                // Only the collection's login counter is reset; both initialized subjects stay
                // completed, so the launch and login subscriptions act again only when a new
                // StartVitaX pushes another entry.
                asyncResultCollection.ResetLoginCount();
            }

            asyncResultCollection.ProcessDpJson(json);
            RaiseDpJsonToListeners(json);
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-raldezo.ComStarter.DpJson|{DateTime.Now:o}");
        }

        /// <summary>
        /// Accepts any object, which is later called by late binding, first by DISPID 999 and then
        /// by a method named DpJson. The same object registered twice gets two cookies and receives
        /// each event twice.
        /// </summary>
        [DispId(35)]
        public Int32 EventListenerRegister([In] Object listener)
        {
            var id = lastListenerId++;
            listeners.Add(id, listener);
            return id;
        }

        /// <summary>
        /// Returns false for an unknown or already revoked cookie, following Dictionary.Remove.
        /// </summary>
        [DispId(36)]
        public Boolean EventListenerRevoke([In] Int32 cookie)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_EventListenerRevoke|{DateTime.Now:o}|{cookie}");
            
            var result = listeners.Remove(cookie);

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_EventListenerRevoke|{DateTime.Now:o}|{result}");

            return result;
        }

        /// <summary>
        /// Queued like the other Init* calls; the host's initialization steps reach the worker as
        /// separate commands.
        /// </summary>
        [DispId(13)]
        public Int32 InitDone()
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+InitDone|{DateTime.Now:o}|");

            asyncResultCollection.commandsEnqueue(new InitDone_Call());
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-InitDone|{DateTime.Now:o}|{result}");

            return result;
        }

        // IDpAsyncConnector members the worker thread already serves (DInitEnterMsgLoop_Call, dpinternalSetFlags_Call).
        public void DInitEnterMsgLoop()
        {
            asyncResultCollection.commandsEnqueue(new DInitEnterMsgLoop_Call());
        }

        public Int32 dpinternalSetFlags(Int32 flags, Int32 qtConnectionType)
        {
            asyncResultCollection.commandsEnqueue(new dpinternalSetFlags_Call());
            return 0;
        }

        /// <summary>
        /// Shutdown sequence: if StartVitaX gave a path to an existing file, the bubble manager is
        /// disposed and that program is started again with -quit. The collection is then shut down
        /// and the shared token cancelled, and only afterwards does the method wait for the quit
        /// process. An optional forced kill follows. The method returns 0, and failures in the
        /// process steps are logged rather than thrown.
        /// </summary>
        [DispId(14)]
        public Int32 InitHostShutdown()
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+InitHostShutdown|{DateTime.Now:o}|");

            Process shutDownVitaxProcess = null;
            if (startVitaxInfo != null && !string.IsNullOrWhiteSpace(startVitaxInfo.VitaxPath))
            {
                // A missing file skips the quit request entirely, so no wait follows either.
                if (File.Exists(startVitaxInfo.VitaxPath))
                {
                    try
                    {
                        if (bubbleManager != null)
                        {
                            Trace.WriteLineIf(ssIntf.Enabled,
                                $"[{ssIntf.DisplayName}]|shutting down bubbleManager|{DateTime.Now:o}");

                            bubbleManager.Dispose();
                            bubbleManager = null;
                        }
                        
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|shutting down vitax|{DateTime.Now:o}|{startVitaxInfo.VitaxPath}");
                        Process p = new Process();
                        // The quit request is a second launch of the same executable with the
                        // -quit argument; the handle is kept so its exit can be awaited below.
                        p.StartInfo = new ProcessStartInfo(startVitaxInfo.VitaxPath, "-quit");
                        p.Start();
                        shutDownVitaxProcess = p;
                    }
                    catch (Exception ex)
                    {
                        ValvivexContainer.LogException(ex, "failure during vitax shutdown", new StackTrace(true));
                    }
                }
            }

            // The collection is shut down after the quit request has started, so the program may
            // already be ending while queued work is being stopped.
            asyncResultCollection.InitHostShutdown();
            // The token shared with the collection is cancelled before the wait, so its work is
            // told to stop even if the quit process hangs for the whole timeout.
            cts.Cancel();
            try
            {
                if (shutDownVitaxProcess != null)
                {
                    if (shutDownVitaxProcess.HasExited)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|shutDownVitaxProcess.HasExited|{DateTime.Now:o}|{shutDownVitaxProcess.ExitCode}");
                    }
                    else
                    {
                        // Waits at most 3000 ms; a timeout is only traced and the shutdown carries
                        // on.
                        if (shutDownVitaxProcess.WaitForExit(3000))
                        {
                            Trace.WriteLineIf(ssIntf.Enabled,
                                $"[{ssIntf.DisplayName}]|shutDownVitaxProcess.WaitForExit sucessful|{DateTime.Now:o}|{shutDownVitaxProcess.ExitCode}");
                        }
                        else
                        {
                            Trace.WriteLineIf(ssIntf.Enabled,
                                $"[{ssIntf.DisplayName}]|shutDownVitaxProcess.WaitForExit NOT sucessful|{DateTime.Now:o}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ValvivexContainer.LogException(ex, "wait for vitax shutdown result", new StackTrace(true));
            }
            // Releases only the quit process handle; the null-conditional covers the cases where
            // no quit was requested or Start threw before the handle was kept.
            shutDownVitaxProcess?.Dispose();

            // Forced killing runs only when the cgmaforceshutdown setting is exactly the string 1;
            // a missing setting yields null, which does not match.
            string forceShutdown = System.Configuration.ConfigurationManager.AppSettings["cgmaforceshutdown"];
            if (("1".Equals(forceShutdown)))
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|assistforceshutdown set, force kill will be perfomed|{DateTime.Now:o}");

                // Each name is looked up on its own, and GetProcessesByName matches names without
                // an extension; a failure for one name is logged and the next name is still
                // processed.
                foreach (string pn in new string[] {"vita-X", "wkflbu32", "wkflsr32"})
                {
                    try
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|looking for process|{DateTime.Now:o}|{pn}");

                        Process[] processes = Process.GetProcessesByName(pn);
                        if (processes != null && processes.Length > 0)
                        {
                            Trace.WriteLineIf(ssIntf.Enabled,
                                $"[{ssIntf.DisplayName}]|processes found|{DateTime.Now:o}|{pn}|{processes.Length}");
                            // Every process with a matching name is killed, not only one this
                            // connector started; each Process object is disposed in finally even
                            // when Kill throws.
                            foreach (Process pnp in processes)
                            {
                                try
                                {
                                    Trace.WriteLineIf(ssIntf.Enabled,
                                        $"[{ssIntf.DisplayName}]|before process kill|{DateTime.Now:o}|{pn}|{pnp.Id}");

                                    pnp.Kill();

                                    Trace.WriteLineIf(ssIntf.Enabled,
                                        $"[{ssIntf.DisplayName}]|after process kill|{DateTime.Now:o}|{pn}|{pnp.Id}");
                                }
                                catch (Exception exkill)
                                {
                                    ValvivexContainer.LogException(exkill,
                                        $"kill of velsato/vitax process {pn}|{pnp.Id}", new StackTrace(true));
                                }
                                finally
                                {
                                    pnp.Dispose();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ValvivexContainer.LogException(ex, $"termination of velsato/vitax process {pn}",
                            new StackTrace(true));
                    }
                }
            }

            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-InitHostShutdown|{DateTime.Now:o}|");

            return result;
        }

        /// <summary>
        /// Managed-only overload hidden from COM; the element, null included, goes straight to the
        /// factory that PerformScan later asks for a processor.
        /// </summary>
        [ComVisible(false)]
        public void Initialize(XmlElement initializeElement)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+Initialize|{DateTime.Now:o}|{(initializeElement != null ? initializeElement.OuterXml : "")}");

            patientQueryProcessorFactory.Initialize(initializeElement);

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-Initialize|{DateTime.Now:o}|{(initializeElement != null ? initializeElement.OuterXml : "")}");
        }

        /// <summary>
        /// COM overload: wraps the caller's IStream, parses it into an XmlDocument and hands the
        /// root element to the same factory. A document that fails to load never reaches the
        /// factory; any failure is reported through FailException, traced and rethrown to the
        /// caller.
        /// </summary>
        [ComVisible(true)]
        public void Initialize(System.Runtime.InteropServices.ComTypes.IStream initializeDoc)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|+Initialize (COM)|{DateTime.Now:o}");

                using (var stream = new StreamAdaptor(initializeDoc))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null; //disable DTD parsing
                    doc.Load(stream);

                    patientQueryProcessorFactory.Initialize(doc.DocumentElement);
                }
            }
            catch (Exception ex)
            {
                ValvivexContainer.FailException(ex, "App_DispatcherUnhandledException", new StackTrace(true), null);
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|-Initialize (COM).EX|{DateTime.Now:o}|{ex}");
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-Initialize (COM)|{DateTime.Now:o}");
        }

        public override object InitializeLifetimeService()
        {
            // tady mame nekonecny zivot, to je fix pro Remoting.
            return null;
        }

        /// <summary>
        /// The host-system version is resolved synchronously from binaryPath before the command is
        /// queued. If that throws, for example when Path.Combine gets a null path, the exception is
        /// traced and rethrown and nothing is queued.
        /// </summary>
        [DispId(4)]
        public Int32 InitSetDbPath([In] String binaryPath, [In] String globalFixPath, [In] String globalVariablePath,
            [In] String localPath, [In] String dllName = "0", [In] Int32 ver = 0)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_InitSetDbPath|{DateTime.Now:o}|{binaryPath}|{globalFixPath}|{globalVariablePath}|{localPath}|{dllName}|{ver}");

            Int32 result = 0;
            try
            {
                ResolveBubbleManagerHostSystemVersion(binaryPath);

                asyncResultCollection.commandsEnqueue(new InitSetDbPath_Call
                {
                    binaryPath = binaryPath, globalFixPath = globalFixPath,
                    globalVariablePath = globalVariablePath,
                    localPath = localPath, dllName = dllName, ver = ver
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|-get_InitSetDbPath FAILED|{DateTime.Now:o}|{ex}");
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_InitSetDbPath|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(28)]
        public Int32 InitSetFlags([In] Int32 flags)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_InitSetFlags|{DateTime.Now:o}|{flags}");

            asyncResultCollection.commandsEnqueue(new InitSetFlags_Call {flags = flags});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_InitSetFlags|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(11)]
        public Int32 InitSetHostAPI()
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+InitSetHostAPI|{DateTime.Now:o}|");

            asyncResultCollection.commandsEnqueue(new InitSetHostAPI_Call());
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-InitSetHostAPI|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(5)]
        public Int32 InitSetHostinformation([In] String key, [In] String Value)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_InitSetHostinformation|{DateTime.Now:o}|{key}|{Value}");

            asyncResultCollection.commandsEnqueue(new InitSetHostinformation_Call {key = key, value = Value});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_InitSetHostinformation|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(9)]
        public Int32 InitSetObjectstateFlags([In] String objectName, [In] Int32 flags)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_InitSetObjectstateFlags|{DateTime.Now:o}|{objectName}|{flags}");

            asyncResultCollection.commandsEnqueue(new InitSetObjectstateFlags_Call
            {
                objectName = objectName, flags = flags
            });
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_InitSetObjectstateFlags|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(10)]
        public Int32 InitSetObjectstatePropertyFlags([In] String objectName, [In] String property,
            [In] Int32 flags)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_InitSetObjectstatePropertyFlags|{DateTime.Now:o}|{objectName}|{flags}");

            asyncResultCollection.commandsEnqueue(new InitSetObjectstatePropertyFlags_Call
            {
                objectName = objectName, property = property, flags = flags
            });
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_InitSetObjectstatePropertyFlags|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(6)]
        public Int32 InitSetSupportedHostactionObjects([In] String objectName)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_InitSetSupportedHostactionObjects|{DateTime.Now:o}|{objectName}");

            asyncResultCollection.commandsEnqueue(new InitSetSupportedHostactionObjects_Call {objectName = objectName});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_InitSetSupportedHostactionObjects|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(7)]
        public Int32 InitSetSupportedHostactionObjectState([In] String objectName, [In] String stateName)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_InitSetSupportedHostactionObjects|{DateTime.Now:o}|{objectName}");

            asyncResultCollection.commandsEnqueue(new InitSetSupportedHostactionObjectState_Call
                {objectName = objectName, stateName = stateName});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_InitSetSupportedHostactionObjects|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(8)]
        public Int32 InitSetSupportedHostactionProperty([In] String objectName, [In] String property)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_InitSetSupportedHostactionProperty|{DateTime.Now:o}|{objectName}|{property}");

            asyncResultCollection.commandsEnqueue(new InitSetSupportedHostactionProperty_Call
                {objectName = objectName, property = property});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_InitSetSupportedHostactionProperty|{DateTime.Now:o}|{result}");

            return result;
        }

        /// <summary>
        /// Reports the collection's LoginInstitutionDone flag as it stands at this moment; nothing
        /// is sent to the external program.
        /// </summary>
        [DispId(37)]
        public bool IsVitaXConnected()
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_IsVitaXConnected|{DateTime.Now:o}|");

            bool result = asyncResultCollection.LoginInstitutionDone;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_IsVitaXConnected|{DateTime.Now:o}|{result}");

            return result;
        }

        /// <summary>
        /// Only stores the id; PerformScan reads the field each time it builds a query, so the id
        /// applies to scans handled after this call.
        /// </summary>
        public void Login(string userId)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+Login|{DateTime.Now:o}|{userId}");

            this.userId = userId;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-Login|{DateTime.Now:o}|{userId}");
        }

        /// <summary>
        /// Any status other than psFinished overwrites the outputs with 0 and the JSON literal
        /// null, so the caller never sees a partial result; these same values are converted into
        /// the optional xml target. The enum status is returned as its integer value.
        /// </summary>
        [DispId(33)]
        public Int32 PopAsyncResult([In] String asyncCookie, out Int32 callResult, out String jsonResult,
            [In] object xml = null)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+PopAsyncResult|{DateTime.Now:o}|{asyncCookie}|{xml}");

            var popStatus = asyncResultCollection.PopAsyncResult(asyncCookie, out callResult, out jsonResult);
            if (popStatus != PopStatus.psFinished)
            {
                callResult = 0;
                jsonResult = "null";
            }

            convertCallResultToXml(xml, jsonResult, callResult);

            var result = popStatus;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-PopAsyncResult|{DateTime.Now:o}|{result}");

            return (int) result;
        }

        /// <summary>
        /// Each listener is first invoked through IDispatch by DISPID 999, which suits COM objects.
        /// A MissingMethodException, as raised for managed objects without that dispatch id,
        /// triggers a second attempt with the method name DpJson. Failures of either attempt are
        /// traced and the loop moves on, so one failing listener does not stop delivery to the
        /// rest.
        /// </summary>
        public void RaiseDpJsonToListeners(String json)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+RaiseDpJsonToListeners|{DateTime.Now:o}|{json}");

            foreach (KeyValuePair<Int32, Object> pair in listeners)
            {
                try
                {
                    Trace.WriteLineIf(ssIntf.Enabled,
                        $"[{ssIntf.DisplayName}]|calling listener|{DateTime.Now:o}|{pair.Key}");

                    var o = pair.Value;
                    // The bracketed name is the InvokeMember syntax for calling a COM member by
                    // its dispatch id instead of by name.
                    o.GetType().InvokeMember("[DispID=999]", BindingFlags.InvokeMethod, null, o, new Object[] {json});

                    Trace.WriteLineIf(ssIntf.Enabled,
                        $"[{ssIntf.DisplayName}]|calling listener succeeded|{DateTime.Now:o}|{pair.Key}");
                }
                catch (MissingMethodException)
                {
                    try
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|calling .net listener - DpJson|{DateTime.Now:o}|{pair.Key}");

                        var valvivexListener = pair.Value;
                        valvivexListener.GetType().InvokeMember("DpJson", BindingFlags.InvokeMethod, null, valvivexListener,
                            new Object[] {json});

                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|calling .net listener succeeded|{DateTime.Now:o}|{pair.Key}");
                    }
                    catch (Exception exNet)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|calling .net listener FAILED|{DateTime.Now:o}|{pair.Key}");
                        Trace.WriteLine(exNet.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(ssIntf.Enabled,
                        $"[{ssIntf.DisplayName}]|calling listener FAILED|{DateTime.Now:o}|{pair.Key}");
                    Trace.WriteLine(ex.ToString());
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-RaiseDpJsonToListeners|{DateTime.Now:o}|{json}");
        }

        /// <summary>
        /// Passes the arguments straight to the bubble manager and returns whatever StartBubble
        /// reports.
        /// </summary>
        public Int32 ShowBubble(String id, Int32 timeout, String title, String skin, String content, String url)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+ShowBubble|{DateTime.Now:o}|{id}|{timeout}|{title}|{skin}|{content}|{url}");

            var result = bubbleManager.StartBubble(id, timeout, title, skin, content, url);

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-ShowBubble|{DateTime.Now:o}|{result}");

            return result;
        }

        /// <summary>
        /// Returns 0 immediately. The launch and login follow through the replay subject, right
        /// away on this thread if the matching initialized event has already come, or later when it
        /// does. Login text that is not valid JSON makes the StartVitaxInfo constructor throw, so
        /// nothing is stored or pushed.
        /// </summary>
        [DispId(30)]
        public Int32 StartVitaX([In] String vitaxPath, [In] String loginJson = "")
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+get_StartVitaX|{DateTime.Now:o}|{vitaxPath}");
            
            startVitaxInfo = new StartVitaxInfo(vitaxPath, loginJson);

            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-get_StartVitaX|{DateTime.Now:o}|{result}");

            return result;
        }

        /// <summary>
        /// The state number is created here rather than by the worker: Interlocked.Increment
        /// returns 1 for the first call, 2 for the next, and so on. The same number travels in the
        /// queued call as VirtualState, so the host holds it before the command runs.
        /// </summary>
        [DispId(15)]
        public Int32 StateBeginObjectState([In] String objectName, [In] String objectId, [In] String stateName,
            [In] Int32 actionId)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateBeginObjectState|{DateTime.Now:o}|{objectName}|{objectId}|{stateName}|{actionId}");

            var result = Interlocked.Increment(ref stateObject);

            asyncResultCollection.commandsEnqueue(new StateBeginObjectState_Call
            {
                objectName = objectName, objectId = objectId, stateName = stateName, actionId = actionId,
                VirtualState = result
            });

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateBeginObjectState|{DateTime.Now:o}|{result}");

            return result;
        }

        /// <summary>
        /// Runs the asynchronous variant and discards its cookie, so the caller gets only the start
        /// result and cannot pop or cancel this call afterwards.
        /// </summary>
        [DispId(48)]
        public Int32 StateCallCustomfunction([In] String plugin, [In] String function, [In] String paramNameJson)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateCallCustomfunction|{DateTime.Now:o}|{plugin}|{function}|{paramNameJson}");

            String asyncCookie;

            Int32 result = asyncResultCollection.StateCallCustomfunctionAsync(plugin, function, paramNameJson,
                out asyncCookie);

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateCallCustomfunction|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(31)]
        public Int32 StateCallCustomfunctionAsync([In] String plugin, [In] String function, [In] String paramNameJson,
            out String asyncCookie)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateCallCustomfunctionAsync|{DateTime.Now:o}|{plugin}|{function}|{paramNameJson}");

            Int32 result = asyncResultCollection.StateCallCustomfunctionAsync(plugin, function, paramNameJson,
                out asyncCookie);

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateCallCustomfunctionAsync|{DateTime.Now:o}|{result}|{asyncCookie}");

            return result;
        }

        /// <summary>
        /// Overload for managed callers; it passes -1 for the parent window and the start timeout,
        /// and null for the xml target.
        /// </summary>
        public Int32 StateCallCustomfunctionSynchronous([In] String plugin, [In] String function,
            [In] String paramNameJson,
            out String returnParamJson)
        {
            return StateCallCustomfunctionSynchronous(plugin, function, paramNameJson, out returnParamJson, -1, null, -1);
        }

        /// <summary>
        /// A cached result for the function is returned without calling the collection; on a miss
        /// the synchronous call runs and its result is stored under the key the lookup produced.
        /// Any exception becomes result -999 with the JSON null, which is also written to the xml
        /// target, so the caller gets a value instead of an error.
        /// </summary>
        [DispId(29)]
        public Int32 StateCallCustomfunctionSynchronous([In] String plugin, [In] String function,
            [In] String paramNameJson,
            out String returnParamJson, [In] Int32 hwndParent = -1, [In] object xml = null,
            [In] Int32 maxStartTimeout = -1)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateCallCustomfunctionSynchronous|{DateTime.Now:o}|{plugin}|{function}|{paramNameJson}|{hwndParent}");

            Int32 result;
            try
            {
                string cacheKey;
                // cacheKey is an out value of the lookup, so it is set even on a miss and is
                // passed unchanged to SetCachedResult.
                if (!vitaxCallCache.TryGetCachedResult(function, out result, out returnParamJson, out cacheKey))
                {
                    result = asyncResultCollection.StateCallCustomfunctionSynchronous(plugin, function,
                        paramNameJson, out returnParamJson, hwndParent, maxStartTimeout);
                    vitaxCallCache.SetCachedResult(function, result, returnParamJson, cacheKey);
                }
                
                convertCallResultToXml(xml, returnParamJson, result);
            }
            catch (Exception ex)
            {
                ValvivexContainer.FailException(ex, "StateCallCustomfunctionSynchronous", new StackTrace(true));
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|call failed|{DateTime.Now:o}");
                result = -999;
                returnParamJson = "null";
                convertCallResultToXml(xml, returnParamJson, result);
            }

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateCallCustomfunctionSynchronous|{DateTime.Now:o}|{result}|{returnParamJson}");

            return result;
        }

        /// <summary>
        /// Queues up to seven inputs and returns 0. The seven outputs must be assigned before
        /// returning and are all set to empty strings here, whatever the queued call later
        /// produces.
        /// </summary>
        [DispId(19)]
        public Int32 StateCallPluginFunction([In] String plugin, [In] String function, [In] bool synchronous,
            [In] String p0, [In] String p1, [In] String p2, [In] String p3, [In] String p4, [In] String p5,
            [In] String p6, out String o0, out String o1, out String o2, out String o3, out String o4, out String o5,
            out String o6)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateCallPluginFunction|{DateTime.Now:o}|{plugin}|{function}|{synchronous}");

            asyncResultCollection.commandsEnqueue(new StateCallPluginFunction_Call
            {
                plugin = plugin, function = function, synchronous = synchronous,
                p0 = p0, p1 = p1, p2 = p2, p3 = p3, p4 = p4, p5 = p5,
                p6 = p6
            });
            Int32 result = 0;
            o0 = "";
            o1 = "";
            o2 = "";
            o3 = "";
            o4 = "";
            o5 = "";
            o6 = "";

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateCallPluginFunction|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(18)]
        public Int32 StateCommitObjectState([In] Int32 stateId)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateCommitObjectState|{DateTime.Now:o}|{stateId}");

            asyncResultCollection.commandsEnqueue(new StateCommitObjectState_Call {stateId = stateId});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateCommitObjectState|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(34)]
        public Int32 StateCommitObjectStateAsJson([In] String json)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateCommitObjectStateAsJson|{DateTime.Now:o}|{json}");

            asyncResultCollection.commandsEnqueue(new StateCommitObjectStateAsJson_Call {json = json});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateCommitObjectStateAsJson|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(17)]
        public Int32 StateSetObjectProperty([In] Int32 stateId, [In] String property, [In] String Value)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateSetObjectProperty|{DateTime.Now:o}|{stateId}");

            asyncResultCollection.commandsEnqueue(new StateSetObjectProperty_Call
                {stateId = stateId, property = property, value = Value});
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateSetObjectProperty|{DateTime.Now:o}|{result}");

            return result;
        }

        [DispId(16)]
        public Int32 StateSetParentObject([In] Int32 stateId, [In] String parentObjectName,
            [In] String parentObjectId)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+StateSetParentObject|{DateTime.Now:o}|{stateId}");

            asyncResultCollection.commandsEnqueue(new StateSetParentObject_Call
            {
                stateId = stateId, parentObjectName = parentObjectName, parentObjectId = parentObjectId
            });
            Int32 result = 0;

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-StateSetParentObject|{DateTime.Now:o}|{result}");

            return result;
        }
        
        /// <summary>
        /// The JSON and the result code are converted to an XmlDocument and serialized to bytes
        /// once. Only an MSXML DOMDocument target is filled, by loading those bytes; if that load
        /// fails, the parse error is traced and, when the same object also implements IStream, the
        /// bytes are written to that stream and committed instead. A null or other xml argument
        /// receives nothing, although the conversion still runs.
        /// </summary>
        private static void convertCallResultToXml(Object xml, string jsonResult, Int32 callResult)
        {
            XmlDocument doc = DpJsonHelper.ConvertJsonToValvivexXml(jsonResult, callResult);
            using (MemoryStream stream = new MemoryStream())
            {
                doc.Save(stream);
                stream.Flush();
                byte[] dataArray = stream.ToArray();

                if (xml is NETMSXML2.DOMDocument)
                {
                    Trace.WriteLineIf(ssIntf.Enabled, "resultData is NETMSXML2.DOMDocument");
                    bool loadAndParseSuccesful;
                    NETMSXML2.DOMDocument doc2 = (NETMSXML2.DOMDocument)xml;
                    loadAndParseSuccesful = doc2.load(dataArray);
                    Trace.WriteLineIf(ssIntf.Enabled, $"loadAndParseSuccesful = {loadAndParseSuccesful}");
                    // The parse-error fields are read only to build the trace line below.
                    if (!loadAndParseSuccesful)
                    {
                        NETMSXML2.IXMLDOMParseError err = doc2.parseError;
                        if (err != null)
                        {
                            string reason = err.reason;
                            string errorCode = err.errorCode.ToString();
                            string filepos = err.filepos.ToString();
                            string line = err.line.ToString();
                            string linepos = err.linepos.ToString();
                            string srcText = err.srcText;
                            string url = err.url;
                            string detailInfo = $"reason:{err.reason}, errorCode:{err.errorCode}, filepos:{err.filepos}, line:{err.line}, linepos:{err.linepos}, srcText:{err.srcText}, url:{err.url}";
                            Trace.WriteLineIf(ssIntf.Enabled, $"detailInfo = {detailInfo}");
                        }
                    }
                    // Used only when the DOM load has failed and the same COM object also exposes
                    // IStream.
                    if (!loadAndParseSuccesful && xml is System.Runtime.InteropServices.ComTypes.IStream)
                    {
                        System.Runtime.InteropServices.ComTypes.IStream iStreamResult =
                            (System.Runtime.InteropServices.ComTypes.IStream)xml;
                        int writeData = StreamAdaptor.RawWrite(iStreamResult, dataArray);
                        Trace.WriteLineIf(ssIntf.Enabled, $"writeData :{writeData}");
                        //write needs to be ended with zero-length write to work in vitaX
                        int writeNull = StreamAdaptor.RawWrite(iStreamResult, new byte[] { });
                        Trace.WriteLineIf(ssIntf.Enabled, $"writeNull :{writeNull}");
                        StreamAdaptor.RawCommit(iStreamResult);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a query from the event JSON and the stored user id, then queues the outcome so it
        /// is sent back. An exception from the processor becomes a QueryFailedResult, so a failed
        /// query still produces a queued answer. An earlier exception, such as unparsable JSON, is
        /// only traced and nothing is queued; if the factory returns no processor, there is neither
        /// a query nor an answer.
        /// </summary>
        private void PerformScan(string json)
        {
            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+PerformScan|{DateTime.Now:o}|{json}");
            try
            {
                IPatientScanQueryProcessor queryProc = patientQueryProcessorFactory.CreatePatientScanQueryProcessor();
                if (queryProc != null)
                {
                    PatientScanQuery query = new PatientScanQuery(JObject.Parse(json), userId);

                    Trace.WriteLineIf(ssIntf.Enabled,
                        $"[{ssIntf.DisplayName}]|performing query...|{DateTime.Now:o}|{query}");

                    IScanQueryResult qr;
                    try
                    {
                        qr = queryProc.ProcessPatientQuery(query);
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|... query done|{DateTime.Now:o}|{qr}");
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                            $"[{ssIntf.DisplayName}]|... exception during PerformScan|{DateTime.Now:o}|{ex}");

                        qr = new QueryFailedResult(ex, query);
                    }

                    var call = new SendQueryResultToAssist_Call {Query = query, QueryResult = qr};
                    asyncResultCollection.commandsEnqueue(call);
                }
                else
                {
                    Trace.WriteLineIf(ssIntf.Enabled,
                        $"[{ssIntf.DisplayName}]|processor NOT created|{DateTime.Now:o}");
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|-PerformScan.EX|{DateTime.Now:o}|{json}|{ex}");
            }

            Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-PerformScan|{DateTime.Now:o}|{json}");
        }

        /// <summary>
        /// Looks for bubblemanagerhostsystem.exe directly under binaryPath and keeps its file
        /// version; if the file is absent, the previous value stays, which is null at first.
        /// </summary>
        private void ResolveBubbleManagerHostSystemVersion(string binaryPath)
        {
            var versionFilePath = Path.Combine(binaryPath, "bubblemanagerhostsystem.exe");
            if (File.Exists(versionFilePath))
            {
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(versionFilePath);
                if (fileVersionInfo != null)
                {
                    bubbleManagerHostSystemVersion = fileVersionInfo.FileVersion;
                }
            }
        }

        /// <summary>
        /// Immutable pair of program path and normalized login JSON, carried by the replay subject
        /// to both subscriptions.
        /// </summary>
        private class StartVitaxInfo
        {
            public StartVitaxInfo(string vitaxPath, string loginJson)
            {
                VitaxPath = vitaxPath;
                LoginJson = NormalizeLoginJson(loginJson);
            }

            public readonly string LoginJson;
            public readonly string VitaxPath;

            /// <summary>
            /// Parses LoginJson on every read and returns the vxInstitutionUid value as text, or
            /// null when the JSON is empty or lacks that key.
            /// </summary>
            public string VxInstitutionUid
            {
                get
                {
                    string result = null;
                    string json = LoginJson;
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // This parse succeeds for any non-empty LoginJson, because the
                        // constructor's normalization has already parsed the same text or produced
                        // it by serializing a parsed object.
                        JObject jsonObject = JObject.Parse(json);
                        JToken institutionKey;
                        if (jsonObject.TryGetValue("vxInstitutionUid", out institutionKey))
                        {
                            result = institutionKey.ToString();
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// Only a non-empty string value of institutionKey is changed: carriage returns and
            /// line feeds are removed, the ends are trimmed, and the whole object is rewritten.
            /// Example: an institutionKey of " ab\r\ncd " becomes "abcd". Without that key, or when
            /// its value is not a string, the text comes back exactly as given; empty or whitespace
            /// text is never parsed.
            /// </summary>
            public static string NormalizeLoginJson(string loginJsonText)
            {
                var result = loginJsonText;

                if (!string.IsNullOrWhiteSpace(loginJsonText))
                {
                    JObject json = JObject.Parse(loginJsonText);

                    JToken institutionKey;
                    if (json.TryGetValue("institutionKey", out institutionKey))
                    {
                        JValue institutionKeyValue = institutionKey as JValue;
                        if (institutionKeyValue != null)
                        {
                            var stringValue = institutionKeyValue.Value as string;
                            if (!string.IsNullOrWhiteSpace(stringValue))
                            {
                                institutionKeyValue.Value = stringValue.Replace("\r", "").Replace("\n", "").Trim();
                                // Serializing without indentation also drops the original layout
                                // of every other property in the login JSON.
                                result = json.ToString(Newtonsoft.Json.Formatting.None);
                            }
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Shows only the path, so the property setter's traces never print the login JSON.
            /// </summary>
            public override string ToString()
            {
                return $"$StartVitaxInfo|{VitaxPath}";
            }
        }
    }
}
