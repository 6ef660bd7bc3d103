/*
 * Implements the AIS-facing part of ClientRaw: static checks of a server deployment manifest, SOAP
 * calls through cli, backup and restore jobs, and reflective creation, initialization and login of
 * module objects. Calls that talk to the server throw InvalidOperationException until Init has
 * created cli. Blocking waits race the server call against the shared token, so cancellation ends
 * the wait. Backup and Restore return a replaying progress stream at once and do the work on a
 * long-running task, which moves the archive over HTTPS and polls the server job through
 * ServerLongRunningOperation. CreateModule loads a module type, runs InitializeModule on the
 * instance and only then stores it in moduleObjects, which Login and ReInitializeModules later
 * walk.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using VALVIVEX.Tools.Alcatraz;
using VALVIVEX.Tools.cgmserver;
using valvivex.lib;

using cgmbackup;

using raldezo.Alcatraz;
using raldezo.cgmserver;
using raldezo.PCDR;

using Newtonsoft.Json.Linq;

namespace raldezo
{
	public partial class ClientRaw
	{
		/**
		 * Statické pomocné metody.
		 */

		public static bool IsServerModuleDeployed(string ModuleName, int ModuleVersion, XmlElement Manifest)
		{
			// Entry and exit are traced as "[name]|+Method|timestamp|args" and "-Method", only
			// while the ssIntf switch is enabled; the same pattern recurs through the class.
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+IsServerModuleDeployed|{DateTime.Now.ToString("o")}|{ModuleName}|{ModuleVersion}");

			// The module name is matched case-insensitively, so "EBooking" selects the same
			// product code as "ebooking"; any other name leaves the code null.
			string requiredProductCode = null;
			switch (ModuleName.ToLowerInvariant())
			{
				case "ebooking":
					requiredProductCode = "{CF314AF7-682B-4C77-B164-6FB0080D2726}";
					break;
				case "medicalnet":
					requiredProductCode = "{0726B7A2-A8F4-4BE1-A086-A93E9A5BA5BC}";
					break;
				case "ecommunication":
					requiredProductCode = "{3850A53F-8A0E-45E1-9F11-D801237D3694}";
					break;
				case "brevir":
					requiredProductCode = "{2ED5E236-8C33-44A9-8A5E-64780464A80E}";
					break;
			}

			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|requiredProductCode|{DateTime.Now.ToString("o")}|{requiredProductCode}");

			// A module with no mapped product code counts as deployed without reading the
			// manifest. A mapped one only needs its product present in the manifest, since the
			// minimum version passed is null and ModuleVersion is never compared.
			var rtnVal = string.IsNullOrWhiteSpace(requiredProductCode) || IsServerProductInstalled(Manifest, requiredProductCode, null);

			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-IsServerModuleDeployed|{DateTime.Now.ToString("o")}|{ModuleName}|{ModuleVersion}|{rtnVal}");

			return rtnVal;
		}

		/// <summary>
		/// Reads the pv attribute of the s child of the deploy/product element whose productCode
		/// matches, relative to the given element. Returns false for a null manifest, a missing
		/// attribute, an unparsable version on either side or any exception. Returns true when no
		/// minimum is given or the found version is at least the minimum.
		/// </summary>
		public static bool IsServerProductInstalled(XmlElement manifest, string requiredServerModuleProductCode, string requiredServerModuleMinVersion)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+IsServerProductInstalled|{DateTime.Now.ToString("o")}|{requiredServerModuleProductCode}|{requiredServerModuleMinVersion}");

			var rtnval = false;
			if (manifest != null)
			{
				try
				{
					// komponenta
					string xPath =
						"deploy/product[@productCode='" + requiredServerModuleProductCode +
						"']/s/@pv";
					XmlAttribute verattr = manifest.SelectSingleNode(xPath) as XmlAttribute;
					if (verattr != null)
					{
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|GetCgmserverUrl|foundproduct|{DateTime.Now.ToString("o")}|{verattr.Value}");

						if (string.IsNullOrWhiteSpace(requiredServerModuleMinVersion))
						{
							rtnval = true;
						}
						else
						{
							Version cur;
							Version required;
							// Version compares component by component and treats missing
							// components as lower, so "6.1" found against a minimum of "6.1.0"
							// fails, while "6.2" against "6.1.5" passes.
							if (System.Version.TryParse(verattr.Value, out cur) && System.Version.TryParse(requiredServerModuleMinVersion, out required))
							{
								Trace.WriteLineIf(ssIntf.Enabled,
									$"[{ssIntf.DisplayName}]|GetCgmserverUrl|versions|{DateTime.Now.ToString("o")}|{cur}|{required}");
								if (cur.CompareTo(required) >= 0) rtnval = true;
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Any failure, such as an XPath that does not compile, is traced and reported
					// as not installed rather than thrown.
					Trace.WriteLine(ex);
					rtnval = false;
				}
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-IsServerProductInstalled|{DateTime.Now.ToString("o")}|{requiredServerModuleProductCode}|{requiredServerModuleMinVersion}|{rtnval}");
			return rtnval;
		}

		/// <summary>
		/// Uses the same lookup as IsServerProductInstalled but on the ls attribute, compared
		/// ordinally as plain text. Because "9" sorts above "10", both values need one fixed-width
		/// format for the result to follow their order.
		/// </summary>
		public static bool IsServerProductMindateInstalled(XmlElement manifest, string requiredServerModuleProductCode, string requiredServerBuildDate)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+IsServerProductMindateInstalled|{DateTime.Now.ToString("o")}|{requiredServerModuleProductCode}|{requiredServerBuildDate}");

			var rtnval = false;
			if (manifest != null)
			{
				try
				{
					// komponenta
					string xPath =
						"deploy/product[@productCode='" + requiredServerModuleProductCode +
						"']/s/@ls";
					XmlAttribute verattr = manifest.SelectSingleNode(xPath) as XmlAttribute;
					if (verattr != null)
					{
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ComDatabaseClient.GetCgmserverUrl|foundproduct|{DateTime.Now.ToString("o")}|{verattr.Value}");

						// CompareOrdinal ranks null below every string, so a null
						// requiredServerBuildDate passes whenever the attribute exists.
						if (String.CompareOrdinal(verattr.Value, requiredServerBuildDate) >= 0)
							rtnval = true;
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);
					rtnval = false;
				}
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-IsServerProductMindateInstalled|{DateTime.Now.ToString("o")}|{requiredServerModuleProductCode}|{requiredServerBuildDate}|{rtnval}");
			return rtnval;
		}

		/// <summary>
		/// Pushes the login data stored by AlcatrazLogin to the "ebooking" module, only when the
		/// ebooking64 app setting is exactly "1" and that data exists. Called at the end of
		/// CreateModule.
		/// </summary>
		private void InvokeAlcatrazServiceData()
		{
			object module;
			if ("1".Equals(ConfigurationManager.AppSettings["ebooking64"]) && alcatrazConfig != null)
			{
				if (moduleObjects.TryGetValue("ebooking", out module))
				{
					// The member is looked up by name first, so a module type without
					// SetAlcatrazServiceData is skipped instead of InvokeMember throwing
					// MissingMethodException; the JObject is passed as its JSON text.
					MemberInfo[] members = module.GetType().GetMember("SetAlcatrazServiceData");
					if (members != null && members.Length > 0)
					{
						module.GetType().InvokeMember("SetAlcatrazServiceData", System.Reflection.BindingFlags.InvokeMethod, null, module, new object[] {alcatrazConfig.ToString()});
					}
				}
			}
		}

		/**
		 * veřejné metody pro rozhraní
		 */

		public XmlElement AisBackupGetManifest()
		{
			if (cli == null) throw new InvalidOperationException("Client nebyl inicializován");

			return cli.AisBackupGetManifest();
		}

		/// <summary>
		/// Uses the AIS type and URL held in core, as set by InitAis. WaitAny returns on whichever
		/// of the server call or the shared token signals first. On cancellation the method throws
		/// OperationCanceledException without ending the call; otherwise the out values and the
		/// result come from the response's cache entry and server fields.
		/// </summary>
		public bool AisGetInfoByUrl(out XmlElement aisManifest, out string serverName, out string serverPort,
			out Guid aisDbId)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+AisGetInfoByUrl|{DateTime.Now.ToString("o")}|{AisType}|{AisUrl}");

			if (cli == null) throw new InvalidOperationException("Client nebyl inicializován");

			var ar = cli.BeginAisGetInfoByUrlWithTrace(AisType, AisUrl, null, null);
			WaitHandle.WaitAny(new[] {ar.AsyncWaitHandle, token.WaitHandle});
			token.ThrowIfCancellationRequested();

			var gir = cli.EndAisGetInfoByUrlWithTrace(ar);
			aisManifest = gir.Entry.AisManifest;
			serverName = gir.ServerName;
			serverPort = gir.ServerPort;
			aisDbId = gir.Entry.AisDbId;
			var r = gir.Entry.Result;
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-AisGetInfoByUrl|{DateTime.Now.ToString("o")}|{r}|{(aisManifest != null ? aisManifest.OuterXml : "null")}|{serverName}|{serverPort}|{aisDbId}");
			return r;
		}

		public XmlElement AisInitModule(Guid dbId, string ModuleName, int ModuleVersion)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+AisInitModule|{DateTime.Now.ToString("o")}|{dbId}|{ModuleName}|{ModuleVersion}");
			if (cli == null) throw new InvalidOperationException("Client nebyl inicializován");
			var manifest = cli.AisInitModule(dbId, ModuleName, ModuleVersion);
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-AisInitModule|{DateTime.Now.ToString("o")}|{(manifest != null ? manifest.OuterXml : "null")}");
			return manifest;
		}

		/// <summary>
		/// The serial and licence are kept locally before the server call, so Serial and Licence
		/// already hold the new values if that call throws; only whether a key was given is traced.
		/// </summary>
		public void AisStart(Guid dbId, string serial, string key, string[] productCode)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+AisStart|{DateTime.Now.ToString("o")}|{dbId}|{serial}|{key != null}|{string.Join(",", productCode)}");

			if (cli == null) throw new InvalidOperationException("Client nebyl inicializován");
			this.serial = serial;
			licence = key;
			cli.AisStart(dbId, serial, key, productCode);
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-AisStart|{DateTime.Now.ToString("o")}");
		}

		/// <summary>
		/// Follows the same begin/wait/end pattern as AisGetInfoByUrl, here passing the AIS type,
		/// URL and certificate explicitly and returning the Guid and manifest the server reports.
		/// </summary>
		public Guid AisSubscribe(out XmlElement AisManifest, string AisType, string AisUrl, string Certificate)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+AisSubscribe|{DateTime.Now.ToString("o")}|{AisType}|{AisUrl}|{Certificate}");
			if (cli == null) throw new InvalidOperationException("Client nebyl inicializován");
			var ar = cli.BeginAisSubscribeWithTrace(AisType, AisUrl, Certificate, null, null);
			WaitHandle.WaitAny(new[] {ar.AsyncWaitHandle, token.WaitHandle});
			token.ThrowIfCancellationRequested();
			var rval = cli.EndAisSubscribeWithTrace(out AisManifest, ar);
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-AisSubscribe|{DateTime.Now.ToString("o")}|{rval}|{(AisManifest != null ? AisManifest.OuterXml : "")}");
			return rval;
		}

		/// <summary>
		/// Spuštění backupu
		/// Delegováno na server.
		/// </summary>
		public IObservable<IProgress> Backup(String targetFile, string backupType, Guid? dbid, out Guid jobid)
		{
			// A ReplaySubject keeps every progress item, so a subscriber that attaches after the
			// task has already reported still receives the whole history and the final
			// notification.
			ISubject<IProgress> result = new SubjectLogger(new ReplaySubject<IProgress>());

			if (cli == null) throw new InvalidOperationException("Client nebyl inicializován");
			// The job id is made on the client and handed out before any work starts, so the
			// caller can pass it to Cancel while the job is running.
			var jobId = Guid.NewGuid();
			jobid = jobId;

			// LongRunning gives the work its own thread, because it blocks on network calls and
			// waits. If the shared token is cancelled before the task starts, or a
			// ThrowIfCancellationRequested with that token fires inside it, the task ends Canceled
			// rather than Faulted.
			Task.Factory.StartNew(dummy =>
			{
				result.OnNext(new Progress("Zahajuji zálohování."));
				// Without an explicit dbid, the database id is looked up for the configured AIS.
				// If that lookup returns false, dbid stays null and AisBackupInit receives null.
				if (!dbid.HasValue && !string.IsNullOrWhiteSpace(aisType) && !string.IsNullOrWhiteSpace(aisUrl))
				{
					result.OnNext(new Progress("Zjišťuji DbId."));
					XmlElement manifest;
					string serverName, serverPort;
					Guid aisDbId;
					if (cli.AisGetInfoByUrl(out manifest, out serverName, out serverPort, out aisDbId, aisType,
						aisUrl)) dbid = aisDbId;
				}
				result.OnNext(new Progress($"Spouštím AisBackupInit(jobId: {jobId}, backupType: {backupType}, dbid: {dbid})"));
				cli.AisBackupInit(jobId, backupType, dbid, "backup", null);
				result.OnNext(new Progress("Backup zahájen"));
				bool jobResult;
				try
				{
					// Disposing the operation stops its status polling, including when the
					// cancellation check below throws.
					using (var ar = ServerLongRunningOperation.BeginOperation(result, cli, jobId, null, null))
					{
						WaitHandle.WaitAny(new[] {ar.AsyncWaitHandle, token.WaitHandle});
						token.ThrowIfCancellationRequested();
						jobResult = ServerLongRunningOperation.EndOperation(ar);
					}
					result.OnNext(new Progress($"Zálohování ukončeno s výsledkem: {jobResult}"));
					// The archive is only downloaded when the server reports success; a false
					// result skips straight to deleting the server file.
					if (jobResult)
					{
						result.OnNext(new Progress("Provádím download"));
						downloadFile(targetFile, jobId, token, result);
						result.OnNext(new Progress("Download úspěšně dokončen"));
					}
				}
				finally
				{
					// The server copy is deleted after success, failure or cancellation alike. A
					// 404 means the server never produced the archive and is only traced. Other
					// WebExceptions are traced too, while any other exception type leaves the
					// finally block and faults the task.
					result.OnNext(new Progress("Mažu soubor ze serveru"));
					try
					{
						deleteFile(jobId);
					}
					catch (WebException e)
					{
						Trace.WriteLine(e.Status);
						var response = e.Response as HttpWebResponse;
						if (response != null && response.StatusCode == HttpStatusCode.NotFound)
							Trace.WriteLine("Na serveru nebyl soubor vytvořen");
						else
							Trace.WriteLine(e.ToString());
					}

					result.OnNext(new Progress("Soubor smazán"));
				}

				return jobResult;
			}, token, TaskCreationOptions.LongRunning).ContinueWith(t =>
			{
				// The continuation has no token, so it runs on every outcome and turns it into
				// exactly one terminal notification. Faulted gives OnError with the
				// AggregateException, canceled gives an OperationCanceledException, true gives
				// OnCompleted, and false gives an InvalidOperationException whose message ends in
				// "False".
				if (t.IsFaulted)
				{
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Backup FAULTED|{DateTime.Now.ToString("o")}");
					Trace.WriteLine(t.Exception.ToString());
					result.OnNext(new Progress(t.Exception.Message.ToString()));
					result.OnError(t.Exception);
				}
				else if (t.IsCanceled)
				{
					result.OnNext(new Progress("CANCELED"));
					result.OnError(new OperationCanceledException());
				}
				else if (t.Result)
				{
					result.OnNext(new Progress("*** completed ***"));
					result.OnCompleted();
				}
				else
				{
					result.OnNext(new Progress("SELHÁNÍ"));
					result.OnError(new InvalidOperationException(string.Format("Operation failed. Error: {0}", t.Result)));
				}
			});

			// Returns before the job has run; results arrive only through the observable.
			return result;
		}

		/// <summary>
		/// Cancels operation
		/// Delegováno na server.
		/// </summary>
		public void Cancel(object token)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Cancel|{DateTime.Now.ToString("o")}|{token}");

			if (cli == null) throw new InvalidOperationException("Client nebyl inicializován");
			Guid jobId;
			if (Guid.TryParse(token.ToString(), out jobId))
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"Canceling jobid {jobId}");
				cli.AisBackupCancel(jobId);
			}

			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Cancel|{DateTime.Now.ToString("o")}");
		}

		/// <summary>
		/// Each module is created independently: a failure is logged and the loop moves on. For the
		/// DENTIST AIS type, however, the first failure propagates and later names are not
		/// attempted.
		/// </summary>
		public void CreateModules(string[] moduleNames, string aisDbId, XmlElement manifest, bool isMissingComMsmHandle)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+CreateModules|{DateTime.Now.ToString("o")}|{string.Join(",", moduleNames)}");

			foreach (var t in moduleNames)
			{
				try
				{
					CreateModule(aisDbId, manifest, isMissingComMsmHandle, t);
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(ssIntf.Enabled,
						$"[{ssIntf.DisplayName}]|CreateModules - EXCEPTION|Selhal create|{DateTime.Now.ToString("o")}");
					if (this.AisType == "DENTIST")
						throw;
					ValvivexContainer.LogException(e, string.Format("Selhalo volání CreateModule|{0}|{1}|{2}", aisDbId,
						isMissingComMsmHandle, t), new StackTrace(true));
				}
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-CreateModules|{DateTime.Now.ToString("o")}");
		}

		public void Dispose()
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Dispose|{DateTime.Now.ToString("o")}");
			if (cli != null)
				cli.Close();
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Dispose|{DateTime.Now.ToString("o")}");
		}

		/// <summary>
		/// Server name and port are written through to core, then the SOAP client is created for
		/// them.
		/// </summary>
		public void Init(string serverName, string serverPort)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Init|{DateTime.Now.ToString("o")}|{serverName}|{serverPort}");
			this.serverName = serverName;
			this.serverPort = serverPort;
			cli = ClientHelper.CreateSoapClient(serverName, serverPort);
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|-Init|{DateTime.Now.ToString("o")}|{serverName}|{serverPort}");
		}

		/// <summary>
		/// Copies the init data into fields and reads ConnectionString and G2SharedFolderRootDir by
		/// name from the object's runtime type, so types lacking them leave those fields as they
		/// were. It then sets up the server connection, the AIS and the trace serial. Errors are
		/// rethrown directly rather than sent through the observable, and are reported through
		/// FailException except for the DENTIST AIS type.
		/// </summary>
		public IObservable<XmlElement> Init2(IInitStruct initStruct)
		{
			AsyncSubject<XmlElement> result = null;
			var debugSeq = Guid.NewGuid().ToString("N");
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|+Init2|{DateTime.Now.ToString("o")}|{debugSeq}|{initStruct.AisType}|{initStruct.AisUrl}|{initStruct.Certificate}|{initStruct.Key != null}|{string.Join(";", initStruct.Products)}|{initStruct.Serial}|{initStruct.ServerName}|{initStruct.ServerPort}|{string.Join(";", initStruct.Modules.Select(m => $"{m.ModuleName}-{m.Version}"))}");

			try
			{
				result = new AsyncSubject<XmlElement>();
				serial = initStruct.Serial;
				licence = initStruct.Key;
				productCodes = initStruct.Products;
				var container = new ValvivexContainer();
				modules = initStruct.Modules;
				var properties = initStruct.GetType().GetProperties();
				var pi = Array.Find(properties, p => "ConnectionString".Equals(p.Name));
				if (pi != null)
				{
					dentistConnectionString = pi.GetValue(initStruct, new object[] { }) as string;
					Trace.WriteLineIf(ssIntf.Enabled,
						$"[{ssIntf.DisplayName}]|DentistConnectionString|{DateTime.Now.ToString("o")}|{dentistConnectionString != null}");
				}
				var gs = Array.Find(properties, p => "G2SharedFolderRootDir".Equals(p.Name));
				if (gs != null)
				{
					amicusG2SharedFolderRootDir = gs.GetValue(initStruct, new object[] { }) as string;
					Trace.WriteLineIf(ssIntf.Enabled,
						$"[{ssIntf.DisplayName}]|G2SharedFolderRootDir|{DateTime.Now.ToString("o")}|{amicusG2SharedFolderRootDir}");
				}
				// A blank server name skips Init, leaving cli as it was, which may be null.
				if (!string.IsNullOrWhiteSpace(initStruct.ServerName))
					Init(initStruct.ServerName, initStruct.ServerPort);
				// InitAis sets the values that the aisType and aisUrl properties read from core.
				InitAis(initStruct.AisType, initStruct.AisUrl);
				saveSerialNumber(initStruct.Serial);

				if (ClientHelper.AllowInitServicePointManager)
					StartupToolbox.initServicePointManager();
				// An AsyncSubject publishes only on completion and replays to late subscribers, so
				// every subscriber gets a single null followed by completion.
				result.OnNext(null);
				result.OnCompleted();
			}
			catch (Exception e)
			{
				if (initStruct.AisType != "DENTIST")
					ValvivexContainer.FailException(e, "raldezo.Client.Init", new StackTrace(true));
				throw;
			}

			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|-Init2|{DateTime.Now.ToString("o")}|{debugSeq}");
			return result;
		}

		/// <summary>
		/// The XML is wrapped as an IInitStruct, so all of Init2's rules apply to it.
		/// </summary>
		public IObservable<XmlElement> Init2Xml(XmlElement xmlElement)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|+Init2Xml|{DateTime.Now.ToString("o")}|{xmlElement.OuterXml}");
			IInitStruct initStruct = new InitStructWrapper(xmlElement);
			var result = Init2(initStruct);

			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|-Init2Xml|{DateTime.Now.ToString("o")}|{result}");
			return result;
		}

		public void InitAis(string aisType, string aisUrl)
		{
			core.InitAis(aisType, aisUrl);
		}

		/// <summary>
		/// Drives a created module through its lifecycle by reflection, with the module assembly's
		/// version deciding which calls ModuleInitializer allows. Initialize runs only when allowed
		/// and both the AIS and the server are configured. Login runs whenever allowed, independent
		/// of Initialize. InicializeModule always runs last, with a service built for that assembly
		/// version.
		/// </summary>
		public void InitializeModule(string aisDbId, XmlElement manifest, bool isMissingComMsmHandle, string moduleName, object result)
		{
			var moduleType = result.GetType();
			var assemblyVersion = moduleType.Assembly.GetName().Version;

			Trace.WriteLine($"assemblyVersion: {assemblyVersion}");
			// Without a manifest, a minimal one is built: <aisDb> holding <aisType> and <aisUrl>
			// with the current values, so the initialize element can still be generated.
			if (manifest == null)
			{
				Trace.WriteLine($"manifest is null, generating new|{AisType}|{AisUrl}");
				// Setting XmlResolver to null stops the document from resolving external
				// resources.
				var doc = new XmlDocument {XmlResolver = null};
				doc.AppendChild(doc.CreateElement("aisDb"));
				var aisTypeNode = (XmlElement) doc.DocumentElement.AppendChild(doc.CreateElement("aisType"));
				var aisUrlNode = (XmlElement) doc.DocumentElement.AppendChild(doc.CreateElement("aisUrl"));
				aisTypeNode.InnerText = AisType;
				aisUrlNode.InnerText = AisUrl;
				manifest = doc.DocumentElement;
			}

			Trace.WriteLine($"manifest: {manifest?.OuterXml}");

			var moduleInitializer = new ModuleInitializer(moduleName);
			//musim to tady vytahnout pro verze pred 6.1
			var isInitPossible = moduleInitializer.IsInitPossible(assemblyVersion);
			Trace.WriteLine($"isInitPossible: {isInitPossible}");

			var isProductConfigured = !IsProductMissing();
			Trace.WriteLine($"isProductConfigured: {isProductConfigured}");

			var isServerConfigured = !IsServerMissing();
			Trace.WriteLine($"isServerConfigured: {isServerConfigured}");

			//initializujem vzdycky, kdyz to lze a kdyz mame produkt a server nakonfigurovany
			if (isInitPossible && isProductConfigured && isServerConfigured && manifest != null)
			{
				var initElement = moduleInitializer.GenerateInitializeElement(aisDbId, manifest, aisType, aisUrl,
					serverName, serverPort, isMissingComMsmHandle, dentistConnectionString, amicusG2SharedFolderRootDir, serial);

				// A null initialize element skips Initialize without any trace.
				if (initElement != null)
					moduleType.InvokeMember("Initialize", BindingFlags.InvokeMethod, null, result, new object[] {initElement});
			}
			else
			{
				Trace.WriteLine(
					$"library too old cannot call Initialize|{moduleName}|{assemblyVersion}");
			}

			// A null user id is sent as an empty string, the same rule Login uses.
			if (moduleInitializer.IsLoginPossible(assemblyVersion))
				moduleType.InvokeMember("Login", BindingFlags.InvokeMethod, null, result, new object[] {userId ?? string.Empty});
			else
				Trace.WriteLine(
					$"library too old cannot call Login|{moduleName}|{assemblyVersion}");
			moduleInitializer.InicializeModule(result, this,
				new AlcatrazServiceBuilder(this)
					.AddAssemblyVersion(assemblyVersion)
					.Build());
		}

		/// <summary>
		/// Requires an initialized client and a licence stream. Each of asw/serial, asw/key,
		/// lsm/lsmClid and sapId is read only when present under the root, so a missing node keeps
		/// the previous value; each value found is copied into core.
		/// </summary>
		public void SetLicence(Stream licenceXml)
		{
			if (cli == null)
				throw new InvalidOperationException("Client nebyl inicializován");
			if (licenceXml == null)
				throw new ArgumentNullException("Licence nemůže být prázdná.");
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(licenceXml);
			
			// tohle gentleman agreement pro nastavení 
			// korektního AIS a jeho adresy
			core.InitAis(AisType, AisUrl);

			if (doc.DocumentElement.SelectSingleNode("asw/serial") != null)
			{
				serial = doc.DocumentElement.SelectSingleNode("asw/serial").InnerText;
				core.Serial = Serial;
			}
			if (doc.DocumentElement.SelectSingleNode("asw/key") != null)
			{
				licence = doc.DocumentElement.SelectSingleNode("asw/key").InnerText;
				core.Licence = licence;
			}
			if (doc.DocumentElement.SelectSingleNode("lsm/lsmClid") != null)
			{
				lsmClid = doc.DocumentElement.SelectSingleNode("lsm/lsmClid").InnerText;
				core.LsmClid = lsmClid;
			}
			if (doc.DocumentElement.SelectSingleNode("sapId") != null)
			{
				sapId = doc.DocumentElement.SelectSingleNode("sapId").InnerText;
				core.SapId = SapId;
			}

			// Licensed means any of the four values is non-empty. With only sapId "X" set, the
			// concatenation is "X" and IsLicensed becomes true; with all four empty it is false.
			core.IsLicensed = !string.IsNullOrEmpty(serial + licence + lsmClid + sapId);
		}

		/// <summary>
		/// Uses the resolved ServerName but the raw port, so an empty port counts as missing even
		/// though ServerPort would report its default.
		/// </summary>
		public bool IsServerMissing()
		{
			return cli == null || string.IsNullOrWhiteSpace(ServerName) || string.IsNullOrWhiteSpace(serverPort);
		}

		public XmlDocument LoadManifestFromArchive(string archiveFilePath)
		{
			var document = manifestDocumentFactory.Create(archiveFilePath);
			return document.Doc;
		}

		/// <summary>
		/// Stores the user id and logs in through core. It then calls Login by reflection on every
		/// stored module whose assembly version allows it, sending a null id as an empty string.
		/// </summary>
		public void Login(string userId)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|+Login|{DateTime.Now.ToString("o")}|{userId}");

			this.userId = userId;

			core.Login(userId);

			foreach (var obj in ModuleObjects)
			{
				var moduleName = obj.Key;
				var assemblyVersion = obj.Value.GetType().Assembly.GetName().Version;
				var moduleInitializer = new ModuleInitializer(moduleName);
				if (moduleInitializer.IsLoginPossible(assemblyVersion))
				{
					Trace.WriteLineIf(ssIntf.Enabled,
						$"[{ssIntf.DisplayName}]|calling Login for module|{DateTime.Now.ToString("o")}|{userId}|{obj.Key}|{assemblyVersion}|{obj.Value}");
					obj.Value.GetType().InvokeMember("Login", BindingFlags.InvokeMethod, null, obj.Value,
						new object[] {this.userId ?? string.Empty});
				}
				else
				{
					Trace.WriteLine(
						$"library too old cannot call Login|{moduleName}|{assemblyVersion}");
				}
			}

			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|-Login|{DateTime.Now.ToString("o")}|{userId}");
		}

		/// <summary>
		/// Reruns InitializeModule on each stored module with the new manifest, which also repeats
		/// Login. InitializeModule does not change moduleObjects, so enumerating it here is
		/// allowed.
		/// </summary>
		public void ReInitializeModules(string aisDbId, XmlElement manifest, bool isMissingComMsmHandle)
		{
			foreach (var obj in ModuleObjects)
			{
				var moduleName = obj.Key;
				var moduleInitializer = new ModuleInitializer(moduleName);
				InitializeModule(aisDbId, manifest, isMissingComMsmHandle, moduleName, obj.Value);
			}
		}

		/// <summary>
		/// Any exception is traced and turned into an empty string.
		/// </summary>
		public string ResolveValvivexServerRootDir()
		{
			string result = null;
			try
			{
				result = innerDirect.ResolveValvivexServerRootDir();
			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("Exception {0}", e.ToString()));
				result = string.Empty;
			}

			return result;
		}

		/// <summary>
		/// All validation runs synchronously, so a bad archive, restore type or AIS mismatch throws
		/// from Restore itself before any job id is produced. A blank restore type falls back to
		/// the archive's backup type, and a missing dbid to the archive manifest's.
		/// </summary>
		public IObservable<IProgress> Restore(string sourceFile, string restoreType, Guid? dbid, string g2ServerLocation,
			out Guid jobid)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|+Restore|{DateTime.Now.ToString("o")}|{sourceFile}|{restoreType}|{dbid}|{g2ServerLocation}");

			if (cli == null)
				throw new InvalidOperationException("Client nebyl inicializován");

			// načtení manifestu z archivu
			var backupArchiveManifest = manifestDocumentFactory.Create(sourceFile);
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|loaded backup archive manifest|{DateTime.Now.ToString("o")}|{backupArchiveManifest}");

			var backupTypeText = backupArchiveManifest.GetBackupArchiveBackupTypeText();

			if (string.IsNullOrWhiteSpace(restoreType))
			{
				restoreType = backupTypeText;
				Trace.WriteLineIf(ssIntf.Enabled,
					$"[{ssIntf.DisplayName}]|setting up restoreType|{DateTime.Now.ToString("o")}|{backupTypeText}");
			}

			if (!dbid.HasValue) dbid = backupArchiveManifest.GetManifestDbId();

			var type = parseRestoreType(restoreType);

			// v případě restore databáze a serverconfig kontroluju, že zálohovaná databáze patří k tomuto AIS
			if (type == BackupType.Database || type == BackupType.ServerConfig)
			{
				// v případě Database a ServerConfig bude vždy jedna databáze
				if (!dbid.HasValue)
				{
					throw new ArgumentException(
						$"Pro typ {type} je vyžadováno specifikovat dbid.");
				}

				// Only the first database named in the archive is checked against this client's
				// AIS.
				var dbName = backupArchiveManifest.DbNames.FirstOrDefault();

				if (dbName == null)
				{
					throw new ArgumentException($"Archiv neobsahuje žádnou databázi.");
				}
				IDatabaseAisInfo dbAisInfo;

				dbAisInfo = backupArchiveManifest.GetManifestForDbName(dbName);

				var aisTypesAreSame = string.Equals(aisType, dbAisInfo.AisType, StringComparison.OrdinalIgnoreCase);
				// The archive URL is compared through its OriginalString, so the texts must match
				// apart from case; a trailing slash present in only one of them fails the check.
				var aisUrlsAreSame = string.Equals(aisUrl, dbAisInfo.AisUrl.OriginalString, StringComparison.OrdinalIgnoreCase);

				if (!aisTypesAreSame || !aisUrlsAreSame)
				{
					var errorMessageBuilder = new StringBuilder();
					errorMessageBuilder.Append(
						"Není možné provést obnovu, protože se snažíte obnovit databázi, která nepřísluší vašemu systému.");
					if (!aisTypesAreSame)
					{
						errorMessageBuilder.AppendFormat(
							"Snažíte se obnovit databázi, která je určená pro jiný typ informačního systému. Váš typ IS:{0}, obnovovaný typ IS: {1}.",
							aisType, dbAisInfo.AisType);
					}
					if (!aisUrlsAreSame)
					{
						errorMessageBuilder.AppendFormat(
							"Snažíte se obnovit databázi, která využívá jinou instanci serveru. Vaše označení serveru:{0}, označení obnovovaného serveru: {1}.",
							aisUrl, dbAisInfo.AisUrl.OriginalString);
					}
					throw new ArgumentException(errorMessageBuilder.ToString());
				}
			}

			ISubject<IProgress> result = new SubjectLogger(new ReplaySubject<IProgress>());

			var jobId = Guid.NewGuid();
			jobid = jobId;

			// Upload, job registration with the "restore" operation and status polling run in that
			// order on the task.
			Task.Factory.StartNew(dummy =>
			{
				Trace.WriteLineIf(ssIntf.Enabled,
					$"[{ssIntf.DisplayName}]|uploading file|{DateTime.Now.ToString("o")}|{jobId}|{sourceFile}");
				uploadFile(jobId, sourceFile, token, result);

				Trace.WriteLineIf(ssIntf.Enabled,
					$"[{ssIntf.DisplayName}]|AisBackupInit|{DateTime.Now.ToString("o")}|{jobId}|{restoreType}|{dbid}|{g2ServerLocation}");
				cli.AisBackupInit(jobId, restoreType, dbid, "restore", g2ServerLocation);
				using (var ar = ServerLongRunningOperation.BeginOperation(result, cli, jobId, null, null))
				{
					WaitHandle.WaitAny(new[] {ar.AsyncWaitHandle, token.WaitHandle});
					token.ThrowIfCancellationRequested();
					return ServerLongRunningOperation.EndOperation(ar);
				}
			}, token, TaskCreationOptions.LongRunning).ContinueWith(t =>
			{
				// Uses the same outcome mapping as in Backup, without the progress messages.
				if (t.IsFaulted)
					result.OnError(t.Exception);
				else if (t.IsCanceled)
					result.OnError(new OperationCanceledException());
				else if (t.Result)
					result.OnCompleted();
				else
					result.OnError(new InvalidOperationException(string.Format("Operation failed. Error: {0}", t.Result)));
			});
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|-Restore|{DateTime.Now.ToString("o")}|{result}|{jobid}");
			return result;
		}

		public bool TryGetModuleObject(string key, out object value)
		{
			return moduleObjects.TryGetValue(key, out value);
		}

		/// <summary>
		/// Local hotfix updates are applied before CreateModules, so the assemblies loaded
		/// afterwards are the updated ones. When the updater returns true, the cached hotfix
		/// results in core are cleared. Modules are created either way.
		/// </summary>
		public void UpdateAndCreateModules(string[] moduleNames, string aisDbId, XmlElement manifest, bool isMissingComMsmHandle,
			CachedHotfixResult hotfixresult, int hwnd, string uilevel)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|+UpdateAndCreateModule|{DateTime.Now.ToString("o")}|{string.Join(",", moduleNames)}");

			var hotfixContainer = new ValvivexContainer();
			if (HotfixUpdater.UpdateModulesFromLocal(this, moduleNames, hotfixresult, hwnd, manifest, uilevel, hotfixContainer))
				core.RemoveAllModulesHotfixResult();

			CreateModules(moduleNames, aisDbId, manifest, isMissingComMsmHandle);

			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|-UpdateAndCreateModule|{DateTime.Now.ToString("o")}");
		}

		/// <summary>
		/// Parsing ignores case, so "database" selects BackupType.Database. Enum.TryParse also
		/// accepts numeric text, even for values no name defines.
		/// </summary>
		private static BackupType parseRestoreType(string restoreType)
		{
			BackupType type;
			if (!Enum.TryParse(restoreType, true, out type))
			{
				throw new ArgumentException(string.Format(
					"Špatně zadaný typ obnovy. Požadovaný typ obnovy:{0}. Očekávané typy jsou {1}",
					restoreType, string.Join(", ", Enum.GetNames(typeof (BackupType)))));
			}
			return type;
		}

		/// <summary>
		/// Stores the serial as an attribute of a trace listener registered as "blacklist", if
		/// there is one; any exception is swallowed, so initialization cannot fail here.
		/// </summary>
		private static void saveSerialNumber(string serial)
		{
			try
			{
				var trace = Trace.Listeners["blacklist"];
				if (trace != null)
				{
					trace.Attributes["serial"] = serial;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Both factories pass this assembly's version, not that of any module.
		/// </summary>
		private CgmserverAlcatrasPasswordRepository CreateAlcatrazRepository(int hwnd)
		{
			var assemblyVersion = Assembly.GetExecutingAssembly ().GetName().Version;
			return Core.CreateRepository(hwnd, assemblyVersion);
		}

		private AlcatrazService CreateAlcatrazService(int hwnd)
		{
			var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
			var service = Core.CreateAlcatrazService(hwnd, assemblyVersion);

			return service;
		}

		/// <summary>
		/// Each lookup step that comes up empty returns silently and stores nothing: no assembly
		/// name, load failure, no type name, type not found or a null instance. The instance is
		/// initialized before it is stored, so a throwing initialization leaves no entry. A repeat
		/// for the same name replaces the earlier object, and the ebooking data push runs after
		/// storing so a new ebooking module can receive it.
		/// </summary>
		private void CreateModule(string aisDbId, XmlElement manifest, bool isMissingComMsmHandle, string moduleName)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|loadingAssembly|{DateTime.Now.ToString("o")}|{aisDbId}|{isMissingComMsmHandle}|{moduleName}");
			var assName = ModuleInitializer.GetAssemblyName(moduleName);

			if (string.IsNullOrWhiteSpace(assName)) return;

			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|Assembly:|{DateTime.Now.ToString("o")}|{assName}");

			//Moduly davame primo do stejneho adresare
			var ass = Assembly.LoadWithPartialName(assName);

			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|assemblyLoaded|{ass != null}|{DateTime.Now.ToString("o")}");

			if (ass == null) return;

			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|finding ComStarter|{DateTime.Now.ToString("o")}");
			var typeName = ModuleInitializer.GetTypeName(moduleName);
			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|finding type|{DateTime.Now.ToString("o")}|{typeName}");
			if (string.IsNullOrWhiteSpace(typeName)) return;

			var type = ass.GetType(typeName);
			if (type == null) return;


			Trace.WriteLineIf(ssIntf.Enabled,
				$"[{ssIntf.DisplayName}]|creating instance|{DateTime.Now.ToString("o")}");

			// Requires a public parameterless constructor; otherwise MissingMethodException
			// propagates to CreateModules.
			var result = Activator.CreateInstance(type);
			if (result == null) return;

			InitializeModule(aisDbId, manifest, isMissingComMsmHandle, moduleName, result);

			moduleObjects[moduleName] = result;

			InvokeAlcatrazServiceData();
		}

		/// <summary>
		/// Issues an empty-bodied DELETE for /backup/{jobId}.7z, the same name downloadFile reads;
		/// the "N" format gives 32 hex digits without hyphens. GetResponse throws WebException for
		/// error statuses such as 404, which Backup handles. Disposing the response releases the
		/// connection.
		/// </summary>
		private void deleteFile(Guid jobId)
		{
			var restoreRequest = (HttpWebRequest) WebRequest.Create(string.Format("https://{0}:{1}/backup/{2}.7z",
				serverName, serverPort, jobId.ToString("N")));
			restoreRequest.Method = "DELETE";
			restoreRequest.KeepAlive = false;
			restoreRequest.ServicePoint.Expect100Continue = false;
			restoreRequest.ContentType = "application/octet-stream";
			restoreRequest.SendChunked = false;
			restoreRequest.ContentLength = 0;
			restoreRequest.GetResponse().Dispose();
		}

		/// <summary>
		/// Blocks the calling task until the download finishes. The token registration calls
		/// CancelAsync, which makes the awaited download fail with cancellation. Progress events
		/// report only the percentage, as text.
		/// </summary>
		private void downloadFile(string targetFile, Guid jobId, CancellationToken ct,
			ISubject<IProgress> progress)
		{
			var address = string.Format("https://{0}:{1}/backup/{2}.7z", serverName, serverPort, jobId.ToString("N"));
			Trace.WriteLine(address);
			using (var client = new WebClient())
			using (ct.Register(client.CancelAsync))
			{
				client.DownloadProgressChanged += (sender, dpcea) =>
				{
					progress.OnNext(new Progress(dpcea.ProgressPercentage.ToString()));
				};
				// GetResult rethrows the task's exception itself rather than wrapping it in an
				// AggregateException.
				client.DownloadFileTaskAsync(address, targetFile).GetAwaiter().GetResult();
			}
		}

		private bool IsProductMissing()
		{
			return string.IsNullOrWhiteSpace(aisType) || string.IsNullOrWhiteSpace(aisUrl);
		}

		/// <summary>
		/// Streams the archive by PUT to /restore/{jobId}.7z for the later restore job.
		/// Cancellation is checked after each read, before writing, and progress reports the
		/// cumulative byte count. For example, a 2.5 MiB file is sent as 1048576, 1048576 and
		/// 524288 bytes, reported as 1048576, 2097152 and 2621440. The response is read only after
		/// the request stream is closed; an error status throws WebException and faults the restore
		/// task.
		/// </summary>
		private void uploadFile(Guid jobId, string SOURCEARCHIVE, CancellationToken ct,
			ISubject<IProgress> progress)
		{
			var address = string.Format("https://{0}:{1}/restore/{2}.7z", serverName, serverPort, jobId.ToString("N"));
			progress.OnNext(new Progress(string.Format("Starting upload {0}", address)));
			var restoreRequest = (HttpWebRequest) WebRequest.Create(address);
			restoreRequest.Method = "PUT";
			restoreRequest.KeepAlive = true;
			restoreRequest.ServicePoint.Expect100Continue = false;
			restoreRequest.ContentType = "application/octet-stream";
			restoreRequest.SendChunked = true;
			restoreRequest.ContentLength = new FileInfo(SOURCEARCHIVE).Length;
			using (var fs = File.OpenRead(SOURCEARCHIVE))
			{
				// 2 << 19 is 1,048,576 bytes, so the file is read and sent in 1 MiB chunks.
				var buffer = new byte[2 << 19];
				int bytesRead;
				using (var rs = restoreRequest.GetRequestStream())
				{
					while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0)
					{
						ct.ThrowIfCancellationRequested();
						rs.Write(buffer, 0, bytesRead);
						rs.Flush();
						progress.OnNext(new Progress(string.Format("Uploaded {0}", fs.Position)));
					}
				}
			}

			restoreRequest.GetResponse().Dispose();
			progress.OnNext(new Progress(string.Format("Uploading finished")));
		}

		/// <summary>
		/// Adapts server-side job polling to IAsyncResult, so callers can wait on it together with
		/// the cancellation token. Polling starts in the constructor and keeps going after a result
		/// until Dispose, which Backup and Restore call through using.
		/// </summary>
		private class ServerLongRunningOperation : IAsyncResult, IDisposable
		{
			private object asyncState;
			private IDisposable d;

			private Exception exception;

			private bool isCompleted;

			/// <summary>
			/// Counts the log lines already forwarded to the progress subject; it is passed back to
			/// the server on each poll.
			/// </summary>
			private int lines;

			private bool result;

			/// <summary>
			/// A manual-reset event stays signalled once set, so both the caller's WaitAny and
			/// EndOperation's WaitOne pass after completion.
			/// </summary>
			private ManualResetEvent waithandle = new ManualResetEvent(false);

			/// <summary>
			/// The first status call happens 300 ms after construction, then every 300 ms, and each
			/// response's log text is forwarded line by line. A null job result is filtered out,
			/// while a non-null one is stored as the result and releases the wait handle. A polling
			/// exception is stored, and sequence completion is recorded as
			/// OperationCanceledException; either way the wait handle is released.
			/// </summary>
			public ServerLongRunningOperation(AsyncCallback callback, object asyncState, ISubject<IProgress> log, IAuthW server, Guid jobId)
			{
				this.asyncState = asyncState;
				/* watch server status after 300 ms */

				d = Observable.Interval(TimeSpan.FromMilliseconds(300))
					.Select(x =>
					{
						string backupLog;
						var jobResult = server.AisBackupGetStatus(out backupLog, jobId, 200,
							lines);
						using (StringReader reader = new StringReader(backupLog))
						{
							string s;
							while ((s = reader.ReadLine()) != null)
							{
								log.OnNext(new Progress(s));
								lines++;
							}
						}
						return jobResult;
					})
					.Where(r => r != null)
					.Subscribe(r =>
					{
						result = r.Value;
						finish(callback);
					}, ex =>
					{
						exception = ex;
						finish(callback);
					}, () =>
					{
						exception = new OperationCanceledException();
						finish(callback);
					});
			}

			public object AsyncState => asyncState;

			public WaitHandle AsyncWaitHandle => waithandle;

			public bool CompletedSynchronously => true;

			public Exception Exception => exception;

			public bool IsCompleted => isCompleted;

			public bool Result => result;

			public static ServerLongRunningOperation BeginOperation(ISubject<IProgress> log, IAuthW server, Guid jobId,
				AsyncCallback callback, object asyncState)
			{
				return new ServerLongRunningOperation(callback, asyncState, log, server, jobId);
			}

			/// <summary>
			/// Blocks until finished, then rethrows any stored exception or returns the server's
			/// result. The argument must be an instance from BeginOperation, or the cast throws
			/// InvalidCastException.
			/// </summary>
			public static bool EndOperation(IAsyncResult ar)
			{
				ar.AsyncWaitHandle.WaitOne();
				var mar = (ServerLongRunningOperation) ar;
				if (mar.exception != null)
					throw mar.exception;
				return mar.result;
			}

			public void Dispose()
			{
				d.Dispose();
			}

			/// <summary>
			/// Marks completion, releases waiters and invokes the callback, which both callers here
			/// pass as null.
			/// </summary>
			private void finish(AsyncCallback callback)
			{
				isCompleted = true;
				waithandle.Set();
				if (callback != null)
					callback(this);
			}
		}
	}
}
