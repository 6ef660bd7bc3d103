/*
 * Configures a connection to a remote service through the static SharpValvivexLogin calls and
 * keeps the resulting server name, port, database id, serial and modules in an OutputData
 * instance. Configure copies the input, runs the configure steps on a delegate worker thread and
 * records the outcome in AsyncState.WorkerResult. The steps run in a fixed order: the URL lookup,
 * then the subscribe step, then the start step, then module init. Each step runs only when its
 * Is...Callable check passes, and those checks read state that earlier steps store. The setters
 * signal ManualResetEvents, which GetAisUrl and GetUpdateUrl wait on from other threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;

namespace raldezo
{
    public class ValvivexServerModule
    {
        public String Name;
        public Int32 Version;
        
        /// <summary>
        /// Two modules are equal only when both Name and Version match, so a module with the same
        /// name and a different version counts as new in IsModuleInitNeeded.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is ValvivexServerModule) && 
                String.Equals(this.Name, ((ValvivexServerModule)obj).Name) &&
                this.Version.Equals(((ValvivexServerModule)obj).Version);
        }
        
        /// <summary>
        /// Hashes Name alone, which keeps the hash consistent with Equals, because equal modules
        /// always share a Name.
        /// </summary>
        public override int GetHashCode()
        {
            if (Name == null) return 0;
            return Name.GetHashCode();
        }
    }
    
    public class InputData
    {
        public String AisType;
        public String AisUrl;
        public String Certificate;
        public String Key;
        public List<ValvivexServerModule> Modules;
        public String[] ProductCodes;
        public String Serial;

        public InputData()
        {
            this.Modules = new List<ValvivexServerModule>();
        }
        
        /// <summary>
        /// Copy constructor that Configure uses, so that later changes to the caller's object do
        /// not reach the worker. The Modules list and ProductCodes array are new containers holding
        /// the same elements. A null ProductCodes stays null, but original.Modules must not be
        /// null.
        /// </summary>
        public InputData(InputData original)
        {
            this.AisType = original.AisType;
            this.AisUrl = original.AisUrl;
            this.Serial = original.Serial;
            this.Key = original.Key;
            this.Modules = new List<ValvivexServerModule>(original.Modules);
            this.Certificate = original.Certificate;
            if (original.ProductCodes != null)
            {
                this.ProductCodes = new String[original.ProductCodes.Length];
                original.ProductCodes.CopyTo(this.ProductCodes, 0);
            }
        }
    }

    /// <summary>
    /// Travels with the asynchronous call as its state object, so the completion callback and any
    /// holder of the IAsyncResult reach the same input, cancel flag and WorkerResult.
    /// </summary>
    public class AsyncState
    {
        public readonly InputData InputData;
        public List<ValvivexServerModule> Modules = new List<ValvivexServerModule>();
        /// <summary>
        /// This initializer is replaced by the constructor argument, so the cancel flag seen by the
        /// worker is the one passed in.
        /// </summary>
        public readonly CancelEventArgs WorkerCancelation = new CancelEventArgs();
        public RunWorkerCompletedEventArgs WorkerResult;

        public AsyncState(InputData inputData, CancelEventArgs workerCancelation)
        {
            InputData = inputData;
            WorkerCancelation = workerCancelation;
        }


    }
    
    public partial class OutputData
    {
       
        /// <summary>
        /// Upper bound in milliseconds on each pause between URL lookup attempts.
        /// </summary>
        private const int RETRY_PERIOD = 300;
        private String AisType;
        private String AisUrl;
        private configureCallback configureFunc;
        private int retry;
        private String Serial;

        /// <summary>
        /// Each value has a ManualResetEvent below that its setter signals. No shown code resets
        /// these events, so once a value has been set, later waits return at once with the latest
        /// value.
        /// </summary>
        private System.Guid?  _dbId;
        private String _serverName;
        private String _serverPort;
        public List<ValvivexServerModule> Modules = new List<ValvivexServerModule>();
        private System.Threading.ManualResetEvent dbIdEvent = new System.Threading.ManualResetEvent(false);
        private System.Threading.ManualResetEvent serverNameEvent = new System.Threading.ManualResetEvent(false);
        private System.Threading.ManualResetEvent serverPortEvent = new System.Threading.ManualResetEvent(false);
        
        public OutputData()
        {
            this.configureFunc = new configureCallback(configure);
        }

        public event MethodInvoker StatusChanged;

        public int Retry { get { return retry; } }

        private Guid? dbId { get { return _dbId; } }
        private string serverName { get { return _serverName; } }
        private string serverPort { get { return _serverPort; } }

        /// <summary>
        /// Starts configureSync on a delegate worker thread and returns at once. The completion
        /// callback turns the outcome into a RunWorkerCompletedEventArgs: success, cancelled for
        /// any OperationCanceledException (timeout or cancel flag), or the error. It then raises
        /// StatusChanged on that thread, not on the caller's.
        /// </summary>
        public IAsyncResult Configure(InputData inputData, IHttpProxy proxy, int timeout)
        {
            AsyncState state = new AsyncState(new InputData(inputData), new System.ComponentModel.CancelEventArgs());
            return this.configureFunc.BeginInvoke(state, proxy, timeout, delegate (IAsyncResult ar)
            {
                AsyncState sameState = (AsyncState)ar.AsyncState;
                try
                {
                    // EndInvoke rethrows any exception thrown inside configure, which is what lets
                    // the catch blocks below classify the result.
                    this.configureFunc.EndInvoke(ar);
                    sameState.WorkerResult = new RunWorkerCompletedEventArgs(null, null, false);
                }
                catch (OperationCanceledException)
                {
                    sameState.WorkerResult = new RunWorkerCompletedEventArgs(null, null, true);
                }
                catch (Exception ex)
                {
                    sameState.WorkerResult = new RunWorkerCompletedEventArgs(null, ex, false);
                }
                System.Diagnostics.Trace.WriteLine(String.Format("workerResult: {0}", sameState.WorkerResult));
                if (StatusChanged != null)
                {
                    StatusChanged();
                }
            }, state);
        }
        
        /// <summary>
        /// Blocks until the call's wait handle is signalled. It does not call EndInvoke, so errors
        /// are read from the state's WorkerResult.
        /// </summary>
        public void EndConfigure(IAsyncResult ar)
        {
            ar.AsyncWaitHandle.WaitOne();
        }

        delegate void configureCallback(AsyncState asyncState, IHttpProxy proxy, int timeout);
        

        /// <summary>
        /// The timeout follows WaitHandle conventions: -1 waits without limit, 0 only polls, and
        /// any other value waits that many milliseconds for all three values. On failure it returns
        /// an empty string. The id is formatted as 32 hex digits without hyphens.
        /// </summary>
        public String GetAisUrl(int timeout)
        {
            String result = string.Empty;
            bool signal;
            switch (timeout)
            {
                case -1:
                    signal = System.Threading.WaitHandle.WaitAll(new System.Threading.WaitHandle[] { serverNameEvent, serverPortEvent, dbIdEvent });
                    break;
                case 0:
                    signal = serverNameEvent.WaitOne(0) && serverPortEvent.WaitOne(0) && dbIdEvent.WaitOne(0);
                    break;
                default:
                    signal = System.Threading.WaitHandle.WaitAll(new System.Threading.WaitHandle[] { serverNameEvent, serverPortEvent, dbIdEvent }, timeout);
                    break;
            }

            if (signal)
            {
                // dbId.Value cannot be null here, because dbIdEvent is set only by SetDbId.
                result = String.Format("https://{0}:{1}/a/{2}/", this.serverName, this.serverPort, this.dbId.Value.ToString("N"));
            }
            return result;
        }

        /// <summary>
        /// Needs only the server name and port, not the database id, and returns null rather than
        /// an empty string when they are not ready.
        /// </summary>
        public String GetUpdateUrl(int timeout)
        {
            String result = null;
            bool signal;
            switch (timeout)
            {
                case -1:
                    signal = System.Threading.WaitHandle.WaitAll(new System.Threading.WaitHandle[] { serverNameEvent, serverPortEvent }, timeout);
                    break;
                case 0:
                    signal = serverNameEvent.WaitOne(0) && serverPortEvent.WaitOne(0);
                    break;
                default:
                    signal = System.Threading.WaitHandle.WaitAll(new System.Threading.WaitHandle[] { serverNameEvent, serverPortEvent }, timeout);
                    break;
            }

            if (signal)
            {
                result = String.Format("https://{0}:{1}/upgrade/upgrade.php", this.serverName, this.serverPort);
            }
            return result;
        }

        /// <summary>
        /// A lookup is needed unless the stored type and URL, which are written only after a
        /// successful lookup, match the input and both server name and port are non-empty. Before
        /// the first success AisType is null, so any validated input needs a lookup.
        /// </summary>
        public Boolean IsAisGetInfoByUrlNeeded(InputData inputData)
        {
            return !(String.Equals(inputData.AisType, AisType) && String.Equals(inputData.AisUrl, AisUrl) && !String.IsNullOrEmpty(serverName) && !String.IsNullOrEmpty(serverPort));
        }

        public Boolean IsAisGetInfoByUrlCallable(InputData inputData)
        {
            return IsAisGetInfoByUrlNeeded(inputData);
        }

        public Boolean IsAisStartCallable(InputData inputData)
        {
            return !IsAisGetInfoByUrlNeeded(inputData) &&
                !IsAisSubscribeNeeded() &&
                IsAisStartNeeded(inputData);
        }

        /// <summary>
        /// A start is needed when a key and serial are given and the serial differs from the one
        /// stored after the last successful start.
        /// </summary>
        public Boolean IsAisStartNeeded(InputData inputData)
        {
            return !String.IsNullOrEmpty(inputData.Key) &&
                !String.IsNullOrEmpty(inputData.Serial) &&
                !inputData.Serial.Equals(this.Serial);
        }

        public Boolean IsAisSubscribeCallable(InputData inputData)
        {
            return !IsAisGetInfoByUrlNeeded(inputData) &&
                IsAisSubscribeNeeded();
        }

        public Boolean IsAisSubscribeNeeded()
        {
            return !dbId.HasValue;
        }

        public Boolean IsConfigureNeeded(InputData inputData)
        {
            return IsAisStartNeeded(inputData) || IsModuleInitNeeded(inputData) || IsAisSubscribeNeeded() || IsAisGetInfoByUrlNeeded(inputData);
        }

        public Boolean IsModuleInitCallable(OutputData configuredData, InputData inputData)
        {
            return !IsAisGetInfoByUrlNeeded(inputData) &&
                !IsAisSubscribeNeeded() &&
                IsModuleInitNeeded(inputData);
        }

        /// <summary>
        /// Uses List.Contains, and so the Equals above. For example, if the input holds {A,1} and
        /// Modules holds only {A,2}, the result is true.
        /// </summary>
        public Boolean IsModuleInitNeeded(InputData inputData)
        {
            Boolean result = false;
            foreach (ValvivexServerModule module in inputData.Modules)
            {
                if (!Modules.Contains(module))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public void SetDbId(Guid value)
        {
            this._dbId = value;
            dbIdEvent.Set();
        }
        
        public void SetServerName(String value)
        {
            this._serverName = value;
            serverNameEvent.Set();
        }

        public void SetServerPort(String value)
        {
            this._serverPort = value;
            serverPortEvent.Set();
        }

        private void configure(AsyncState asyncState, IHttpProxy proxy, int timeout)
        {
            configureSync(proxy,timeout, asyncState.InputData, asyncState.WorkerCancelation, delegate() {
                if (StatusChanged != null)
                {
                    StatusChanged();
                }
            });
        }

        private void configureSync(IHttpProxy proxy, int timeout, InputData inputData, CancelEventArgs cancelEvent, MethodInvoker statusChanged)
        {
            // All timeout checks below measure the time elapsed since this point, so the timeout
            // covers the whole sequence rather than each step.
            DateTime startTime = DateTime.UtcNow;
            if (String.IsNullOrEmpty(inputData.AisType))
            {
                throw new ArgumentException("AisType není zadán", "AisType");
            }

            if (String.IsNullOrEmpty(inputData.AisUrl))
            {
                throw new ArgumentException("AisUrl není zadán", "AisUrl");
            }

            this.retry = 0;
            // Keeps retrying the lookup until the stored values match the input. A call that
            // returns non-null, or that yields an empty name or port, leaves the loop running.
            while (IsAisGetInfoByUrlCallable(inputData))
            {
                if (statusChanged != null)
                {
                    statusChanged();
                }
                if (this.retry > 0)
                {
                    double maxSleepTime;
                    if (timeout == -1)
                    {
                        maxSleepTime = int.MaxValue;
                    }
                    else
                    {
                        // With a timeout of 1000 and 850 ms elapsed, the pause is min(150, 300) =
                        // 150 ms. With 1200 ms elapsed the value is negative, so the pause is 0
                        // and the check after the call throws.
                        maxSleepTime = timeout - DateTime.UtcNow.Subtract(startTime).TotalMilliseconds;
                    }
                    System.Threading.Thread.Sleep((int)Math.Max(0, Math.Min(maxSleepTime, RETRY_PERIOD)));
                    // The cancel flag is checked only here, after a pause, so the first attempt
                    // and the later steps cannot be cancelled this way.
                    if (cancelEvent.Cancel)
                    {
                        throw new OperationCanceledException("Waiting for reconnect");
                    }
                }
                String serverName, serverPort;
                Guid? dbId;
                // A null return is treated as success. Only then are the results stored, and the
                // type and URL are written last, which ends the loop.
                if (SharpValvivexLogin.exAisGetInfoByUrl(proxy, inputData, out serverName, out serverPort, out dbId, inputData.AisType, inputData.AisUrl) == null)
                {
                    if (dbId != null)
                        this.SetDbId(dbId.Value);
                    this.SetServerName(serverName);
                    this.SetServerPort(serverPort);
                    this.AisType = inputData.AisType;
                    this.AisUrl = inputData.AisUrl;
                }
                this.retry++;
                if (timeout != -1 && DateTime.UtcNow.Subtract(startTime).TotalMilliseconds > timeout)
                {
                    throw new OperationCanceledException("Timeout");
                }
            }

            // Runs once, with no retry. If it fails or returns no id, dbId stays null, and the
            // start and module-init checks then stay false.
            if (IsAisSubscribeCallable(inputData))
            {
                if (statusChanged != null)
                {
                    statusChanged();
                }
                System.Guid? resultDbId;
                if(SharpValvivexLogin.exAisSubscribe(out resultDbId, proxy, inputData) == null)
                {
                    if (resultDbId.HasValue)
                        this.SetDbId(resultDbId.Value);
                }
                if (timeout != -1 && DateTime.UtcNow.Subtract(startTime).TotalMilliseconds > timeout)
                {
                    throw new OperationCanceledException("Timeout");
                }
            }


            if (IsAisStartCallable(inputData))
            {
                if (statusChanged != null)
                {
                    statusChanged();
                }
                // dbId here is the property, because the local of that name was scoped to the
                // loop. IsAisStartCallable has already required it to have a value.
                if (SharpValvivexLogin.exAisStart(dbId.Value, proxy, inputData) == null)
                {
                    // Storing the serial makes IsAisStartNeeded false for the same input on later
                    // runs.
                    this.Serial = inputData.Serial;
                }
                if (timeout != -1 && DateTime.UtcNow.Subtract(startTime).TotalMilliseconds > timeout)
                {
                    throw new OperationCanceledException("Timeout");
                }
            }


            if (IsModuleInitCallable(this, inputData))
            {
                if (statusChanged != null)
                {
                    statusChanged();
                }
                // Receives the instance's Modules list, which IsModuleInitNeeded compares against
                // the input's modules. The return value is not examined.
                SharpValvivexLogin.exAisInitModule(dbId.Value, this.Modules, proxy, inputData);
                if (timeout != -1 && DateTime.UtcNow.Subtract(startTime).TotalMilliseconds > timeout)
                {
                    throw new OperationCanceledException("Timeout");
                }
            }
        }
    }
}
