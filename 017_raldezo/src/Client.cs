/*
 * Wraps a ClientRaw instance and runs a background start-up pipeline for a server-backed AIS
 * product, while passing many client calls through to it with trace logging. The constructor
 * merges several subjects into one trigger stream that feeds a blocking queue. A long-running task
 * takes from that queue and, on each wakeup, walks these steps in order: product check, server
 * check, manifest fetch, database subscribe, ping warmup, module init, AisStart and hotfix checks.
 * It reports each step on a replayed progress stream. A step that cannot finish pushes a message
 * into the background error subject, and after throttling that message becomes the next trigger,
 * so the loop retries until the ping test passes and sets backgroutInitComplete. Manifest,
 * database id, module-init and hotfix results are read from and stored in caches held by
 * inner.Core, so later calls reuse earlier server answers.
 */
using valvivex.lib;
using valvivex.lib.Common;
using valvivex.update;
using raldezo.Alcatraz;
using raldezo.NCC;
using raldezo.Startup;
using raldezo.Warmup2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using VALVIVEX.Tools.Alcatraz;
using raldezo.VelsaTo;
using raldezo.pcdrctl;
using raldezo.Tokeny;

namespace raldezo
{
	public partial class Client : IClient, IDisposable, IClientGui, IClientDirect, ICoreService, ICoreServiceCommon, IServerInitProgress, IComWsClientParent, ICgmserverServicesParent
	{
		#region private fields
		/// <summary>
		/// Trace switch named after the lower-cased class name, "client". The default value "1"
		/// leaves it enabled unless configuration turns it off, and every Trace.WriteLineIf in this
		/// class tests it.
		/// </summary>
		private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(Client).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(Client).ToString(), "1");
		/// <summary>
		/// PEM public key that the private AisSubscribe passes as the certificate argument when it
		/// creates the database on the server.
		/// </summary>
		private const string CERTIFICATE = "-----BEGIN PUBLIC KEY-----\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC75kSsFqQdmtYRp5FeM4KZIhPy\nFk+cd7/XJ63LH6I+J3lUzEdXf1fqPBp5gtaGoGiVnEGXzmX6eAZQQhrkncvSsK5W\nYTPUY7I9rbot7s+GJZeLCKk+qx1Xn9S/LKRcFY75IctlZMjlUW1A5B2cklL6BAOL\nF7CuSkcQG014Vd7ieQIDAQAB\n-----END PUBLIC KEY-----\n";
		private readonly IValvivexContainer container;
		private readonly ServicesRestarter servicesRestarter;
		private readonly Task task;
		/// <summary>
		/// Cancelled and disposed in Dispose. Its token is given to ClientRaw, the services object
		/// and the background task, so disposing stops all three.
		/// </summary>
		private CancellationTokenSource cts = new CancellationTokenSource();
		/// <summary>
		/// Set once AisStart has actually run, which makes isAisStartCallDemanded false. InitAis
		/// clears it again.
		/// </summary>
		private bool aisStartCalled;
		/// <summary>
		/// Set only by the background task after the ping test succeeds. It ends both the loop and,
		/// through TakeWhile, the trigger subscription.
		/// </summary>
		private bool backgroutInitComplete;
		/// <summary>
		/// Created lazily by the ValvivexAssitConnector getter. Login and VelsaToInitialize act on
		/// it only once it exists.
		/// </summary>
		private ValvivexAssitConnectorAsync valvivexAssitConnector;
		private ICgmserverServices cgmserverServices;
		private IDisposable configurationUpdatedSubscription;
		private bool disposed;
		/// <summary>
		/// Counts background rounds in which at least one module init failed. It is incremented
		/// with Interlocked because the background thread writes it while callers read it through
		/// InitModuleExceptionsRetryCount.
		/// </summary>
		private int initModuleExceptionsRetryCount;
		/// <summary>
		/// Stays null until Init2Xml builds it from the init XML.
		/// </summary>
		private PlanedOperaionKey[] initPlan;

		/// <summary>
		/// Almost every public member forwards to this object. Dispose disposes it and then sets it
		/// to null.
		/// </summary>
		private ClientRaw inner;
		/// <summary>
		/// Built once, on the first round that has a database id and a manifest, and reused in
		/// later rounds.
		/// </summary>
		private PingWarmup pingWarmup;
		private TunnelClient tunnelLogin;
		private IDisposable updateVelsaToConfigurationSubscription;
		private IServerModuleClientUpdate2 updater;
		/// <summary>
		/// Emits one item each time AisStart actually runs inner.AisStart.
		/// </summary>
		private Subject<object> aisStartCalledSubject = new Subject<object>();
		/// <summary>
		/// Messages pushed here are throttled and fed back into the trigger stream, so each failure
		/// schedules another background round.
		/// </summary>
		private Subject<string> backgroundErrorSubject = new Subject<string>();
		/// <summary>
		/// Every configuration change is pushed here. It wakes the background loop and reruns
		/// VelsaToInitialize.
		/// </summary>
		private Subject<string> configurationUpdatedSubject = new Subject<string>();
		/// <summary>
		/// A ReplaySubject, so a subscriber to ProgressObserver that arrives late still receives
		/// every earlier step. It is completed on success and errored if the background task
		/// throws.
		/// </summary>
		private ISubject<PlanedOperaion> progressSubject = new ReplaySubject<PlanedOperaion>();
		private valvivex.lib.cgmserver.ICgmserverInvokerCore3 core;
		/// <summary>
		/// Fed by WaitFormTimerTick to give the background loop extra wakeups.
		/// </summary>
		private ISubject<string> waitFormTimerTickSubject = new Subject<string>();
		#endregion private fields

		#region public constructors
		public Client() : this(new ValvivexContainer()) { }

		public
			Client(IValvivexContainer container)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Client|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

			// A null container is replaced by a new one, so the Resolve calls below always have a
			// target.
			if (container != null)
			{
				this.container = container;
			}
			else
			{
				this.container = new ValvivexContainer();
			}

			// ClientRaw receives the shared cancellation token. It must exist before the
			// subscriptions and the task below, which read it.
			inner = new ClientRaw(this.container, cts.Token);
			try
			{
				// A failed resolve is only traced and leaves updater null. The hotfix step later
				// calls updater inside a try, so such a failure then shows up as a CallUpdate
				// error.
				updater = this.container.Resolve<IServerModuleClientUpdate2>();
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
			}

			// Core is built over this client and shared by the services object and the restarter.
			core = new Core(this);
			// The "warmup" app setting picks the implementation. Any value other than "2",
			// including a missing key, gives CgmserverServices2; exactly "2" gives
			// CgmserverServices.
			cgmserverServices = ConfigurationManager.AppSettings["warmup"] != "2" ? (ICgmserverServices)new CgmserverServices2(cts.Token, core) : new CgmserverServices(this);

			var serverInvokerFactory = this.container.Resolve<valvivex.lib.cgmserver.ICgmserverInvokerFactory>();
			servicesRestarter = new ServicesRestarter(serverInvokerFactory, core);
			var newServerConfig = new ValvivexServerConfigDirect();
			tunnelLogin = new TunnelClient();

			// Queue between the trigger subscription (producer) and the background task
			// (consumer). Its items only signal a wakeup; their text is never inspected.
			var events = new BlockingCollection<string>();
			// Each configuration change reruns VelsaToInitialize. That call does nothing until the
			// connector exists and product, server, database id and manifest are all present.
			updateVelsaToConfigurationSubscription = configurationUpdatedSubject.Subscribe(dummyEvent => VelsaToInitialize());
			// Merges the wakeup sources: configuration changes, a single "init" item so the loop
			// runs once right away, background errors throttled to one per 1000 ms of quiet and
			// capped at 50, and wait-form timer ticks. TakeWhile ends the whole subscription at
			// the first item that arrives after backgroutInitComplete is set.
			configurationUpdatedSubscription = configurationUpdatedSubject
				.Merge(new[] { "init" }.ToObservable())
				.Merge(backgroundErrorSubject.Throttle(TimeSpan.FromMilliseconds(1000)).Take(50))
				.Merge(waitFormTimerTickSubject)
				.TakeWhile(dummy => !backgroutInitComplete)
				.Subscribe(eventName =>
				{
					Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Client.configurationUpdatedSubscription|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), eventName));
					try
					{
						// Add with the token throws OperationCanceledException once disposal has
						// cancelled it. That exception is traced here instead of being raised into
						// the observable.
						events.Add(eventName, token);
					}
					catch (Exception ex)
					{
						Trace.TraceError(ex.ToString());
					}

					Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Client.configurationUpdatedSubscription|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
				});

			// LongRunning asks for a dedicated thread, because the loop blocks in Take for the
			// life of the client. Passing cts.Token means the task never starts if cancellation
			// has already happened.
			task = Task.Factory.StartNew(delegate
			{
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Client.backgroundTask|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
				try
				{
					// The flag is tested first, so no item is taken after completion. Take blocks
					// until a wakeup arrives; once the token is cancelled it throws
					// OperationCanceledException, which the outer catch turns into
					// progressSubject.OnError.
					while (!backgroutInitComplete && !token.IsCancellationRequested && events.Take(token) != null)
					{
						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Client.backgroundTask.iteration|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Client.backgroundTask.iteration - flushing pending events|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						string dummy;
						while (events.TryTake(out dummy, 0, token));
						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - before background obtaining product|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						// Nothing else can run without both an AIS type and a URL. The error
						// message schedules another round.
						if (IsProductMissing())
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|this.IsProductMissing()", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							backgroundErrorSubject.OnNext("this.IsProductMissing()");
							continue;
						}

						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - before background obtaining server|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						// When the server name or port is missing and the call type is tunneled,
						// the lookup is left to a handler of
						// LookupServerInDefferedContextRequested. Otherwise LookupServerIfNeeded
						// is called here.
						if (IsServerMissing())
						{
							if (!IsLookupServerPossibleInDefferedContext())
							{
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|this.IsServerMissing() and LookupServer NOT possible", ssIntf.DisplayName, DateTime.Now.ToString("o")));
								if (LookupServerInDefferedContextRequested != null)
								{
									Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration raising LookupServerInDefferedContextRequested|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
									// Raised on the background thread.
									LookupServerInDefferedContextRequested(this, new EventArgs());
								};
							}
							else
							{
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|this.IsServerMissing() and LookupServer IS possible", ssIntf.DisplayName, DateTime.Now.ToString("o")));
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallLookupServer(), ProgressState.Running));
								try
								{
									LookupServerIfNeeded();
									progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallLookupServer(), ProgressState.Finished));
								}
								catch (Exception e)
								{
									progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallLookupServer(), e));
									Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|this.IsServerMissing()", ssIntf.DisplayName, DateTime.Now.ToString("o")));
									backgroundErrorSubject.OnNext("this.IsServerMissing()");
								}
							}
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - after obtaining server|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ServerName));
						}
						else
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - skipped obtaining server|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ServerName));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallLookupServer(), ProgressState.Skipped));
						}

						// Checked again after the lookup attempt. When
						// ServerInitProgressModel.IsIgnored is set, no retry is scheduled and the
						// loop waits for an outside trigger.
						if (IsServerMissing())
						{
							if (!ServerInitProgressModel.IsIgnored)
							{
								backgroundErrorSubject.OnNext("this.IsServerMissing()");
							}
							continue;
						}

						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - before background obtaining Manifest|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						// Fetches only when no manifest entry is cached. AisGetInfoByUrl stores an
						// entry and pushes a "dbid+manifest" configuration event, which queues
						// another wakeup.
						if (inner.LastManifestResult == null)
						{
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallGetAisInfoByUrl(), ProgressState.Running));
							try
							{
								XmlElement manifest;
								string s1, s2;
								Guid g;
								// The out values are thrown away; only the caching done inside
								// AisGetInfoByUrl matters here.
								AisGetInfoByUrl(out manifest, out s1, out s2, out g);
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallGetAisInfoByUrl(), ProgressState.Finished));
							}
							catch (Exception ex)
							{
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|AisGetInfoByUrl EXCEPTION|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ex.ToString()));
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallGetAisInfoByUrl(), ex));
								backgroundErrorSubject.OnNext(ex.ToString());
							}
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - after background obtaining Manifest|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						}
						else
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - skipped background obtaining Manifest|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallGetAisInfoByUrl(), ProgressState.Skipped));
						}

						// Still having no entry means the fetch failed, so another round is
						// scheduled.
						if (inner.LastManifestResult == null)
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|this.LastManifestResult == null|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), inner.LastManifestResult));
							backgroundErrorSubject.OnNext("this.LastManifestResult == null");
							continue;
						}

						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - before creating db|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						// dbId is null when the cached entry holds Guid.Empty. A server that
						// answered without a database therefore leads to AisSubscribe creating
						// one.
						if (!dbId.HasValue)
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - calling this.AisSubscribe()|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisSubscribe(), ProgressState.Running));
							try
							{
								AisSubscribe();
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisSubscribe(), ProgressState.Finished));
							}
							catch (Exception ex)
							{
								Trace.WriteLine(ex.ToString());
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisSubscribe(), ex));
								// Unlike the other steps, a subscribe failure is rethrown. It
								// leaves the loop, the outer catch errors the progress stream, and
								// no further rounds run.
								throw;
							}
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - after creating db|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						}
						else
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - skipped creating db|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisSubscribe(), ProgressState.Skipped));
						}

						// Manifest is null whenever the cached database id is empty, even if
						// manifest XML was returned.
						if (Manifest == null)
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|this.Manifest == null|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dbId.HasValue));
							backgroundErrorSubject.OnNext("this.Manifest == null");
							continue;
						}

						if (pingWarmup == null)
						{
							// dbId.Value is safe here because a non-null Manifest implies a
							// non-empty cached database id.
							pingWarmup = new PingWarmup(GetServerModules(), ServerName, ServerPort, dbId.Value, Manifest, AisType, AisUrl);
						}
						// The warmup is started here, but its outcome is tested only at the end of
						// the round, after module init, AisStart and the hotfix checks have run.
						if (pingWarmup.IsPingWarmupDemanded)
						{
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallPingWarmup(), ProgressState.Running));
							pingWarmup.StartPingWarmup();
						}

						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - is AisInitModuleNeeded - module|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						// Failures are collected instead of stopping the loop, so every module
						// gets its init attempt in this round.
						var initModuleExceptions = new Queue<Exception>();
						foreach (var m in inner.Modules)
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - performin AisInitModule|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), m.ModuleName, m.Version));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisInitModule(m.ModuleName, m.Version), ProgressState.Running));
							try
							{
								// AisInitModule throws when there is no database id or the
								// manifest does not show the module as deployed. Earlier answers
								// come from the cache in inner.Core.
								AisInitModule(m.ModuleName, m.Version);
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisInitModule(m.ModuleName, m.Version), ProgressState.Finished));
							}
							catch (Exception ex)
							{
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - performin AisInitModule.EXCEPTION|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), m.ModuleName, m.Version));
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisInitModule(m.ModuleName, m.Version), ex));
								Trace.WriteLine(ex.ToString());
								initModuleExceptions.Enqueue(ex);
								continue;
							}
						}
						// Any failed module ends the round before AisStart. The counter lets
						// callers see how many such rounds there were.
						if (initModuleExceptions.Count > 0)
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|initModuleExceptions.Count > 0", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							backgroundErrorSubject.OnNext("InitModule failed");
							Interlocked.Increment(ref initModuleExceptionsRetryCount);
							continue;
						}

						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - before aisstart|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						// True only when serial, licence and at least one product code are set and
						// AisStart has not yet run.
						if (isAisStartCallDemanded)
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - calling this.AisStart()|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisStart(), ProgressState.Running));
							try
							{
								AisStart();
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisStart(), ProgressState.Finished));
							}
							catch (Exception ex)
							{
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|!this.aisStartCalled", ssIntf.DisplayName, DateTime.Now.ToString("o")));
								Trace.WriteLine(ex.ToString());
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisStart(), ex));
								backgroundErrorSubject.OnNext(ex.ToString());
							}
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - after aisstart|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						}
						else
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - skipped aisstart|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallAisStart(), ProgressState.Skipped));
						}

						//hotfix begin
						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - is module upgraded needed|{1}|this.IsProductMissing()", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						// When IsUpdateDemanded returns true it also pushes a background error
						// itself, which already schedules another round.
						if (IsUpdateDemanded)
						{
							// Lower-cased names of the deployed modules; this is the product list
							// sent to the updater.
							var product2Update = GetUsedHotfixNames();
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - starting CallUpdate|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallUpdate(), ProgressState.Running));
							try
							{
								// One request is built from server, serial, licence and manifest.
								// It is cloned for each per-module query below, so every query
								// gets its own copy.
								var updaterrequest = updater.GetWebRequest(inner.ServerName, inner.ServerPort, inner.Serial, inner.Licence, true, Manifest);
								// The combined query for all names runs every time this branch is
								// taken. Its result is stored only if no combined result is cached
								// yet.
								var hxresult = updater.IsUpdateHotfixNeeded(inner.ProductCode, product2Update, true, updaterrequest, HotfixUpdater.GetUpgradeStrategyForModules());
								CachedHotfixResult allResult;
								if (!inner.Core.TryGetAllModulesHotfixResult(out allResult))
								{
									allResult = new CachedHotfixResult(hxresult);
									Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - SetAllModulesHotfixResult|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hxresult == null ? "null" : hxresult.OuterXml));
									inner.Core.SetAllModulesHotfixResult(allResult);
								}
								// Only names with no cached per-module result are queried, so a
								// name cached in an earlier round is skipped.
								var hotfixNamesToCache = GetHotfixNamesToCache();
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - hotfixNamesToCache|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixNamesToCache == null ? -1 : hotfixNamesToCache.Length));
								if (hotfixNamesToCache.Length > 0)
								{ //individualni nastaveni po modulech
									Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - creating valvivex.update.FetchData|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), product2Update.Length));
									foreach (var hotfixNameToCache in hotfixNamesToCache)
									{
										Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - hotfixNameToCache|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixNameToCache));
										CachedHotfixResult value;
										if (!inner.Core.TryGetHotfixResult(hotfixNameToCache, out value))
										{
											var updaterrequest2 = (XmlElement)updaterrequest.Clone();
											Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - call updater.IsUpdateHotfixNeeded|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), inner.ProductCode, hotfixNameToCache));
											Trace.WriteLineIf(ssIntf.Enabled, updaterrequest2 == null ? "null" : updaterrequest2.OuterXml);
											// Single-name query for this module. Its result is
											// cached under the name, and IsUpdateDemanded turns
											// false once every used name is cached.
											var hxresult2 = updater.IsUpdateHotfixNeeded(inner.ProductCode, new[] { hotfixNameToCache }, true, updaterrequest2, HotfixUpdater.GetUpgradeStrategyForModules());
											Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|updater.IsUpdateHotfixNeeded|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), inner.ProductCode, hotfixNameToCache, updaterrequest2 == null ? "null" : updaterrequest2.OuterXml));
											var result = new CachedHotfixResult(hxresult2);
											Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - SetHotfixResult|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixNameToCache));
											inner.Core.SetHotfixResult(hotfixNameToCache, result);
										}
									}
								}
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallUpdate(), ProgressState.Finished));
							}
							catch (Exception ex)
							{
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - EX CallUpdate|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ex));
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallUpdate(), ex));
								backgroundErrorSubject.OnNext(ex.ToString());
							}
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - end CallUpdate|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						}
						else
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration - skipping CallUpdate|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallUpdate(), ProgressState.Skipped));
						}
						//hotfix end

						if (isAisStartCallDemanded)
						{
							// AisStart still being demanded here means it failed this round. The
							// error schedules another attempt.
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|isAisStartCallDemanded", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							backgroundErrorSubject.OnNext("AisStart failed");
						}
						else if (IsUpdateDemanded)
						{
							backgroundErrorSubject.OnNext("hotfixNamesToCache2.Length > 0"); //musime jit v update - let it do that
						}
						else
						{
							Exception exception;
							// The ping warmup is tested only when neither AisStart nor an update
							// is pending. The wait uses the cancellation wait handle and 200 as
							// given, and a failure schedules another round.
							if (!pingWarmup.TestPingWarmup(token.WaitHandle, 200, out exception))
							{
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|ping selhal", ssIntf.DisplayName, DateTime.Now.ToString("o")));
								backgroundErrorSubject.OnNext("ping selhal");
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallPingWarmup(), exception));
							}
							else
							{
								progressSubject.OnNext(new PlanedOperaion(PlanedOperaionKey.CallPingWarmup(), ProgressState.Finished));
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration|backgroutInitComplete = true|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
								// Ends the loop. The trigger subscription completes at its next
								// item.
								backgroutInitComplete = true;
								// Completing the replay subject tells progress observers that
								// start-up has finished.
								progressSubject.OnCompleted();
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Client.backgroundTask.iteration|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Reached by a rethrown AisSubscribe failure, by a cancelled Take during
					// disposal, or by any exception outside the per-step catches. The progress
					// stream ends with that error.
					Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.EXCEPTION|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
					Trace.WriteLine(ex.ToString());
					progressSubject.OnError(ex);
				}
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Client.backgroundTask|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			}, cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Client|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}
		#endregion public constructors

		#region public events
		/// <summary>
		/// Raised from the background thread when the server is missing and the call type is
		/// Tunneled, so a handler can perform the lookup outside the background loop.
		/// </summary>
		public event EventHandler LookupServerInDefferedContextRequested;
		#endregion public events

		#region public properties
		public string AisDbId
		{
			// Returns the database id as 32 hex digits without hyphens ("N" format). It is empty
			// when there is no cached entry or the entry's id is Guid.Empty.
			get { return dbId.HasValue && !Guid.Empty.Equals(dbId.Value) ? dbId.Value.ToString("N") : string.Empty; }
		}

		public string AisType
		{
			get { return inner.AisType; }
		}

		public string AisUrl
		{
			get { return inner.AisUrl; }
		}

		/// <summary>
		/// Read by callers on other threads while the background task sets it.
		/// </summary>
		public bool BackgroutInitComplete
		{
			get { return backgroutInitComplete; }
		}

		public ValvivexAssitConnectorAsync ValvivexAssitConnector
		{
			get
			{
				// The first access creates the connector and logs it in with inner.UserId. Every
				// access, including later ones, reruns VelsaToInitialize.
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ValvivexAssitConnector.get|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
				if (valvivexAssitConnector == null)
				{
					Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|creating|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), valvivexAssitConnector));
					valvivexAssitConnector = new ValvivexAssitConnectorAsync();
					valvivexAssitConnector.Login(inner.UserId);
				}
				VelsaToInitialize();
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ValvivexAssitConnector.get|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), valvivexAssitConnector));
				return valvivexAssitConnector;
			}
		}

		public ICgmserverServices CgmserverServices
		{
			get { return cgmserverServices; }
		}

		public string ValvivexServerUrl
		{
			get
			{
				LookupServerIfNeeded();
				return IsServerMissing() ? string.Empty : string.Format("https://{0}:{1}/", ServerName, ServerPort);
			}
		}

		public ClientRaw clientRaw { get { return inner; } }

		/// <summary>
		/// Stored on the tunnel client. Throughout this class a null or Missing.Value handle counts
		/// as absent, which selects the no-handle flag for modules and the Direct call type for
		/// "PCDOKTOR".
		/// </summary>
		public object ComMsmHandle
		{
			get
			{
				var result = tunnelLogin.ComMsmHandle;
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Client.getComMsmHandle|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), result));
				return result;
			}
			set
			{
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Client.setComMsmHandle|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), value));
				tunnelLogin.ComMsmHandle = value;
			}
		}

		public int InitModuleExceptionsRetryCount
		{
			get
			{
				return initModuleExceptionsRetryCount;
			}
		}

		public PlanedOperaionKey[] InitPlan
		{
			get
			{
				return initPlan;
			}
		}

		public bool IsUpdateDemanded
		{
			get
			{
				// Returns true if at least one deployed module's hotfix name has no cached
				// per-module result, but only when licence and serial are set. As a side effect it
				// pushes a background error for the first uncached name found, so each read that
				// returns true schedules another background round.
				var isDemanded = false;
				var hotfixNamesToCache2 = GetUsedHotfixNames();
				if ((hotfixNamesToCache2.Length > 0) && !string.IsNullOrWhiteSpace(inner.Licence) && !string.IsNullOrWhiteSpace(inner.Serial))
				{
					foreach (var hxName in hotfixNamesToCache2)
					{
						CachedHotfixResult dummy;
						if (!inner.Core.TryGetHotfixResult(hxName, out dummy))
						{
							Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Client.backgroundTask.iteration.continue|{1}|hotfixNamesToCache2.Length > 0|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixNamesToCache2.Length, hxName));
							backgroundErrorSubject.OnNext("hotfixNamesToCache2.Length > 0");
							isDemanded = true;
							break;
						}
					}
				}

				return isDemanded;
			}
		}

		public XmlElement Manifest
		{
			get
			{
				// Returns the cached AIS manifest only when the cache entry carries a non-empty
				// database id; otherwise it returns null, even if manifest XML was cached.
				XmlElement result = null;
				var aisDataCacheEntry = inner.LastManifestResult;
				if (aisDataCacheEntry != null && Guid.Empty != aisDataCacheEntry.AisDbId)
				{
					result = aisDataCacheEntry.AisManifest;
				}

				return result;
			}
		}

		public IInitModule[] Modules
		{
			get
			{
				return inner.Modules;
			}
		}

		/// <summary>
		/// The same replay subject the background task writes to, so a subscriber receives every
		/// step whether it subscribes early or late.
		/// </summary>
		public IObservable<PlanedOperaion> ProgressObserver
		{
			get { return progressSubject; }
		}

		public string ServerName
		{
			get
			{
				return inner.ServerName;
			}
		}

		public string ServerPort
		{
			get
			{
				return inner.ServerPort;
			}
		}

		public string Serial
		{
			get
			{
				return inner.Serial;
			}
		}

		public string Licence
		{
			get
			{
				return inner.Licence;
			}
		}

		public string LsmClid
		{
			get
			{
				return inner.LsmClid;
			}
		}

		#endregion public properties

		#region private properties

		private Guid? dbId
		{
			get
			{
				// Follows the same rule as Manifest: null when there is no entry or the entry
				// holds Guid.Empty.
				Guid? result = null;
				var aisDataCacheEntry = inner.LastManifestResult;
				if (aisDataCacheEntry != null && Guid.Empty != aisDataCacheEntry.AisDbId)
				{
					result = aisDataCacheEntry.AisDbId;
				}

				return result;
			}
		}

		private bool isAisStartCallDemanded
		{
			get
			{
				// Combines the inputs that AisStart needs with the run-once flag. A null
				// ProductCodes counts as having no product codes.
				return !string.IsNullOrWhiteSpace(inner.Serial) && !string.IsNullOrWhiteSpace(inner.Licence) && inner.ProductCodes != null &&
								inner.ProductCodes.Length > 0 && !aisStartCalled;
			}
		}

		private CancellationToken token
		{
			get
			{
				// After Dispose, cts.Token throws ObjectDisposedException. A token that is already
				// cancelled is returned instead, so the background task and the trigger
				// subscription see cancellation rather than an exception.
				try
				{
					return cts.Token;
				}
				catch (ObjectDisposedException e)
				{
					Trace.TraceError(e.ToString());
					return new CancellationToken(true);
				}
			}
		}
		#endregion private properties

		#region public methods

		public Dictionary<string, int> Module
		{
			get
			{
				// Built fresh on each read. Two modules with the same name make Dictionary.Add
				// throw ArgumentException.
				var result = new Dictionary<string, int>();
				foreach (var m in Modules)
				{
					result.Add(m.ModuleName, m.Version);
				}

				return result;
			}
		}

		public XmlElement AisBackupGetManifest()
		{
			return inner.AisBackupGetManifest();
		}

		/// <summary>
		/// Serves the answer from the manifest cache in inner.Core when it has an entry for inner.
		/// Otherwise it asks the server, caches the id, manifest and success flag, and pushes a
		/// "dbid+manifest" event. On a cache hit, server name and port come from inner rather than
		/// from the cache.
		/// </summary>
		public bool AisGetInfoByUrl(out XmlElement AisManifest, out string ServerName, out string ServerPort, out Guid AisDbId)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisGetInfoByUrlWithAisInit|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), AisType, AisUrl));
			bool result;
			AisGetInfoByUrlCacheEntry cachedResult;
			if (!inner.Core.TryGetManifest(inner, out cachedResult))
			{
				result = inner.AisGetInfoByUrl(out AisManifest, out ServerName, out ServerPort, out AisDbId);
				inner.Core.SetManifest(inner, new AisGetInfoByUrlCacheEntry(AisDbId, AisManifest, result));
				configurationUpdatedSubject.OnNext("dbid+manifest");

			}
			else
			{
				result = cachedResult.Result;
				AisManifest = cachedResult.AisManifest;
				ServerName = inner.ServerName;
				ServerPort = inner.ServerPort;
				AisDbId = cachedResult.AisDbId;
			}


			return result;
		}

		/// <summary>
		/// Sets the AIS type and URL on inner before the lookup. Unlike InitAis, it does not clear
		/// aisStartCalled or backgroutInitComplete and pushes no "aisType" event.
		/// </summary>
		public bool AisGetInfoByUrlWithAisInit(string AisType, string AisUrl, out XmlElement AisManifest, out string ServerName, out string ServerPort, out Guid AisDbId)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisGetInfoByUrlWithAisInit|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), AisType, AisUrl));
			inner.InitAis(AisType, AisUrl);
			LookupServerIfNeeded();
			var result = AisGetInfoByUrl(out AisManifest, out ServerName, out ServerPort, out AisDbId);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AisGetInfoByUrlWithAisInit|{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("o"), AisType, AisUrl, result, ServerName, ServerPort));
			return result;
		}

		/// <summary>
		/// Calls inner directly, bypassing both the deployment check and the result cache that the
		/// background loop uses.
		/// </summary>
		public XmlElement
		AisInitModule(Guid dbId, string ModuleName, int ModuleVersion)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisInitModule|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dbId, ModuleName, ModuleVersion));
			var result = inner.AisInitModule(dbId, ModuleName, ModuleVersion);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AisInitModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result != null ? result.OuterXml : "null"));
			return result;
		}

		public void AisStart()
		{
			// dbId.Value throws InvalidOperationException when no non-empty database id is cached.
			AisStart(dbId.Value, inner.Serial, inner.Licence, inner.ProductCodes);
		}

		public void AisStart(Guid dbId, string serial, string key, string[] productCode)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisStart|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dbId, serial, key != null, string.Join(",", productCode)));
			// Runs inner.AisStart at most once until InitAis clears the flag. The flag is set only
			// after inner returns, so a start that throws can be tried again. It then notifies
			// aisStartCalledSubject and pushes a "serial+licence" event.
			if (!aisStartCalled)
			{
				inner.AisStart(dbId, serial, key, productCode);
				aisStartCalled = true;
				aisStartCalledSubject.OnNext(new object());
				configurationUpdatedSubject.OnNext("serial+licence");
			}
			else
			{
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|AisStart already called|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AisStart|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}

		public Guid AisSubscribe(out XmlElement AisManifest, string AisType, string AisUrl, string Certificate)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisSubscribe|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), AisType, AisUrl, Certificate));
			var result = inner.AisSubscribe(out AisManifest, AisType, AisUrl, Certificate);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AisSubscribe|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result, AisManifest != null ? AisManifest.OuterXml : ""));
			return result;
		}

		public void AlcatrazChangePassword(string oldPassword, string newPassword, string publicKey, string encryptedPrivateKey, out string newEncryptedPrivateKey)
		{
			// Passwords are logged only as null checks. Password change and reset go to
			// SecretManagerAdaptor rather than to inner.
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazChangePassword|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), oldPassword == null, newPassword == null, publicKey, encryptedPrivateKey));
			SecretManagerAdaptor.AlcatrazChangePassword(oldPassword, newPassword, publicKey, encryptedPrivateKey, out newEncryptedPrivateKey);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazChangePassword|{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("o"), oldPassword == null, newPassword == null, publicKey, encryptedPrivateKey, newEncryptedPrivateKey));
		}

		public void AlcatrazDeleteCredential(int hwnd, string target)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazDeleteCredential|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target));
			inner.AlcatrazDeleteCredential(hwnd, target);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazDeleteCredential|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target));
		}

		public void AlcatrazGenerate(string password, out string publicKey, out string encrypterPrivateKey)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazGenerate|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null));
			inner.AlcatrazGenerate(password, out publicKey, out encrypterPrivateKey);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazGenerate|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null, publicKey, encrypterPrivateKey));
		}

		public string[] AlcatrazGetTargets(int hwnd, string zamId, string publicKey)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazGetTargets|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, zamId, publicKey));
			var result = inner.AlcatrazGetTargets(hwnd, zamId, publicKey);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazGetTargets|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, zamId, publicKey, result != null ? string.Join("|", result) : null));
			return result;
		}

		public ISimpleCredential AlcatrazLoadCredential(int hwnd, string target)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoadCredential|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target));
			var result = inner.AlcatrazLoadCredential(hwnd, target);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoadCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target, result));
			return result;
		}

		public ISimpleCredential AlcatrazLoadCredentialUser(int hwnd, string publicKey, string encryptedPrivateKey, string userId, string authUserId, string alcatrazPassword, string target)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazLoadCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, publicKey, encryptedPrivateKey, userId, authUserId, alcatrazPassword != null, target));
			var result = inner.AlcatrazLoadCredentialUser(hwnd, publicKey, encryptedPrivateKey, userId, authUserId, alcatrazPassword, target);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazLoadCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, publicKey, encryptedPrivateKey, userId, authUserId, alcatrazPassword != null, target, result != null ? string.Format("{0}:{1}", result.LoginName, result.Password != null) : null));
			return result;
		}

		public void AlcatrazLogin(string password, string publicKey, string encryptedPrivateKey)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazLogin|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null, publicKey, encryptedPrivateKey));
			inner.AlcatrazLogin(password, publicKey, encryptedPrivateKey);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazLogin|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null, publicKey, encryptedPrivateKey));
		}

		public void AlcatrazResetPassword(string password, out string publicKey, out string encryptedPrivateKey)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazResetPassword|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null));
			SecretManagerAdaptor.AlcatrazResetPassword(password, out publicKey, out encryptedPrivateKey);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazResetPassword|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null, publicKey, encryptedPrivateKey));
		}

		public void AlcatrazSaveCredential(int hwnd, string target, string loginName, string password)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazSaveCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target, password == null));
			inner.AlcatrazSaveCredential(hwnd, target, loginName, password);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazSaveCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target, password == null));
		}

		public void AlcatrazSaveCredentialUser(int hwnd, string publicKey, string encryptedPrivateKey, string alcatrazPassword, string userId, string authUserId, string target, string loginName, string password)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AlcatrazSaveCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, publicKey, encryptedPrivateKey, alcatrazPassword != null, userId, authUserId, target, loginName, password != null));
			inner.AlcatrazSaveCredentialUser(hwnd, publicKey, encryptedPrivateKey, alcatrazPassword, userId, authUserId, target, loginName, password);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AlcatrazSaveCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, publicKey, encryptedPrivateKey, alcatrazPassword != null, userId, authUserId, target, loginName, password != null));
		}

		public IObservable<IProgress> Backup(string targetFile, string backupType, Guid? dbid, out Guid jobid)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Backup|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), targetFile, backupType, dbid));
			// Forwarded to inner; the job id comes back through the out parameter.
			var result = inner.Backup(targetFile, backupType, dbid, out jobid);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Backup|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), targetFile, backupType, dbid, jobid));
			return result;
		}

		public void Cancel(object token)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Cancel|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), token));
			inner.Cancel(token);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Cancel|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}

		public object CreateModule(string moduleName)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+CreateModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleName));
			object module;
			// Reuses a module object that already exists. Otherwise it asks inner to create the
			// module with the current database id and manifest, and returns null if the object
			// still cannot be found.
			if (!inner.TryGetModuleObject(moduleName, out module))
			{
				// handle is a flag that is true when no COM handle is set (null or Missing.Value);
				// it is not the handle itself.
				var handle = ComMsmHandle == null || Missing.Value.Equals(ComMsmHandle);
				inner.CreateModules(new[] { moduleName }, AisDbId, Manifest, handle);
				if (!inner.TryGetModuleObject(moduleName, out module))
				{
					module = null;
				}
			}

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-CreateModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), (module != null)));
			return module;
		}

		public void Dispose()
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Dispose|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			try
			{
				if (!disposed)
				{
					// Cancellation runs only once. It wakes the background task's blocking Take,
					// so the wait below can finish.
					cts.Cancel();
					cts.Dispose();
					disposed = true;
				}

				try
				{
					// Waits at most 3000 ms. If the task is still running after that, disposal
					// continues without it.
					if (!task.Wait(3000))
					{
						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Wait...NOT successfull, unfortunatelly ignoring|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
					}

					Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Wait...done|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|this.task.Wait.EXCEPTION|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
					Trace.WriteLine(e.ToString());
				}

				// Subscriptions are disposed after the task wait and before inner, and set to
				// null, so a second Dispose skips them.
				if (updateVelsaToConfigurationSubscription != null)
				{
					updateVelsaToConfigurationSubscription.Dispose();
					updateVelsaToConfigurationSubscription = null;
				}

				if (configurationUpdatedSubscription != null)
				{
					configurationUpdatedSubscription.Dispose();
					configurationUpdatedSubscription = null;
				}

				// inner is disposed last because the background task and the subscriptions call
				// into it until they stop.
				if (inner != null)
				{
					inner.Dispose();
					inner = null;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
			finally
			{
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Dispose|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			}
		}

		public string GetAisUrl()
		{
			// Returns inner's AIS URL. The call before it only logs when the server is missing.
			LookupServerIfNeeded();
			return AisUrl;
		}

		public string GetCgmserverDir()
		{
			// Reads the td attribute from the manifest's deploy/product entry that has the fixed
			// product code and an s element whose hn attribute is empty. The result is an empty
			// string when server name, port or manifest is missing, or when the attribute is
			// absent.
			string result = string.Empty;
			XmlElement manifestAis;
			string AisServerName;
			string AisServerPort;
			Guid AisDbId;
			AisGetInfoByUrl(out manifestAis, out AisServerName, out AisServerPort, out AisDbId);
			Trace.WriteLine(string.Format("https://{0}:{1}/|{2}", AisServerName, AisServerPort, Guid.Empty.Equals(AisDbId) ? "" : AisDbId.ToString("N")));
			if (!string.IsNullOrWhiteSpace(AisServerName) && !string.IsNullOrWhiteSpace(AisServerPort) && manifestAis != null)
			{
				const string expression = "deploy/product[@productCode='{8FE2C676-72E8-4024-9066-710FE32112E8}']/s[@hn='']/@td";
				XmlAttribute aisAttributeTransferDir = manifestAis.SelectSingleNode(expression) as XmlAttribute;
				if (aisAttributeTransferDir != null)
				{
					result = aisAttributeTransferDir.Value;
				}
			}

			return result;
		}

		public string GetCgmserverUrl(string requiredServerModuleProductCode, string requiredServerModuleMinVersion)
		{
			string result = string.Empty;
			XmlElement manifestAis;
			string AisServerName;
			string AisServerPort;
			Guid AisDbId;
			AisGetInfoByUrl(out manifestAis, out AisServerName, out AisServerPort, out AisDbId);
			var aisUrl = string.Format("https://{0}:{1}/|{2}", AisServerName, AisServerPort, Guid.Empty.Equals(AisDbId) ? "" : AisDbId.ToString("N"));
			Trace.WriteLine(aisUrl);
			if (!string.IsNullOrWhiteSpace(AisServerName) && !string.IsNullOrWhiteSpace(AisServerPort))
			{
				if (string.IsNullOrWhiteSpace(requiredServerModuleProductCode))
				{
					result = aisUrl;
				}
				else if (manifestAis != null)
				{
					// Only the first matching pv attribute is checked.
					string expression = "deploy/product[@productCode='" + requiredServerModuleProductCode + "']/s/@pv";
					XmlAttribute aisAttributeTransferDir = manifestAis.SelectSingleNode(expression) as XmlAttribute;
					if (aisAttributeTransferDir != null)
					{
						Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|ComDatabaseClient.GetCgmserverUrl|foundproduct|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
						if (string.IsNullOrWhiteSpace(requiredServerModuleMinVersion))
						{
							result = aisUrl;
						}
						else
						{
							Version aisVersion;
							Version requiredVersion;
							// If either version text fails to parse, the result stays empty.
							// Version treats missing parts as lower, so a manifest version "2.1"
							// is below a minimum of "2.1.0" and fails it, while "2.2" meets
							// "2.1.5".
							if (Version.TryParse(aisAttributeTransferDir.Value, out aisVersion) && Version.TryParse(requiredServerModuleMinVersion, out requiredVersion))
							{
								Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|ComDatabaseClient.GetCgmserverUrl|versions|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), aisVersion, requiredVersion));
								if ((aisVersion.CompareTo(requiredVersion) >= 0))
								{
									result = aisUrl;
								}
							}
						}
					}
				}
			}

			return result;
		}

		public void Init(string serverName, string serverPort)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Init|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), serverName, serverPort));
			// Sets server name and port. The event wakes the background loop, so a round that
			// stopped on a missing server can go on.
			inner.Init(serverName, serverPort);
			configurationUpdatedSubject.OnNext("cli+serverName+serverPort");
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Init|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), serverName, serverPort));
		}

		public IObservable<XmlElement> Init2(IInitStruct initStruct)
		{
			var uid = Guid.NewGuid().ToString("N");
			// Key is logged only as a null check.
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Init2|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}", ssIntf.DisplayName, DateTime.Now.ToString("o"), uid, initStruct.AisType, initStruct.AisUrl, initStruct.Certificate, initStruct.Key != null, string.Join(";", initStruct.Products), initStruct.Serial, initStruct.ServerName, initStruct.ServerPort, string.Join(";", initStruct.Modules.Select(m => string.Format("{0}-{1}", m.ModuleName, m.Version)))));
			var result = inner.Init2(initStruct);
			// Lookup errors are swallowed by TryLookupServerIfNeeded, so Init2 still returns
			// inner's observable.
			TryLookupServerIfNeeded();
			configurationUpdatedSubject.OnNext("licence+serial+product+modules");
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Init2|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
			return result;
		}

		public IObservable<XmlElement> Init2Xml(XmlElement initstructXml)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Init2Xml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), initstructXml.OuterXml));
			// The InitPlan is built before inner receives the XML. Run is called last, after the
			// configuration event has been pushed.
			initPlan = PlanedOperaionKey.GeneratePlanFromInitXml(initstructXml);
			var result = inner.Init2Xml(initstructXml);
			TryLookupServerIfNeeded();
			configurationUpdatedSubject.OnNext("licence+serial+product+modules");
			cgmserverServices.Run();
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Init2Xml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
			return result;
		}

		public void InitAis(string aisType, string aisUrl)
		{
			// Switches the AIS and clears aisStartCalled and backgroutInitComplete, so AisStart is
			// demanded again and BackgroutInitComplete reports false.
			inner.InitAis(aisType, aisUrl);
			aisStartCalled = false;
			backgroutInitComplete = false;
			TryLookupServerIfNeeded();
			configurationUpdatedSubject.OnNext("aisType");
		}

		public void InitializeModule(string moduleName, object o)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+InitializeModule|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleName, o));
			// Same no-handle flag as in CreateModule.
			var handle = ComMsmHandle == null || Missing.Value.Equals(ComMsmHandle);
			inner.InitializeModule(AisDbId, Manifest, handle, moduleName, o);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-InitializeModule|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleName, o));
		}

		public XmlDocument LoadManifestFromArchive(string archiveFilePath)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoadManifestFromArchive|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), archiveFilePath));
			var result = inner.LoadManifestFromArchive(archiveFilePath);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoadManifestFromArchive|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), archiveFilePath, result != null ? result.OuterXml : "null"));
			return result;
		}

		public void Login(string userId)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Login|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), userId));
			// Logs the user into inner, and into the assistant connector only if it has already
			// been created. A connector created later is logged in with inner.UserId by the
			// getter.
			inner.Login(userId);
			if (valvivexAssitConnector != null)
			{
				valvivexAssitConnector.Login(userId);
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Login|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), userId));
		}

		public void LookupServerIfNeeded()
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LookupServerIfNeeded|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			// Performs no lookup. When the server name or port is missing, it passes an
			// ApplicationException to ValvivexContainer.LogException and returns without throwing.
			if (IsServerMissing())
			{
				ValvivexContainer.LogException(new ApplicationException("LookupServerIfNeeded IsServerMissing"));
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LookupServerIfNeeded|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}

		public int NccCustomerData(XmlDocument xmlInput, out XmlDocument xmlOutput)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+NccCustomerData|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			// Preset to null so the catches can tell whether the factory has already written
			// output.
			xmlOutput = null;
			var result = 0;
			try
			{
				using (NccFaktory nccFaktory = new NccFaktory(inner))
				{
					result = nccFaktory.NccCustomerData(xmlInput, out xmlOutput);
				}
			}
			catch (NccException nccEx)
			{
				result = nccEx.ErrorCode;
				if (xmlOutput == null)
				{
					xmlOutput = nccEx.ToXml();
				}
			}
			catch (Exception ex)
			{
				NccException nccEx = new NccException(ex);
				if (xmlOutput == null)
				{
					xmlOutput = nccEx.ToXml();
				}
				throw nccEx;
			}

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-NccCustomerData|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
			return result;
		}

		public int GetTokenStr(string xmlIdent, bool fromCache, out string tokenInfo)
		{
			// Reads xmlIdent as XML and asks a TokenFactory over clientRaw for the token. Both the
			// reader and the factory are disposed before the result returns.
			using (var reader = XmlReader.Create(new StringReader(xmlIdent)))
			{
				using (var token = new TokenFactory(clientRaw))
				{
					return token.GetToken(reader, fromCache, out tokenInfo);
				}
			}
		}

		public void ReInitializeModules()
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ReInitializeModules|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			var handle = ComMsmHandle == null || Missing.Value.Equals(ComMsmHandle);
			// When no database id or manifest is cached, it first reads the AIS info again. If
			// that fails, it subscribes a database and tries once more, and throws
			// InvalidOperationException if that also fails.
			if (string.IsNullOrWhiteSpace(AisDbId) || Manifest == null)
			{
				string AisServerName;
				string AisServerPort;
				Guid AisDbId;
				XmlElement AisManifest;
				if (AisGetInfoByUrlWithAisInit(AisType, AisUrl, out AisManifest, out AisServerName, out AisServerPort, out AisDbId))
				{
					AisDbId.ToString("N");
				}
				else
				{
					AisSubscribe();
					if (AisGetInfoByUrlWithAisInit(AisType, AisUrl, out AisManifest, out AisServerName, out AisServerPort, out AisDbId))
					{
						AisDbId.ToString("N");
					}
					else
					{
						throw new InvalidOperationException(string.Format("Selhala inicializace postgres dataáze pro {0} {1}", AisType, AisUrl));
					}
				}
			}

			// AisDbId and Manifest here are the properties, not the local of the same name, and
			// read from the cache refreshed above.
			inner.ReInitializeModules(AisDbId, Manifest, handle);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ReInitializeModules|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}

		public string ResolveValvivexServerRootDir()
		{
			return inner.ResolveValvivexServerRootDir();
		}

		public bool RestartServices(int hwnd)
		{
			return servicesRestarter.RestartServices(hwnd);
		}

		public bool RestartSubservices(int hwnd)
		{
			return servicesRestarter.RestartSubservices(hwnd);
		}

		public IObservable<IProgress> Restore(string sourceFile, string restoreType, Guid? dbid, string g2ServerLocation, out Guid jobid)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Restore|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), sourceFile, restoreType, dbid, g2ServerLocation));
			var result = inner.Restore(sourceFile, restoreType, dbid, g2ServerLocation, out jobid);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Restore|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result, jobid));
			return result;
		}

		public void SetLicence(Stream licenceXml)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+SetLicence|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			inner.SetLicence(licenceXml);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-SetLicence|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}

		public bool TryAisInitModule(string dbIdText, string ModuleName, int ModuleVersion, out XmlElement resultDoc)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TryAisInitModule|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dbIdText, ModuleName, ModuleVersion));
			// Returns false without calling the server when the manifest does not show the module
			// as deployed. Guid.Parse throws FormatException for text that is not a GUID. Results
			// come from the cache kept per database and module.
			LookupServerIfNeeded();
			resultDoc = null;
			var result = false;
			if (IsServerModuleDeployed(ModuleName, ModuleVersion))
			{
				var dbId = Guid.Parse(dbIdText);
				resultDoc = AisInitModuleInner(dbId, ModuleName, ModuleVersion);
				result = true;
			}

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-TryAisInitModule|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), resultDoc != null ? resultDoc.OuterXml : "null", result));
			return result;
		}

		public void UpdateAllModules(bool askToInstall, int hwnd, string uilevel)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+UpdateAllModules|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), askToInstall, hwnd));
			// Does anything only when at least one deployed module has a hotfix name. It passes
			// the cached combined hotfix result, or null if the background loop has not stored
			// one.
			var product2Update = GetUsedHotfixNames();
			if (product2Update.Length > 0)
			{
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|modulesToUpdate|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), string.Join(",", product2Update)));
				LookupServerIfNeeded();
				var handle = ComMsmHandle == null || Missing.Value.Equals(ComMsmHandle);
				CachedHotfixResult hxresult;
				if (!inner.Core.TryGetAllModulesHotfixResult(out hxresult))
				{
					hxresult = null;
				}
				inner.UpdateAndCreateModules(product2Update, AisDbId, Manifest, handle, hxresult, hwnd, uilevel);
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-UpdateAllModules|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), askToInstall, hwnd));
		}

		public object UpdateAndCreateModule(string moduleName, int hwnd, string uilevel)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+UpdateAndCreateModule|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleName, hwnd, uilevel));
			var result = (object)null;
			// Waits for the service status first. It then creates only a module that does not
			// exist yet and for which IsServerModuleDeployed with version 1 is true, using that
			// module's cached hotfix result or null.
			cgmserverServices.WaitServicesStatus(hwnd);
			if (!inner.TryGetModuleObject(moduleName, out result) && IsServerModuleDeployed(moduleName, 1))
			{
				LookupServerIfNeeded();
				var handle = ComMsmHandle == null || Missing.Value.Equals(ComMsmHandle);
				CachedHotfixResult hxresult;
				if (!inner.Core.TryGetHotfixResult(moduleName, out hxresult))
				{
					hxresult = null;
				}
				inner.UpdateAndCreateModules(new[] { moduleName }, AisDbId, Manifest, handle, hxresult, hwnd, uilevel);
				if (!inner.TryGetModuleObject(moduleName, out result))
				{
					result = null;
				}
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-UpdateAndCreateModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), (result != null)));
			return result;
		}

		public void WaitFormTimerTick()
		{
			// Pushes a wakeup into the trigger stream. It has no effect once background start-up
			// has completed, because TakeWhile then ends the subscription.
			waitFormTimerTickSubject.OnNext("WaitFormTimerTick");
		}
		#endregion public methods

		#region private methods

		public AisList GetAisList()
		{
			// Uses a Core3 over this client, set to HTTP GET, for the list request.
			var c3 = new Core3(this) { HttpMethod = "GET" };
			var client = new ValvivexServerClient();
			return client.GetAisList(c3);
		}

		private static string Module2HotfixName(IInitModule module)
		{
			// Lower-cases the module name, for example "ModuleA" gives "modulea". It returns null
			// for a null module or a blank name, and GetUsedHotfixNames then drops it.
			string result = null;
			if (module != null && !string.IsNullOrWhiteSpace(module.ModuleName))
			{
				result = module.ModuleName.ToLowerInvariant();
			}

			return result;
		}

		private XmlElement AisInitModule(string ModuleName, int ModuleVersion)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisInitModule|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ModuleName, ModuleVersion));
			// This is the background-loop variant. It requires a cached database id and a deployed
			// module, throws NotSupportedException when either is absent, and then uses the cached
			// path.
			if (!dbId.HasValue)
			{
				throw new NotSupportedException("Nebylo možné získat DBID pro vykonání InitModule");
			}

			if (!IsServerModuleDeployed(ModuleName, ModuleVersion))
			{
				throw new NotSupportedException(string.Format("Požadovaný serverový modul \"{0}\" není nasazen.", ModuleName));
			}

			var result = AisInitModuleInner(dbId.Value, ModuleName, ModuleVersion);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AisInitModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result != null ? result.OuterXml : "null"));
			return result;
		}

		private XmlElement AisInitModuleInner(Guid dbId, string ModuleName, int ModuleVersion)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisInitModuleInner|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dbId, ModuleName, ModuleVersion));
			XmlElement result;
			// Results are cached per database id, module name and version in inner.Core, so each
			// combination reaches the server only once while it stays cached.
			if (!inner.Core.TryGetAisInitModuleResult(dbId, ModuleName, ModuleVersion, out result))
			{
				result = inner.AisInitModule(dbId, ModuleName, ModuleVersion);
				inner.Core.SetAisInitModuleResult(dbId, ModuleName, ModuleVersion, result);
			}

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AisInitModuleInner|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result != null ? result.OuterXml : "null"));
			return result;
		}

		private void AisSubscribe()
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisSubscribe|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			XmlElement manifest;
			// Creates the database on the server with the embedded key. Success requires both a
			// non-empty id and a manifest.
			var aisDbId = AisSubscribe(out manifest, inner.AisType, inner.AisUrl, CERTIFICATE);
			var success = Guid.Empty != aisDbId && manifest != null;
			// Must run before SetManifest, because it copies sections from the manifest currently
			// cached, which the lines below replace.
			FixAisManifestFromSubscribe(manifest);
			var newCacheValue = new AisGetInfoByUrlCacheEntry(aisDbId, manifest, success);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|AisSubscribe.SetManifest|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), newCacheValue));
			inner.Core.SetManifest(inner, newCacheValue);
			// The event wakes the background loop and reruns VelsaToInitialize with the new id and
			// manifest.
			configurationUpdatedSubject.OnNext("dbid+manifest");
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AisSubscribe|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}

		private void VelsaToInitialize()
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AssistInitialize|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			XmlElement init = null;
			var moduleInitializer = new ModuleInitializer("velsato");
			// Acts only when the connector exists, init is possible, product and server are set,
			// and a database id and manifest are cached. Otherwise it does nothing.
			if (valvivexAssitConnector != null
				&& moduleInitializer.IsInitPossible()
				&& !IsProductMissing()
				&& !IsServerMissing()
				&& !string.IsNullOrWhiteSpace(AisDbId)
				&& Manifest != null)
			{
				init = moduleInitializer.GenerateInitializeElement(AisDbId, Manifest, AisType, AisUrl, ServerName, ServerPort, false);
				if (init != null)
				{
					Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|calling Initialize|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), valvivexAssitConnector, init.OuterXml));
					valvivexAssitConnector.Initialize(init);
				}
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AssistInitialize|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}

		private TunnelCallType DetermineTunnelCallType(string AisType, string AisUrl)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+DetermineTunnelCallType|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), AisType, AisUrl, ComMsmHandle));
			TunnelCallType result;
			// Only the AIS type "PCDOKTOR" is special: with a COM handle set it is Tunneled,
			// without one it is Direct. Any other type is Normal, and AisUrl is only logged.
			if ("PCDOKTOR" == AisType && ComMsmHandle != null && !Missing.Value.Equals(ComMsmHandle))
			{
				result = TunnelCallType.Tunneled;
			}
			else if ("PCDOKTOR" == AisType)
			{
				result = TunnelCallType.Direct;
			}
			else
			{
				result = TunnelCallType.Normal;
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-DetermineTunnelCallType|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
			return result;
		}

		private void FixAisManifestFromSubscribe(XmlElement aisManifest)
		{
			AisGetInfoByUrlCacheEntry cachedResult;
			// Adds any deploy, server, schemas or installedModules section that the subscribe
			// manifest lacks, copying it deeply from the cached manifest. Sections already present
			// are kept. Nothing happens without a cached manifest or when aisManifest is null.
			if (inner.Core.TryGetManifest(inner, out cachedResult))
			{
				var cachedManifest = cachedResult.AisManifest;
				if (cachedManifest != null)
				{
					var deployManifest = cachedManifest.SelectSingleNode("deploy") as XmlElement;
					var serverManifest = cachedManifest.SelectSingleNode("server") as XmlElement;
					var schemasManifest = cachedManifest.SelectSingleNode("schemas") as XmlElement;
					var modulesManifest = cachedManifest.SelectSingleNode("installedModules") as XmlElement;
					if (aisManifest != null)
					{
						if (aisManifest.SelectSingleNode("deploy") == null && deployManifest != null)
						{
							// ImportNode is needed because the cached section belongs to another
							// XmlDocument, and appending it directly would throw.
							aisManifest.AppendChild(aisManifest.OwnerDocument.ImportNode(deployManifest, true));
						}

						if (aisManifest.SelectSingleNode("server") == null && serverManifest != null)
						{
							aisManifest.AppendChild(aisManifest.OwnerDocument.ImportNode(serverManifest, true));
						}

						if (aisManifest.SelectSingleNode("schemas") == null && schemasManifest != null)
						{
							aisManifest.AppendChild(aisManifest.OwnerDocument.ImportNode(schemasManifest, true));
						}

						if (aisManifest.SelectSingleNode("installedModules") == null && modulesManifest != null)
						{
							aisManifest.AppendChild(aisManifest.OwnerDocument.ImportNode(modulesManifest, true));
						}
					}
				}
			}
		}

		private string[] GetHotfixNamesToCache()
		{
			// Returns the part of GetUsedHotfixNames that has no cached per-module result yet. It
			// is empty once every name is cached.
			return GetUsedHotfixNames().Where(hxName =>
			{
				CachedHotfixResult dummy;
				return !inner.Core.TryGetHotfixResult(hxName, out dummy);
			}).ToArray();
		}

		private string[] GetServerModules()
		{
			// Lower-cased names of the deployed modules, plus "brevir" when IsServerModuleDeployed
			// accepts it with version 1. Union drops duplicates, so a module named Brevir appears
			// only once.
			return inner.Modules.Where(m => m != null && !string.IsNullOrWhiteSpace(m.ModuleName))
				.Where(m => IsServerModuleDeployed(m.ModuleName, m.Version))
				.Select(m => m.ModuleName.ToLowerInvariant()).Union(new[] { "brevir" }.Where(moduleName => IsServerModuleDeployed(moduleName, 1))).ToArray();
		}

		private string[] GetUsedHotfixNames()
		{
			// Unlike GetServerModules there is no Union, so duplicate names stay and "brevir" is
			// not added.
			return inner.Modules.Where(m => m != null && !string.IsNullOrWhiteSpace(m.ModuleName))
				.Where(m => IsServerModuleDeployed(m.ModuleName, m.Version))
				.Select(m => Module2HotfixName(m))
				.Where(hxName => !string.IsNullOrWhiteSpace(hxName)).ToArray();
		}

		private bool IsLookupServerPossibleInDefferedContext()
		{
			// False only for the Tunneled call type.
			return !(DetermineTunnelCallType(AisType, AisUrl) == TunnelCallType.Tunneled);
		}

		private bool IsProductMissing()
		{
			return string.IsNullOrWhiteSpace(inner.AisType) || string.IsNullOrWhiteSpace(inner.AisUrl);
		}

		private bool IsServerMissing()
		{
			// Both name and port must be non-blank.
			return string.IsNullOrWhiteSpace(ServerName) || string.IsNullOrWhiteSpace(ServerPort);
		}

		private bool IsServerModuleDeployed(string ModuleName, int ModuleVersion)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+IsServerModuleDeployed|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ModuleName, ModuleVersion));
			// Deployment is judged against the current Manifest, which stays null until a
			// non-empty database id is cached.
			var result = ClientRaw.IsServerModuleDeployed(ModuleName, ModuleVersion, Manifest);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-IsServerModuleDeployed|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ModuleName, ModuleVersion, result));
			return result;
		}

		private void TryLookupServerIfNeeded()
		{
			// Lookup errors here are logged with a stack trace and swallowed, so Init2, Init2Xml
			// and InitAis carry on.
			try
			{
				LookupServerIfNeeded();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|EXCEPTION|LookupAisIfNeeded|Suppressed|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
				ValvivexContainer.LogException(e, "LookupAisIfNeeded Suppressed", new StackTrace(true));
			}
		}
		#endregion private methods

		#region private nested types

		/// <summary>
		/// Wraps the polling of a server backup job as an IAsyncResult. Every 300 ms it queries the
		/// job status, forwards log lines as progress items, and finishes when a status carries a
		/// value.
		/// </summary>
		private class ServerLongRunningOperation : IAsyncResult, IDisposable
		{
			#region private fields
			private object asyncState;
			private IDisposable d;
			private Exception exception;
			private bool isCompleted;
			/// <summary>
			/// Count of log lines forwarded so far; it is passed back to the server on each poll.
			/// </summary>
			private int lines;
			private bool result;
			/// <summary>
			/// Set by finish; EndOperation blocks on it.
			/// </summary>
			private ManualResetEvent waithandle = new ManualResetEvent(false);
			#endregion private fields

			#region public constructors
			public ServerLongRunningOperation(AsyncCallback callback, object asyncState, ISubject<IProgress> log, IAuthW server, Guid jobId)
			{
				this.asyncState = asyncState;
				d = Observable
					.Interval(TimeSpan.FromMilliseconds(300))
					.Select(x =>
					{
						string log_text;
						// Each poll passes the job id, 200 and the running line count. log_text is
						// split into lines, and each line becomes a Progress item.
						var serverResult = server.AisBackupGetStatus(out log_text, jobId, 200, lines);
						using (var sr = new StringReader(log_text))
						{
							string line;
							while ((line = sr.ReadLine()) != null)
							{
								log.OnNext(new Progress(line));
								lines++;
							}
						}
						return serverResult;
					})
					.Where(r => r.HasValue)
					.Subscribe(
						r =>
						{
							// Polls that return no value are filtered out, and a value stores the
							// result and finishes. Polling goes on until Dispose disposes the
							// subscription.
							result = r.Value;
							finish(callback);
						},
						ex =>
						{
							// A poll that throws stores the exception. The completion branch
							// records an OperationCanceledException instead.
							exception = ex;
							finish(callback);
						},
						() =>
						{
							exception = new OperationCanceledException();
							finish(callback);
						});
			}
			#endregion public constructors

			#region public properties
			public object AsyncState
			{
				get { return asyncState; }
			}

			public WaitHandle AsyncWaitHandle
			{
				get { return waithandle; }
			}

			public bool CompletedSynchronously
			{
				get { return true; }
			}

			public Exception Exception
			{
				get { return exception; }
			}

			public bool IsCompleted
			{
				get { return isCompleted; }
			}

			public bool Result
			{
				get { return result; }
			}
			#endregion public properties

			#region public methods
			public static ServerLongRunningOperation BeginOperation(ISubject<IProgress> log, IAuthW server, Guid jobId, AsyncCallback callback, object asyncState)
			{
				// Polling starts in the constructor, so the operation is already running when this
				// returns.
				return new ServerLongRunningOperation(callback, asyncState, log, server, jobId);
			}

			public static bool EndOperation(IAsyncResult ar)
			{
				// Blocks until finish has run, then rethrows a stored exception or returns the
				// result.
				ar.AsyncWaitHandle.WaitOne();
				var a = (ServerLongRunningOperation)ar;
				if (a.exception != null)
				{
					throw a.exception;
				}

				return a.result;
			}

			public void Dispose()
			{
				d.Dispose();
			}

			private void finish(AsyncCallback callback)
			{
				// isCompleted is set before the handle is signalled, so a woken waiter sees it.
				// The callback runs on the thread that delivered the poll.
				isCompleted = true;
				waithandle.Set();
				if (callback != null)
				{
					callback(this);
				}
			}
			#endregion public methods

		}
		#endregion private nested types

		private enum MsmCallContext
		{
			Available,
			NotAvailable,
		}
	}
}
