/*
 * Keeps an in-memory queue of trzba tasks and runs them one at a time, resending unfinished ones
 * after a fixed interval. StartProcessing creates the shared state, then background tasks ask each
 * configured persistor for its tenants and their open, unsuspended records and queue each one.
 * QueueTrzbaTask adds or replaces a task by GUID and starts it if nothing is running; when a run
 * ends, its continuation clears _currentTaskIndex and ScheduleNextTask picks the next task,
 * waiting if it is not yet due. Finished tasks leave the queue for a short-lived cache that
 * GetTrzbaTaskResult reads before falling back to the persistor.
 */
using ETrzbyServer.Persistence;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace ETrzbyServer.Processing
{
    /// <summary>
    /// It enables to queue and send a requests to the EET server
    /// </summary>
    public static class TaskProcessor2
    {
        /// <summary>
        /// Minimum gap between a task's last send time (Zprava.dat_odesl) and its next retry;
        /// ScheduleNextTask sleeps out the rest of this gap.
        /// </summary>
        static readonly TimeSpan REPEATED_SEND_INTERVAL = new TimeSpan(hours: 0, minutes: 5, seconds: 0);
        /// <summary>
        /// How long a closed or suspended task stays readable in _cache after leaving the queue.
        /// </summary>
        static readonly TimeSpan CACHED_OBJECT_EXPIRATION = new TimeSpan(hours: 0, minutes: 1, seconds: 0);

        /// <summary>
        /// Created fresh by StartProcessing; its token goes to every TrzbaTask, and while loading,
        /// cancelling it aborts the loading threads.
        /// </summary>
        private static CancellationTokenSource _canceller;
        private static List<TrzbaTask> _queue;
        private static MemoryCache _cache;
        /// <summary>
        /// Index in _queue of the task being processed, or -1 when none runs; a task is started
        /// only while it is -1, which keeps processing to one task at a time.
        /// </summary>
        private static volatile int _currentTaskIndex;
        /// <summary>
        /// Guards _queue, _currentTaskIndex and cache writes; Monitor locks are reentrant, so
        /// GetNextTaskIndexToProcess can lock again inside ScheduleNextTask's lock.
        /// </summary>
        private static object _lockObj = new object();

        /// <summary>
        /// A target Windows EventSource against which log events are written
        /// </summary>
        public static string EventSource
        {
            get { return EventLogger.EventSource; }
            set 
            {
                // The assignment inside the condition trims the value, so whitespace-only input
                // throws and "  Src  " is stored as "Src".
                if (value == null || (value = value.Trim()) == string.Empty)
                {
                    throw new ArgumentNullException("value");
                }
                EventLogger.EventSource = value;
            }
        }

        /// <summary>
        /// It cancels processing and shuts down the TaskProcessor instance
        /// </summary>
        /// <param name="millisecondsTimeout">Maximal time in ms to wait (currently not used)</param>
        public static void StopProcessing(int millisecondsTimeout)
        {
            EventLogger.LogInfo("Processing is being stopped...");

            try
            {
                // Cancel runs every callback registered on the token and wraps exceptions they
                // throw in an AggregateException, which is logged so the shutdown continues.
                _canceller.Cancel();
            }
            catch (AggregateException aex)
            {
                ExceptionResolver.Resolve(aex);
            }

            // Both are disposed, so StartProcessing must run again to create new ones before tasks
            // are queued or queried.
            _cache.Dispose();
            _canceller.Dispose();

            EventLogger.LogInfo("Processing was stopped");
        }
        /// <summary>
        /// It starts processing of the queued jobs or waits for the jobs that will be queued after its call
        /// </summary>
        public static void StartProcessing()
        {
            // Every call replaces all shared state, so tasks queued before a restart are dropped
            // and the index starts at -1.
            _canceller = new CancellationTokenSource();
            _queue = new List<TrzbaTask>();
            _cache = new MemoryCache("TaskProcessorCache");
            _currentTaskIndex = -1;

            EventLogger.LogInfo("Processing is being started...");
            try
            {
                foreach (IPersistor persistor in ServerContext.GetAllConfiguredPersistors())
                {
                    // Each persistor loads on its own background task, so this loop returns before
                    // records are queued; the catch sees mainly failures from creating the
                    // persistors.
                    StartProcessing(persistor);

                }
            }
            catch (Exception ex)
            {
                ExceptionResolver.Resolve(ex);
                throw;
            }
            EventLogger.LogInfo("Processing was started...");
        }

        private static void StartProcessing(IPersistor persistor)
        {
            Task loadTasksTask = new Task(() =>
            {
                // The method group binds to the thread running this task, so cancelling aborts
                // this loading thread; disposing the registration in finally stops a later cancel
                // from aborting the pool thread after it moves on.
                var cancellationReg = _canceller.Token.Register(Thread.CurrentThread.Abort);
                try
                {
                    Tenant[] tenants = persistor.GetTenants(null);
                    if (tenants != null)
                    {
                        foreach (Tenant t in tenants)
                        {
                            StartProcessing(persistor, t);
                        }
                    }
                }
                finally
                {
                    cancellationReg.Dispose();
                }
            });

            // Attached before Start, so a failure from GetTenants or a tenant load is always
            // logged.
            loadTasksTask.ContinueWith((T) => 
            {
                if (T.Exception != null)
                {
                    ExceptionResolver.Resolve(T.Exception);
                }
                return;
            });

            loadTasksTask.Start();
        }
        private static void StartProcessing(IPersistor persistor, Tenant tenant)
        {
            Task loadTasksTask = new Task(() =>
            {
                var cancellationReg = _canceller.Token.Register(Thread.CurrentThread.Abort);
                try
                {
                    DbTrzbaFilter filter = new DbTrzbaFilter()
                    {
                        Closed = false,
                        Suspended = false,
                    };
                    DbTrzbaRecord[] trzbaRecords = persistor.LoadTrzbaRecords(tenant, filter, null);
                    foreach (DbTrzbaRecord record in trzbaRecords ?? new DbTrzbaRecord[0])
                    {
                        // firstAttempt false ranks reloaded records below new requests and makes
                        // already sent ones wait for REPEATED_SEND_INTERVAL.
                        QueueTrzbaTask(tenant, record, firstAttempt: false, persistor: persistor);
                    }
                }
                finally
                {
                    cancellationReg.Dispose();
                }
            });

            loadTasksTask.ContinueWith((T) =>
            {
                if (T.Exception != null)
                {
                    ExceptionResolver.Resolve(T.Exception);
                }
                return;
            });

            loadTasksTask.Start();
        }
        internal static void QueueTrzbaTask(Tenant tenant, DbTrzbaRecord trzba, bool firstAttempt, IPersistor persistor)
        {
            if (tenant == null)
            {
                throw new ArgumentNullException("tenant");
            }
            if (trzba == null)
            {
                throw new ArgumentNullException("trzba");
            }

            // The task is built outside the lock; inside it, a queued task with the same GUID is
            // dropped and the new one is appended, so each GUID appears at most once.
            TrzbaTask ut = new TrzbaTask(tenant, trzba, firstAttempt, persistor, _canceller.Token);
            lock (_lockObj)
            {
                int i = _queue.FindIndex((T) => { return T.Trzba.GUID == trzba.GUID; });
                if (i >= 0)
                {
                    _queue.RemoveAt(i);
                }
                _queue.Add(ut);

                // If nothing runs, the new task starts at once; otherwise it waits until the
                // running task's continuation calls ScheduleNextTask.
                if (_currentTaskIndex < 0)
                {
                    _currentTaskIndex = _queue.Count - 1;
                    StartProcessing(ut);
                }
            }
        }
        private static void StartProcessing(TrzbaTask tt)
        {
            // Runs one task, then a chain of continuations: the first logs a failed run, the
            // second frees the slot and schedules the next task, the third logs a failed
            // scheduling.
            Task.Run(async () =>
            {
                await tt.ProcessAsync();
                // A task neither closed nor suspended stays queued to be retried later.
                if (tt.IsClosed || tt.IsSuspended)
                {
                    // pokud je processing hotov, tak ulozime vysledek do cache a odebereme task z queue
                    lock (_lockObj)
                    {
                        _cache.Set(tt.Trzba.GUID.ToString("D"), tt, new DateTimeOffset(DateTime.UtcNow + CACHED_OBJECT_EXPIRATION));
                        _queue.Remove(tt);
                    }
                }
            }).ContinueWith(
                (T) =>
                {
                    if (T.Exception != null)
                    {
                        ExceptionResolver.Resolve(T.Exception);
                    }
                    return;
                })
            .ContinueWith((T) => 
            {
                // The reset must come first, since ScheduleNextTask only picks a task while the
                // index is -1; it runs whether or not processing failed.
                lock (_lockObj)
                {
                    _currentTaskIndex = -1;
                }
                ScheduleNextTask();
            })
            .ContinueWith((T) =>
            {
                if (T.Exception != null)
                {
                    ExceptionResolver.Resolve(T.Exception);
                }
                return;
            });
        }

        private static void ScheduleNextTask()
        {
            // Loops until it starts a task, finds nothing to run or sees another task running;
            // sleeping outside the lock lets QueueTrzbaTask start a new request meanwhile, after
            // which the next pass exits.
            TimeSpan? delay;
            do
            {
                delay = null;
                lock (_lockObj)
                {
                    if (_currentTaskIndex < 0)
                    {
                        int nextTaskIndex = GetNextTaskIndexToProcess();
                        if (nextTaskIndex >= 0)
                        {
                            TrzbaTask tt = _queue[nextTaskIndex];
                            if (tt.FirstAttempt || tt.Zprava == null)
                            {
                                _currentTaskIndex = nextTaskIndex;          // musi se poslat ihned
                                StartProcessing(tt);
                            }
                            else
                            {
                                // Example: last sent 10:00:00, now 10:03:00, delay = 10:05:00 -
                                // 10:03:00 = 2 minutes, so the loop sleeps 2 minutes and
                                // re-evaluates; at 10:06:00 the delay is negative and the task
                                // starts.
                                delay = tt.Zprava.dat_odesl + REPEATED_SEND_INTERVAL - DateTime.Now;
                                if (delay <= TimeSpan.Zero)
                                {
                                    _currentTaskIndex = nextTaskIndex;      // musi se poslat ihned
                                    StartProcessing(tt);
                                    delay = null;
                                }
                            }
                        }
                    }
                }
                if (delay.HasValue)
                {
                    Thread.Sleep(delay.Value);
                }
            }
            while (delay.HasValue);
        }
        /// <summary>
        /// Priorita:
        ///     1. Ode se zpracovava prvni request z 'queue'
        ///     2. Pak 'request' ktery zatim nebylo mozne zpracovat
        ///     3. Pak ostatni 'requesty' v poradi vzestupne podle DateTime dokdy je treba je zpracovat
        /// </summary>
        private static int GetNextTaskIndexToProcess()
        {
            // Returns -1 when no task but the running one is queued; the running index is skipped
            // at every step.
            lock (_lockObj)
            {
                int index = FindIndex(_queue, (T) => { return T.FirstAttempt; }, _currentTaskIndex);
                if (index < 0)
                {
                    index = FindIndex(_queue, (T) => { return T.Zprava == null; }, _currentTaskIndex);
                    if (index < 0)
                    {
                        // najdi task s nejnizsim datem pro dalsi pokus
                        DateTime dt = DateTime.MaxValue;
                        // Here every task but the running one has a Zprava, since step two found
                        // none without it, and the j check comes first so the running task's
                        // Zprava is never read; on equal dates the earliest index wins.
                        for (int j = 0; j < _queue.Count; j++)
                        {
                            if (j != _currentTaskIndex && _queue[j].Zprava.dat_odesl < dt)
                            {
                                dt = _queue[j].Zprava.dat_odesl;
                                index = j;
                            }
                        }
                    }
                }
                return index;
            }
        }

        /// <summary>
        /// Like List.FindIndex but skips excludedIndex; passing -1 skips nothing.
        /// </summary>
        private static int FindIndex<T>(List<T> list, Predicate<T> match, int excludedIndex)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (i != excludedIndex && match(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        internal static TrzbaTaskResult GetTrzbaTaskResult(Tenant tenant, Guid guid_trzba, TimeSpan timeToWait, IPersistor persistor)
        {
            if (tenant == null)
            {
                throw new ArgumentNullException("tenant");
            }

            TrzbaTask task = null;
            lock (_lockObj)
            {
                // Queue first, cache second, so a finished task stays readable for
                // CACHED_OBJECT_EXPIRATION before the persistor is needed.
                task = _queue.Find((T) => { return T.Trzba.GUID == guid_trzba; });
                if (task == null)
                {
                    task = _cache.Get(guid_trzba.ToString("D")) as TrzbaTask;
                }
            }

            TrzbaTaskResult result = null;
            if (task != null)
            {
                if (!TenantsAreEqual(task.Tenant, tenant))
                {
                    throw new InvalidOperationException(string.Format("Invalid tenant (AisType={0}, AisUrl={1}) for guid_trzba '{2:D}'", 
                        tenant.AisType, tenant.AisUrl, guid_trzba));
                }

                // Polls every 100 ms until the task has a Zprava and is not processing or
                // timeToWait runs out; a zero wait checks once, and a task still not ready yields
                // null.
                DateTime dtTimeOut = DateTime.UtcNow + timeToWait;
                while ((task.Zprava == null || task.IsProcessing) && DateTime.UtcNow < dtTimeOut)
                {
                    Thread.Sleep(100);
                }

                if (task.Zprava != null && !task.IsProcessing)
                {
                    result = new TrzbaTaskResult(task.Zprava, task.Varovani, task.IsClosed, task.IsSuspended);
                }
            }
            else
            {
                if (persistor == null)
                {
                    persistor = ServerContext.GetPersistor(tenant.AisType);
                }
                if (persistor == null)
                {
                    throw new InvalidOperationException(string.Format("No persistor was found for the AIS '{0}'", tenant.AisType));
                }


                DbTrzbaRecord[] trzbaRecords = 
                    persistor.LoadTrzbaRecords(tenant, new DbTrzbaFilter() { GUID = guid_trzba }, null);
                // Exactly one stored trzba must match the GUID; none or several throws.
                if (trzbaRecords.Length != 1)
                {
                    throw new InvalidOperationException(string.Format("Invalid count {0} of trzba records with GUID '{1:D}'", trzbaRecords.Length, guid_trzba));
                }

                DbZpravaRecord latestZprava = null;
                DbZpravaRecord[] zpravaRecords =
                    persistor.LoadZpravaRecords(tenant, guid_trzba, null);
                if (zpravaRecords != null && zpravaRecords.Length > 0)
                {
                    // The result carries the most recently sent Zprava and its warnings, with the
                    // stored trzba's closed and suspended flags.
                    latestZprava = GetLatest(zpravaRecords);
                    DbVarovaniRecord[] varovaniRecords =
                        persistor.LoadVarovaniRecords(tenant, latestZprava.uuid_zpravy, null);

                    result = new TrzbaTaskResult(latestZprava, varovaniRecords, 
                        trzbaRecords[0].Closed, trzbaRecords[0].Suspended);
                }
                else
                {
                    throw new ArgumentException(string.Format("No result for guid_trzba '{0:D}' was found.", guid_trzba));
                }
            }

            return result;
        }

        private static bool TenantsAreEqual(Tenant a, Tenant b)
        {
            // Both AIS type and URL must match ignoring case, so "abc" and "ABC" are the same
            // type.
            return 
                string.Equals(a.AisType, b.AisType, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(a.AisUrl, b.AisUrl, StringComparison.OrdinalIgnoreCase);
        }

        private static DbZpravaRecord GetLatest(DbZpravaRecord[] zpravy)
        {
            DbZpravaRecord latest = null;
            foreach (var zprava in zpravy)
            {
                // Strict comparison keeps the first of records with equal send times; an empty
                // array gives null, which the caller avoids by checking the length.
                if (latest == null || zprava.dat_odesl > latest.dat_odesl)
                {
                    latest = zprava;
                }
            }
            return latest;
        }

        internal static TrzbaTask RemoveTrzbaTask(Tenant tenant, Guid guid_trzba)
        {
            if (tenant == null)
            {
                throw new ArgumentNullException("tenant");
            }

            TrzbaTask task = null;
            lock (_lockObj)
            {
                // Returns the removed task, or null if the GUID is not queued; a cached finished
                // task is left there, and a tenant mismatch throws without removing anything.
                int i = _queue.FindIndex((T) => { return T.Trzba.GUID == guid_trzba; });
                if (i >= 0)
                {
                    task = _queue[i];
                    if (TenantsAreEqual(task.Tenant, tenant))
                    {
                        _queue.RemoveAt(i);
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format("Invalid tenant (AisType={0}, AisUrl={1}) for guid_trzba '{2:D}'",
                            tenant.AisType, tenant.AisUrl, guid_trzba));
                    }
                }
            }
            return task;
        }
    }
}
