/*
 * Wraps a Valvivex.G2.Client.AuthClient and forwards each call to it, writing one trace line
 * before the call ("+") and one after it ("-"), each with a round-trip "o" timestamp and the
 * arguments or results, while the switch is enabled. The Begin/End pairs follow the IAsyncResult
 * pattern. InitModule and Start use the inner client's own Begin/End methods. GetInfoByUrl and
 * Subscribe run the synchronous inner call on a Task through RunAsync, and their End methods cast
 * the IAsyncResult back to that Task, so each End must receive the object returned by its own
 * Begin. Every AisGetInfoByUrl call, synchronous or task-run, locks on the inner client.
 */
using System;
using System.Linq;
using System.Xml;
using System.Diagnostics;
using System.Threading.Tasks;

namespace raldezo
{
    public class AuthClientW : IAuthW
    {        
        /// <summary>
        /// The wrapped client, which also serves as the lock object for both AisGetInfoByUrl paths.
        /// </summary>
        private Valvivex.G2.Client.AuthClient inner;
        /// <summary>
        /// The switch display name is the lower-cased class name, "authclientw". The default value
        /// "1" makes Enabled true unless configuration sets the switch otherwise, and output still
        /// needs a trace listener to appear anywhere.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(AuthClientW).Name.ToLowerInvariant()
                                                        , "Protokoluje rozhranni " + typeof(AuthClientW).ToString(), "1");
        public AuthClientW(Valvivex.G2.Client.AuthClient inner)
        {
            this.inner = inner;
        }
        public void AisBackupCancel(Guid JobId)
        {
            // Entry lines have the shape "[authclientw]|+AisBackupCancel|<timestamp>|<JobId>", and
            // exit lines use "-" and carry results instead of arguments.
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}", ssIntf.DisplayName, "AisBackupCancel", DateTime.Now.ToString("o"), JobId));
            inner.AisBackupCancel(JobId);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}", ssIntf.DisplayName, "AisBackupCancel", DateTime.Now.ToString("o")));
        }

        public XmlElement AisBackupGetManifest()
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}", ssIntf.DisplayName, "AisBackupGetManifest", DateTime.Now.ToString("o")));
            XmlElement retval = inner.AisBackupGetManifest();
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "AisBackupGetManifest", DateTime.Now.ToString("o"), retval));
            return retval;
        }
        
        public bool? AisBackupGetStatus(out string progress, Guid JobId, int? limit, int? offset)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, "AisBackupInit", DateTime.Now.ToString("o"), JobId, limit, offset));
            // progress comes straight from the inner call, and the nullable result is passed
            // through unchanged.
            bool? retval = inner.AisBackupGetStatus(out progress, JobId, limit, offset);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}|{4}", ssIntf.DisplayName, "AisBackupInit", DateTime.Now.ToString("o"), retval, progress));
            return retval;
        }

        public void AisBackupInit(Guid JobId, string backupType, Guid? dbid, string function, string G2ServerUrl)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}|{6}|{7}", ssIntf.DisplayName, "AisBackupInit", DateTime.Now.ToString("o"), JobId, backupType, dbid,function,G2ServerUrl));
            inner.AisBackupInit(JobId, backupType, dbid, function, G2ServerUrl);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}", ssIntf.DisplayName, "AisBackupInit", DateTime.Now.ToString("o")));
        }

        public bool AisGetInfoByUrl(out XmlElement AisManifest, out string ServerName, out string ServerPort, out Guid AisDbId, string AisType, string AisUrl)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}", ssIntf.DisplayName, "AisGetInfoByUrl", DateTime.Now.ToString("o"), AisType, AisUrl));
            bool retval;
            // Takes the same lock as the task body in BeginAisGetInfoByUrlWithTrace, so the two
            // paths run one at a time on this client. The other inner calls do not take this lock.
            lock (inner) retval = inner.AisGetInfoByUrl(out AisManifest, out ServerName, out ServerPort, out AisDbId, AisType, AisUrl);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, "AisGetInfoByUrl", DateTime.Now.ToString("o"), AisManifest, ServerName, ServerPort, AisDbId));
            return retval;
        }

        public XmlElement AisInitModule(Guid DbId, string ModuleName, int ModuleVersion)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, "AisInitModule", DateTime.Now.ToString("o"), DbId, ModuleName, ModuleVersion));
            XmlElement retval = inner.AisInitModule(DbId, ModuleName, ModuleVersion);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "AisInitModule", DateTime.Now.ToString("o"), retval));
            return retval;
        }

        public void AisStart(Guid dbId, string serial, string key, string[] productCodes)
        {
            // The key is written as "***", and product codes are joined with commas, or written as
            // an empty string when the array is null.
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, "AisInitModule", DateTime.Now.ToString("o"), dbId, serial, "***", productCodes != null ? string.Join(",",productCodes) : string.Empty));
            inner.AisStart(dbId, serial, key, productCodes);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}", ssIntf.DisplayName, "AisInitModule", DateTime.Now.ToString("o")));
        }

        public Guid AisSubscribe(out XmlElement AisManifest, string AisType, string AisUrl,  string Certificate)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, "AisSubscribe", DateTime.Now.ToString("o"), AisType, AisUrl, Certificate));
            System.Guid retval = inner.AisSubscribe(out AisManifest, AisType, AisUrl, Certificate);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}|{4}", ssIntf.DisplayName, "AisSubscribe", DateTime.Now.ToString("o"), retval, AisManifest));
            return retval;
        }

        /// <summary>
        /// Returns the Task itself as the IAsyncResult. It completes when the inner synchronous
        /// call finishes, and it carries asyncState as its AsyncState.
        /// </summary>
        public IAsyncResult BeginAisGetInfoByUrlWithTrace(string AisType, string AisUrl, AsyncCallback callback, object asyncState)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}", ssIntf.DisplayName, "BeginAisGetInfoByUrl", DateTime.Now.ToString("o"), AisType, AisUrl));
            // Mono's WCF client cannot send the asynchronous form of an operation whose out parameters come before its
            // in parameters (AisGetInfoByUrl, AisSubscribe): the synchronous operation runs on a task instead. It must not
            // overlap the synchronous AisGetInfoByUrl (a backup's) on this client: Mono's formatter fills its serializers unguarded.
            IAsyncResult retval = RunAsync(() =>
            {
                System.Guid g;
                XmlElement e;
                string s, sp;
                bool r;
                lock (inner) r = inner.AisGetInfoByUrl(out e, out s, out sp, out g, AisType, AisUrl);
                // The id, manifest and bool go into the cache entry, while server name and port
                // are set afterwards on the mutable fields.
                return new AisGetInfoByUrlWithTraceResult(g, e, r) { ServerName = s, ServerPort = sp };
            }, callback, asyncState);
            // Logs the Task object rather than a result, because the call may still be running at
            // this point.
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "BeginAisGetInfoByUrl", DateTime.Now.ToString("o"), retval));
            return retval;
        }

        public IAsyncResult BeginAisInitModuleWithTrace(Guid DbId, string ModuleName, int ModuleVersion, AsyncCallback callback, object asyncState)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, "BeginAisInitModule", DateTime.Now.ToString("o"), DbId, ModuleName, ModuleVersion));
            // This operation uses the inner client's own asynchronous form, so no task or lock is
            // involved.
            IAsyncResult retval = inner.BeginAisInitModule(DbId, ModuleName, ModuleVersion, callback, asyncState);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "BeginAisInitModule", DateTime.Now.ToString("o"), retval));
            return retval;
        }

        public IAsyncResult BeginAisStartWithTrace(Guid dbId, string serial, string key, string[] productCodes, AsyncCallback callback, object asyncState)
        {
            // Here product codes are joined with semicolons, and the literal text "null" is
            // written when the array is absent.
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, "BeginAisStart", DateTime.Now.ToString("o"), dbId, serial, "***", productCodes != null ? string.Join(";",productCodes) : "null"));
            IAsyncResult retval = inner.BeginAisStart(dbId, serial, key, productCodes, callback, asyncState);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "BeginAisStart", DateTime.Now.ToString("o"), retval));
            return retval;
        }

        public IAsyncResult BeginAisSubscribeWithTrace(string AisType, string AisUrl, string Certificate, AsyncCallback callback, object asyncState)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, "BeginAisSubscribe", DateTime.Now.ToString("o"), AisType, AisUrl, Certificate));
            // Subscribe runs on a task without the lock and returns its Guid and manifest packed
            // as a Tuple, which EndAisSubscribeWithTrace unpacks.
            IAsyncResult retval = RunAsync(() =>
            {
                XmlElement e;
                Guid g = inner.AisSubscribe(out e, AisType, AisUrl, Certificate);
                return Tuple.Create(g, e);
            }, callback, asyncState);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "BeginAisSubscribe", DateTime.Now.ToString("o"), retval));
            return retval;
        }

        public void Close()
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}", ssIntf.DisplayName, "Close", DateTime.Now.ToString("o")));
            inner.Close();
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}", ssIntf.DisplayName, "Close", DateTime.Now.ToString("o")));
        }

        public AisGetInfoByUrlWithTraceResult EndAisGetInfoByUrlWithTrace(IAsyncResult result)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|", ssIntf.DisplayName, "EndAisGetInfoByUrl", DateTime.Now.ToString("o")));
            // The cast succeeds only for the Task returned by BeginAisGetInfoByUrlWithTrace; any
            // other IAsyncResult throws InvalidCastException. GetAwaiter().GetResult() blocks
            // until the task completes and rethrows its exception directly, not wrapped in an
            // AggregateException.
            AisGetInfoByUrlWithTraceResult rs = ((Task<AisGetInfoByUrlWithTraceResult>)result).GetAwaiter().GetResult();
               
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "EndAisGetInfoByUrl", DateTime.Now.ToString("o"), rs));
            return rs;
        }

        public XmlElement EndAisInitModuleWithTrace(IAsyncResult result)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|", ssIntf.DisplayName, "EndAisInitModule", DateTime.Now.ToString("o")));
            XmlElement retval = inner.EndAisInitModule(result);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}", ssIntf.DisplayName, "EndAisInitModule", DateTime.Now.ToString("o"), retval));
            return retval;
        }

        public object EndAisStartWithTrace(IAsyncResult result)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}|", ssIntf.DisplayName, "EndAisStart", DateTime.Now.ToString("o")));
            // Any exception from the inner EndAisStart propagates before the exit trace is
            // written; on success the method returns null, because the operation yields no value.
            inner.EndAisStart(result);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}", ssIntf.DisplayName, "EndAisStart", DateTime.Now.ToString("o")));
            return null;
        }

        public Guid EndAisSubscribeWithTrace(out XmlElement AisManifest, IAsyncResult result)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+{1}|{2}", ssIntf.DisplayName, "EndAisSubscribe", DateTime.Now.ToString("o")));
            // Same rules as EndAisGetInfoByUrlWithTrace: the argument must be the Task from
            // BeginAisSubscribeWithTrace, and waiting here blocks until the subscribe call ends.
            var subscribed = ((Task<Tuple<Guid, XmlElement>>)result).GetAwaiter().GetResult();
            Guid retval = subscribed.Item1;
            AisManifest = subscribed.Item2;
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-{1}|{2}|{3}|{4}", ssIntf.DisplayName, "EndAisSubscribe", DateTime.Now.ToString("o"), retval, AisManifest != null ? AisManifest.OuterXml : "null"));
            return retval;
        }

        /// <summary>
        /// Adapts a synchronous call to the Begin/End pattern. The returned task is the one running
        /// the call, not the continuation, so End methods read the call's result from it.
        /// </summary>
        private static Task<T> RunAsync<T>(Func<T> call, AsyncCallback callback, object asyncState)
        {
            // The lambda ignores its state argument; passing asyncState only makes it the Task's
            // AsyncState, as IAsyncResult callers expect.
            var task = Task.Factory.StartNew(state => call(), asyncState);
            if (callback != null)
            {
                // With default options the continuation runs whether the task succeeded, faulted
                // or was cancelled, and the callback receives the same task that was returned.
                task.ContinueWith(t => callback(t));
            }
            return task;
        }

        public class AisGetInfoByUrlWithTraceResult 
        {
            /// <summary>
            /// Set once in the constructor; ServerName and ServerPort stay assignable afterwards.
            /// </summary>
            public readonly AisGetInfoByUrlCacheEntry Entry;
            public string ServerName, ServerPort;

            public AisGetInfoByUrlWithTraceResult(Guid AisDbId, XmlElement AisManifest, bool Result)
            {
                Entry = new AisGetInfoByUrlCacheEntry(AisDbId, AisManifest, Result);
            }

            public override string ToString()
            {
                // Produces, for example, "<dbid>|<manifest xml>|srv|443|True"; a null manifest
                // leaves that segment empty.
                return $"{Entry.AisDbId}|{Entry.AisManifest?.OuterXml}|{ServerName}|{ServerPort}|{Entry.Result}";
            }
        }
    }
}
