/*
 * COM-visible facade that forwards login, AIS registration and module calls to the static
 * ValvivexLogin methods, turning COM arguments into .NET streams and tracing each call. A caller
 * first assigns ComMsmHandle; each public operation then builds its own proxy and client around
 * that handle, either through HttpProxyFactory keyed by an AIS type or through a CacheHttpProxy
 * over a CacheConnector. Server output goes into caller-supplied IStream objects wrapped by
 * StreamAdaptor, or into a memory buffer that is loaded into the caller's object afterwards.
 * Errors are traced and rethrown, and some paths also report them through
 * ValvivexContainer.FailException.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Xml;

using raldezo;
using raldezo.Jalralix;
using raldezo.Warmup2;
using Dialog;
using Dialog.Goblin;
using valvivex.lib;

namespace raldezo
{
	/**
	 * Implementace rozhraní přihlašování do Caché
	 */
	[ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
	[Guid("8BC0C2E8-261F-479E-8EFD-6670AC2A961D")]
	public class ComValvivexLogin
	{
		/// <summary>
		/// Tracing switch named after the lowercased class name and on by default through the "1"
		/// default value, which configuration can override; entry lines carry "+" before the method
		/// name and exit lines "-".
		/// </summary>
		private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComValvivexLogin).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ComValvivexLogin).ToString(), "1");

		/// <summary>
		/// Helper that LoginUI uses to wait for server services; it is created without a handle and
		/// receives one each time ComMsmHandle is set.
		/// </summary>
		private ICgmserverServices cgmserverServices = new CgmserverServices(null);

		/** Připojení ke Caché */
		private Object comMsmHandle;

		/// <summary>
		/// When the DorrilinLog setting names a file, a trace listener called "dorrilin" that
		/// appends to it is added; looking the name up first stops a second instance from adding a
		/// duplicate to the process-wide Trace.Listeners.
		/// </summary>
		public ComValvivexLogin()
		{
			String log = ConfigurationManager.AppSettings["DorrilinLog"];
			if (log != null)
			{
				// Any failure to open the log, such as a bad path or missing access, is swallowed,
				// so a logging problem does not stop the object from being created.
				try
				{
					TraceListenerCollection lst = System.Diagnostics.Trace.Listeners;
					TraceListener listener = lst["dorrilin"];
					if (listener == null)
					{
						String file = log;
						// FileShare.ReadWrite lets others open the same file while this writer
						// holds it, and AutoFlush writes each trace line to disk immediately.
						StreamWriter writer = new StreamWriter(new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
						writer.AutoFlush = true;
						System.Diagnostics.Trace.Listeners.Add(new TextWriterTraceListener(writer, "dorrilin"));
					}
				}
				catch
				{
				}
			}

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.ComValvivexLogin|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
		}

		/// <summary>
		/// Derives the AIS type from the runtime type of the handle: a type named exactly
		/// SqlConnection gives "DENTIST", anything else, including Missing, gives "PCDOKTOR". The
		/// handle must be set first, since GetType on null throws NullReferenceException.
		/// </summary>
		public String AisType
		{
			get
			{
				String aisType;
				if (comMsmHandle.GetType().Name.Equals("SqlConnection"))
				{
					aisType = "DENTIST";
				}
				else
				{
					aisType = "PCDOKTOR";
				}
				return aisType;
			}
		}

		public Object ComMsmHandle
		{
			get
			{
				Object comMsmHandle = this.comMsmHandle;
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.getComMsmHandle|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), comMsmHandle));
				return comMsmHandle;
			}

			set
			{
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.setComMsmHandle|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), value));
				this.comMsmHandle = value;
				// Keeps the services helper on the same connection, so LoginUI waits on the server
				// it then logs into.
				cgmserverServices.ComMsmHandle = value;
			}
		}

		/**
		  * Vrací informace o konexi do Caché na základe jejího URL. Metoda používá Ticket API (autentikaci pro AIS patro).
		  *
		  * @param AisType - typ AIS (PCDOKTOR, DENTIST, atd.), pro který je manifest vyžadován
		  * @param AisUrl - URL adresa Caché
		  * @param AisManifestStream - IStream, ve kterém je předán manifest
		  */
		public String AisGetInfoByUrl(String AisType, String AisUrl, Object AisManifestStream)
		{
			// No handle check is made here, and the AisType parameter hides the AisType property,
			// so the proxy kind is chosen by the caller's string rather than by the handle's type.
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.AisGetInfoByUrl|{1}|{2}|{3}", 
				ssIntf.DisplayName, DateTime.Now.ToString("s"), AisType, AisUrl));

			String result = String.Empty;
			try
			{
				ILoginClient loginClient = new LoginClient(HttpProxyFactory.Create(AisType, comMsmHandle));

				Stream aisManifestStream;
				
				// A DOMDocument is not a stream, so the manifest is collected in a MemoryStream
				// and loaded into the document after the call; an IStream is written in place
				// through StreamAdaptor. Any other argument type is rejected.
				bool needCopyManifestData = false;
				if (AisManifestStream is NETMSXML2.DOMDocument)
				{
					aisManifestStream = new MemoryStream();
					needCopyManifestData = true;
				}
				else if (AisManifestStream is IStream)
				{
					aisManifestStream = new StreamAdaptor((IStream)AisManifestStream);
				}
				else
				{
					throw new ArgumentException("Očekáván typ IStream nebo NETMSXML2.DOMDocument", "AisManifestStream");
				}
				using (aisManifestStream)
				{
					String siteName;
					String sessionId;
					Guid aisDbId;
					// Site name, session id and database id come back through out parameters but
					// are not returned to the COM caller; only the converted return value is.
					result = Convert.ToString(ValvivexLogin.AisGetInfoByUrl(AisType, AisUrl, aisManifestStream, loginClient, out siteName, out sessionId, out aisDbId));
					// Flushing before the copy makes sure every manifest byte has reached the
					// buffer or the COM stream.
					aisManifestStream.Flush();

					//kopirovani manifestu pro NETMSXML2.DOMDocument
					if (needCopyManifestData)
					{
						byte[] aisManifest = ((MemoryStream)aisManifestStream).ToArray();
						// A false result from load means the received bytes could not be loaded as
						// XML; this becomes a COMException, which the catch below traces and
						// rethrows.
						if (!((NETMSXML2.DOMDocument)AisManifestStream).load(aisManifest))
						{
							throw new COMException("Nepodařilo se načíst XML.");
						}
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				// A bare throw keeps the original exception and stack trace for the COM caller.
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.AisGetInfoByUrl|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), result ));
			return result;
		}

		/**
		 * Provádí registraci modulu pro daný db_id v evidenci v AIS patře.
		 * Tato metoda používá Ticket API (autentikaci pro AIS patro)
		 *                                                                  
		 * @param dbId - dbId databáze pro kterou je metoda volána
		 * @param moduleName - název modulu 
		 * @param moduleVersion - verze modulu 
		 * @param aisManifestStream - manifest modulu 
		 */
		public String AisInitModule(String dbId, String moduleName, int moduleVersion, IStream aisManifestStream)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.AisInitModule|{1}|{2}|{3}|{4}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), dbId, moduleName, moduleVersion));

			String result = String.Empty;
			try
			{
				// Both null and Missing.Value, the .NET value for an omitted COM optional
				// argument, count as an unset handle.
				if (comMsmHandle == null || comMsmHandle == Missing.Value)
				{
					throw new System.ArgumentException("Nebyl inicializováno spojení do serveru Caché", "comMsmHandle");
				}
				// These Cache operations always go through CacheHttpProxy over the handle, not
				// through HttpProxyFactory, so they do not depend on AisType.
				Invoker cacheInvoker = new Invoker(new CacheHttpProxy(new CacheConnector(comMsmHandle, false)));
				using (Stream manifestStream = new StreamAdaptor(aisManifestStream))
				{
					// dbId must be a GUID string; otherwise new Guid throws FormatException, which
					// is reported through FailException and rethrown.
					ValvivexLogin.AisInitModule(new Guid(dbId), moduleName, moduleVersion, manifestStream, cacheInvoker);
					manifestStream.Flush();
				}
			}
			catch (Exception e)
			{
				valvivex.lib.ValvivexContainer.FailException(e, "AisInitModule", new StackTrace(true));
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.AisInitModule|{1}",
				ssIntf.DisplayName, DateTime.Now.ToString("s")));
			// The returned string is always empty; success is shown only by the absence of an
			// exception.
			return result;
		}

		/** 
		  * Zaznamená aktuální verzi AIS pro databáze předané v argumentu serial. Tato metoda používá
		  * Ticket API (autentikaci pro AIS patro).
		  * 
		  * @param dbId - dbId databáze pro kterou je metoda volán
		  * @param serial - sériové čísla oddělené čárkou
		  * @param key - verifikační klíč pro sériová čísla
		  * @param productCodes - kódy modulů oddělené znakem |
		  * @param AisManifestStream - XML s manifestem
		  */
		public void AisStart(string dbId, string serial, string key, string productCodes, IStream AisManifestStream)
		{
			// The verification key is masked as *** in the trace, while serial numbers and product
			// codes are logged as given.
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.AisStart|{1}|{2}|{3}|{4}|{5}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), dbId, serial, "***", productCodes));

			String result = String.Empty;
			try
			{
				if (comMsmHandle == null || comMsmHandle == Missing.Value)
				{
					throw new System.ArgumentException("Nebyl inicializováno spojení do serveru Caché", "comMsmHandle");
				}
				Invoker cacheInvoker = new Invoker(new CacheHttpProxy(new CacheConnector(comMsmHandle, false)));
				using (Stream aisManifestStream = new StreamAdaptor(AisManifestStream))
				{
					Guid aisDbId = new Guid(dbId);
					// Split keeps empty entries, so "A||B" gives ["A","","B"] and an empty string
					// gives [""]; a null productCodes throws NullReferenceException before the
					// call.
					string[] productCodesArray = productCodes.Split('|');
					ValvivexLogin.AisStart(aisDbId, serial, key, productCodesArray, aisManifestStream, cacheInvoker);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.AisStart|{1}",
				ssIntf.DisplayName, DateTime.Now.ToString("s")));
		}

		/**
		 * Registruje databázi do AIS databáze.
		 * 
		 * @param AisType - typ AIS služby (PCDoktor, Server, Dental)
		 * @param AisUrl - URL databáze
		 * @param Certificate - předávaný certifikát. Může být prázdný řetězec
		 * @param aisSubscribeResult - stream, do kterého je nadefinován zápis odpovědi od AIS databáze
		 */
		public String AisSubscribe(String AisType, String AisUrl, String Certificate, IStream aisSubscribeResult)
		{
			String result = string.Empty;

			// The certificate text is written to the trace whenever tracing is on.
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.AisSubscribe|{1}|{2}|{3}|{4}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), AisType, AisUrl, Certificate));
			try
			{
				if (comMsmHandle == null || comMsmHandle == Missing.Value)
				{
					throw new System.ArgumentException("Nebyl inicializováno spojení do serveru Caché", "comMsmHandle");
				}
				Invoker cacheInvoker = new Invoker(new CacheHttpProxy(new CacheConnector(comMsmHandle, false)));
				using (Stream aisSubscribeStream = new StreamAdaptor(aisSubscribeResult))
				{
					// The value returned by ValvivexLogin.AisSubscribe is formatted with
					// XmlConvert, which uses XML Schema formatting rather than the current
					// culture.
					result = XmlConvert.ToString(ValvivexLogin.AisSubscribe(AisType, AisUrl, Certificate, 
						aisSubscribeStream, cacheInvoker));
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.AisSubscribe|{1}",
				ssIntf.DisplayName, DateTime.Now.ToString("s")));
			return result;
		}

		/** Autenticace proti ActiveDirectory uživatelem (module DENTIST) */
		public String Autenticate(int hwnd, IStream authResult)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.Autenticate|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd));

			String result = String.Empty;
			try
			{
				if (comMsmHandle == null || comMsmHandle == Missing.Value)
				{
					throw new System.ArgumentException("Nebyl inicializováno spojení do serveru Caché", "comMsmHandle");
				}
				// Here the proxy kind comes from the AisType property, that is from the handle's
				// type, and the same proxy goes both into the client and into
				// ValvivexLogin.Autenticate.
				IProxyConnection proxyConnector = HttpProxyFactory.Create(AisType, comMsmHandle);
				ILoginClient loginClient = new LoginClient(proxyConnector);
				using (Stream authResultStream = new StreamAdaptor(authResult))
				{
					result = ValvivexLogin.Autenticate(hwnd, authResultStream, loginClient, proxyConnector);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				throw;			
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.Autenticate|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), result));
			return result;
		}

		/** Vrací seznam uživatelů pro daný objekt (klinika) */
		public String List(String sessionId, int hwnd, IStream lookupResult)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.List|{1}|{2}|{3}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), sessionId, hwnd));

			String result = String.Empty;
			try
			{
				// This path builds the Cache client directly, without the handle check that the
				// other Cache operations make first.
				ILoginClient loginClient = new LoginClient(new CacheHttpProxy(new CacheConnector(comMsmHandle, false)));
				using (Stream lookupResultStream = new StreamAdaptor(lookupResult))
				{
					result = ValvivexLogin.List(sessionId, hwnd, lookupResultStream, loginClient);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.List|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), result));
			return result;
		}

		/** Login do SQL engine */
		public String Login(String username, String password, IStream authResult)
		{
			// No trace lines are written in this method, so neither username nor password reaches
			// the log from here; failures are also reported through FailException.
			String result = String.Empty;
			try
			{
				if (comMsmHandle == null || comMsmHandle == Missing.Value)
				{
					throw new System.ArgumentException("Nebyl inicializováno spojení do serveru Caché", "comMsmHandle");
				}
				ILoginClient loginClient = new LoginClient(new CacheHttpProxy(new CacheConnector(comMsmHandle, false)));
				using (Stream authResultStream = new StreamAdaptor(authResult))
				{
					result = ValvivexLogin.Login(username, password, authResultStream, loginClient);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				ValvivexContainer.FailException(e, "Selhalo přihlášení proti ActiveDirectory.");
				throw;
			}
			return result;
		}

        /** 
         * Přihlášení do systému s dialogem. Typ připojení je určován podle comMsmHandle.GetType().Name,
         * kde SqlConnection znamená DENTIST a ostatní PCDOKTOR.
         * 
         * @param hwnd - handle rodičovského okna
         * @param authResult - objekt, do kterého je načtena odpověď serveru
         * @param ldapType - typ vstupu ("2" integrovaný LDAP, jinak standardní LDAP)
         */
        public String LoginUI(int hwnd, IStream authResult, String ldapType = null)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.LoginUI|{1}|{2}|{3}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, ldapType));

			String result = String.Empty;
			try
			{
				if (comMsmHandle == null || comMsmHandle == Missing.Value)
				{
					throw new System.ArgumentException("Nebyl inicializováno spojení do serveru Caché", "comMsmHandle");
				}

				//Čekání na spuštění služeb serveru
				cgmserverServices.WaitServicesStatus(hwnd);

				LoginImplementation loginImplementation = GetLoginImplementation(ldapType);
				if (loginImplementation == LoginImplementation.IntegratedLdap)
				{
					using (MemoryStream authResultMemoryStream = new MemoryStream())
					{
						JalralixLogin jalralixLogin = new JalralixLogin();
						result = jalralixLogin.LoginUI(hwnd, authResultMemoryStream);
						authResultMemoryStream.Flush();

						// authResult is declared as IStream but is used through late binding: its
						// load method is invoked with the whole response as a byte array, so the
						// caller must pass an object that has such a method.
						authResult.GetType().InvokeMember("load", System.Reflection.BindingFlags.InvokeMethod, null, authResult, new Object[] { authResultMemoryStream.ToArray() });
					}
				}
				else
				{
					CacheConnector cacheConnector = new CacheConnector(comMsmHandle, false);
					IProxyConnection connectionWrapper = HttpProxyFactory.Create(AisType, comMsmHandle);
					ILoginClient loginClient = new LoginClient(connectionWrapper);

					using (MemoryStream authResultMemoryStream = new System.IO.MemoryStream())
					{
						// The same proxy goes into both the client and ValvivexLogin.LoginUI; the
						// response is buffered in memory and loaded into authResult the same way
						// as in the integrated branch.
						result = ValvivexLogin.LoginUI(hwnd, authResultMemoryStream, loginClient, connectionWrapper);
						authResultMemoryStream.Flush();

						authResult.GetType().InvokeMember("load", System.Reflection.BindingFlags.InvokeMethod, null, authResult, new Object[] { authResultMemoryStream.ToArray() });
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				ValvivexContainer.FailException(e, "Selhalo přihlášení proti ActiveDirectory - LoginUI.");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.LoginUI|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), result));
			return result;
		}

		/** Odhlášení ze serveru (pouze protokoluje volání) */
		public String Logout(String sessionId)
		{
			// Only traces entry and exit; no server call is made and the result is always empty.
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ComValvivexLogin.Logout|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), sessionId));

			String result = String.Empty;

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ComValvivexLogin.Logout|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), result));

			return result;
		}

		/** Informace o konkretním uživateli */
		public String Lookup(String sessionId, String objectGuid, IStream lookupResult)
		{
			String result = String.Empty;
			try
			{
				if (comMsmHandle == null || comMsmHandle == Missing.Value)
				{
					throw new System.ArgumentException("Nebyl inicializováno spojení do serveru Caché", "comMsmHandle");
				}
				// Same handle check and Cache client as Login; the record for objectGuid is
				// written into lookupResult through StreamAdaptor.
				ILoginClient loginClient = new LoginClient(new CacheHttpProxy(new CacheConnector(comMsmHandle, false)));
				using (Stream lookupResultStream = new StreamAdaptor(lookupResult))
				{
					result = ValvivexLogin.Lookup(sessionId, objectGuid, lookupResultStream, loginClient);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				throw;
			}
			return result;
		}

		/// <summary>
		/// RemoteLdap logs in through ValvivexLogin and a server proxy, IntegratedLdap through
		/// JalralixLogin.
		/// </summary>
		private enum LoginImplementation { RemoteLdap, IntegratedLdap }

		/// <summary>
		/// Precedence: DisableLdapSso equal to "1" forces RemoteLdap; otherwise JalralixLDAP equal
		/// to "1" or ldapType equal to "2" selects IntegratedLdap; anything else, including a null
		/// ldapType, gives RemoteLdap. Example: no settings and ldapType "2" gives IntegratedLdap,
		/// while the same call with DisableLdapSso "1" gives RemoteLdap. Matching is exact, so
		/// values such as "true" or " 1" count as not set.
		/// </summary>
		private LoginImplementation GetLoginImplementation(String ldapType)
		{
			LoginImplementation result = LoginImplementation.RemoteLdap;

			String disableLdapSso = ConfigurationManager.AppSettings["DisableLdapSso"];
			if ("1".Equals(disableLdapSso))
			{
				result = LoginImplementation.RemoteLdap;
			}
			else
			{
				String jalralixLdap = ConfigurationManager.AppSettings["JalralixLDAP"];
				if ("1".Equals(jalralixLdap))
				{
					result = LoginImplementation.IntegratedLdap;
				}
				else if ("2".Equals(ldapType))
				{
					result = LoginImplementation.IntegratedLdap;
				}
				else
				{
					result = LoginImplementation.RemoteLdap;
				}
			}

			return result;
		}
	}
}
