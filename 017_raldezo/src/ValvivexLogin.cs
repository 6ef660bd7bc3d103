/*
 * Static entry points for login, lookup and AIS registration requests. Each method traces entry
 * and exit and calls either a login client or ValvivexLoginUI. When the caller passes a stream, it
 * serialises the full response into it, and it reduces the outcome to a return value, usually an
 * empty string on failure. The stream carries the detailed response while the return value only
 * signals success or carries an identifier.
 */
namespace raldezo
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;
	using raldezo.Messages;
	using System.Xml;

	public class ValvivexLogin
	{
		private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ValvivexLogin).Name.ToLowerInvariant(), String.Concat("Protokoluje rozhranni ", typeof(ValvivexLogin).ToString()), "1");

		#region LDAP

		/// <summary>
		/// Returns the lookup's success flag. ServerName and ServerPort are copied whenever a
		/// response arrives, even an unsuccessful one, but DbId stays Guid.Empty unless the lookup
		/// succeeded.
		/// </summary>
		public static bool AisGetInfoByUrl(String AisType, String AisUrl, Stream aisGetInfoByUrlResult,
				ILoginClient loginClient, out String ServerName, out String ServerPort, out Guid DbId)
		{
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.AisGetInfoByUrl|{1}|{2}|{3}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), AisType, AisUrl));
			bool res = false;

			ServerName = null;
			ServerPort = null;
			DbId = Guid.Empty;

			IAisGetInfoByUrlResponse lookupResult = loginClient.AisGetInfoByUrl(AisType, AisUrl);

			// The response is written to the stream before the null check below, so WriteResponse
			// receives lookupResult even when it is null.
			if (aisGetInfoByUrlResult != null) {
				AisGetInfoByUrlResponse.WriteResponse(lookupResult, aisGetInfoByUrlResult);
			}

			if (lookupResult != null) {
				res = lookupResult.IsSuccesful;
				ServerName = lookupResult.ServerName;
				ServerPort = lookupResult.ServerPort;
			}

			if (lookupResult != null && lookupResult.IsSuccesful) {
				DbId = lookupResult.AisDbId;
			}

			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.AisGetInfoByUrl|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), res));

			return res;
		}

		/// <summary>
		/// Writes nothing and returns normally when Invoke returns null; the caller can only detect
		/// that case by an unchanged stream.
		/// </summary>
		public static void AisStart(Guid dbId, String serial, String key, string[] productCodes,
				Stream aisStartResult, Invoker loginClient)
		{
			// The key is masked as "***" in the trace, and product codes are joined with "^".
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.AisStart|{1}|{2}|{3}|{4}|{5}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), dbId, serial, "***", String.Join("^", productCodes)));

			IResponse resp;

			AisStartRequest req = new AisStartRequest(dbId, serial, key, productCodes);
			resp = loginClient.Invoke(req);

			if (resp != null) {
				resp.Doc.Save(aisStartResult);
			}

			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.AisStart|{1}",
				ssIntf.DisplayName, DateTime.Now.ToString("s")));
		}

		public static bool AisSubscribe(String AisType, String AisUrl, String Certificate, Stream aisSubscribeResult,
				Invoker loginClient)
		{
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.AisSubscribe|{1}|{2}|{3}|{4}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), AisType, AisUrl, Certificate));

			IResponse resp;

			// The request is sent with 30000 as the extra Invoke argument, as in AisInitModule.
			resp = loginClient.Invoke(new AisSubscribeRequest(AisType, AisUrl, Certificate), 30000);

			if (resp != null) {
				Response.WriteResponse(resp, aisSubscribeResult);
			}

			// True only for a non-null response that is not a failure.
			var res = resp != null && !resp.IsFailure;
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.AisSubscribe|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), res));

			return res;
		}

		/// <summary>
		/// Runs the interactive LDAP login and returns the user's Guid as a string, unlike LoginUI,
		/// which returns the session id. Both require a valid result that has a Guid and a
		/// non-empty SessionId.
		/// </summary>
		public static String Autenticate(Int32 hwnd, Stream authResult, ILoginClient loginClient, ILoginConfig config)
		{
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.Autenticate|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd));

			String res = String.Empty;

			ValvivexLoginUI loginUI = new ValvivexLoginUI();

			ILoginResponse loginResult = loginUI.LdapLogin(hwnd, loginClient, config);

			if (authResult != null) {
				LoginResponse.WriteResponse(loginResult, authResult);
			}

			if (loginResult != null && loginResult.IsValid) {
				if (loginResult.Guid.HasValue && (!String.IsNullOrEmpty(loginResult.SessionId))) {
					res = loginResult.Guid.Value.ToString();
				}
			}

			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.Autenticate|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), res));

			return res;
		}

		/// <summary>
		/// Returns the Guid of the chosen entry, or an empty string when LdapList yields none. The
		/// list response is written only when both it and the stream are non-null, and the possibly
		/// null selection is passed along with it.
		/// </summary>
		public static String List(String sessionId, Int32 hwnd, Stream lookupResult, ILoginClient loginClient)
		{
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.List|{1}|{2}|{3}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), sessionId, hwnd));

			String res = String.Empty;
			ValvivexLoginUI loginUI = new ValvivexLoginUI();

			IListResponse listResp;
			IAuthInfo loginResult = loginUI.LdapList(hwnd, loginClient, out listResp);

			if (loginResult != null) {
				res = loginResult.Guid.ToString();
			}

			if (lookupResult != null && listResp != null) {
				ListResponse.WriteResponse(listResp, lookupResult, loginResult);
			}

			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.List|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), res));

			return res;
		}
		#endregion

		/// <summary>
		/// Non-interactive login. Server info is fetched first because its Certificate is passed to
		/// Autenticate, and a null reply throws ArgumentNullException before any credentials are
		/// sent.
		/// </summary>
		public static String Login(String username, String password, Stream authResult,
			ILoginClient loginClient)
		{
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.Login|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), username));

			String res = String.Empty;

			IGetCertResponse serverInfo = loginClient.GetServerInfo();
			if (serverInfo == null) {
				throw new ArgumentNullException("serverInfo", "Server nepředal informace pro šifrování.");
			}

			ILoginResponse loginResult = loginClient.Autenticate(username, password, serverInfo.Certificate);

			if (loginResult != null) {
				LoginResponse.WriteResponse(loginResult, authResult);
			}

			if (loginResult != null && loginResult.IsValid) {
				// A valid result without a Guid or without a session id still returns an empty
				// string.
				if (loginResult.Guid.HasValue && (!String.IsNullOrEmpty(loginResult.SessionId))) {
					res = loginResult.SessionId;
				}
			}

			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.Login|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), res));

			return res;
		}

		public static String LoginUI(Int32 hwnd, Stream sa, ILoginClient loginClient, ILoginConfig config)
		{
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.LoginUI|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd));

			String res = String.Empty;

			ValvivexLoginUI loginUI = new ValvivexLoginUI();
			ILoginResponse loginResult = loginUI.LdapLogin(hwnd, loginClient, config);

			if (sa != null) {
				LoginResponse.WriteResponse(loginResult, sa);
			}

			if (loginResult != null && loginResult.IsValid) {
				if (loginResult.Guid.HasValue && (!String.IsNullOrEmpty(loginResult.SessionId))) {

					res = loginResult.SessionId;
				}
			}

			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.LoginUI|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), res));

			return res;
		}

		/// <summary>
		/// The Guid constructor throws FormatException on a malformed objectGuid before any request
		/// is sent. On success the result is XmlConvert.ToString(true), which is "true"; otherwise
		/// it is an empty string.
		/// </summary>
		public static String Lookup(String sessionId, String objectGuid, Stream lookupResult,
				ILoginClient loginClient)
		{
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.Lookup|{1}|{2}|{3}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), sessionId, objectGuid));

			String res = String.Empty;
			Guid objGuid = new Guid(objectGuid);
			ILookupResponse lookupResp = loginClient.Lookup(objGuid);

			if (lookupResult != null) {
				LookupResponse.WriteResponse(lookupResp, lookupResult);
			}

			if (lookupResp != null && lookupResp.IsSuccesful) {
				res = XmlConvert.ToString(lookupResp.IsSuccesful);
			}

			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.Lookup|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), res));

			return res;
		}

		internal static void AisInitModule(Guid dbId, String moduleName, Int32 moduleVersion, Stream aisManifestStream, Invoker loginClient)
		{
			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValvivexLogin.AisInitModule|{1}|{2}|{3}|{4}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), dbId, moduleName, moduleVersion));

			IResponse resp;
			resp = loginClient.Invoke(new AisInitModuleRequest(dbId, moduleName, moduleVersion), 30000);


			if (resp != null) {
				Response.WriteResponse(resp, aisManifestStream);
			}

			// Computed only for the exit trace; callers learn the outcome from the manifest
			// stream.
			var res = resp != null && !resp.IsFailure;

			Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValvivexLogin.AisInitModule|{1}|{2}",
				ssIntf.DisplayName, DateTime.Now.ToString("s"), res));

		}
	}
}
