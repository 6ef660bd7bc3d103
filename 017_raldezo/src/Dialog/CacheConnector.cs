/*
 * Wraps a late-bound COM command object so that server routines and commands can be run through a
 * fixed, typed surface, and traces every call on entry and exit. The static CreateObject picks a
 * ProgID from the connector kind, creates the COM instance and, for the Cache kind, logs it in
 * from a connection file in the folder the shell reports; COM failures during that login are
 * turned into readable text by getMsmErrorDescription. The constructor takes such an object, saves
 * the process current directory and switches it to the folder of a DLL found through the registry.
 * Server, Do and Xecute then forward to the object through Type.InvokeMember. Dispose optionally
 * logs out and always puts the saved current directory back, so every instance should be disposed
 * once its calls are done.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Reflection;
using System.Diagnostics;

namespace Dialog
{
	/// <summary>
	/// Summary description for CacheConnector.
	/// </summary>
	public class CacheConnector: ICacheConnector
	{
		#region Types
		/// <summary>
		/// Selects the ProgID and the login step used by CreateObject; a value outside these two
		/// makes CreateObject throw ArgumentException before any COM object is created.
		/// </summary>
		public enum MConnectorType
		{
			/// <summary>
			/// Comunicate with native 64bit cache server through regular socket
			/// </summary>
			Cache = 1,
			/// <summary>
			/// DCOM connection (obsolete as of Cache 2007.1)
			/// </summary>
			Dcom = 2,
		}
		#endregion

		#region Variables

		/// <summary>
		/// Shell entry point used only by getSystemDirectory; the caller supplies the StringBuilder
		/// as the output buffer, and its capacity sets how many characters the shell may write into
		/// it.
		/// </summary>
		[DllImport("shell32.dll")]
		private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner,
			[Out] System.Text.StringBuilder lpszPath, int nFolder, bool fCreate);

		/// <summary>
		/// When true, Dispose calls Logout on the wrapped object; when false (the constructor
		/// default), the object is left logged in and only the current directory is restored.
		/// </summary>
		private bool created;
		/// <summary>
		/// Current directory saved by the constructor before it is replaced; Dispose writes it
		/// back, so it must be captured before the switch to the DLL folder.
		/// </summary>
		private string m_backupCurrentDirectory;
		/// <summary>
		/// Trace switch named after the lower-cased class name ("cacheconnector") with default
		/// value "1", so tracing is on unless configuration sets the switch off; every WriteLineIf
		/// in this class checks it, and DisplayName is the bracketed tag at the start of each trace
		/// line.
		/// </summary>
		private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(CacheConnector).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(CacheConnector).ToString(), "1");
		/// <summary>
		/// The COM command object that every late-bound call goes to; it is set once in the
		/// constructor and never replaced.
		/// </summary>
		private object m_mCommand = null;
		/// <summary>
		/// Runtime type of m_mCommand, cached so each InvokeMember call can reflect on it without
		/// calling GetType again.
		/// </summary>
		private System.Type m_mCommandType = null;
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CacheConnector"/> class.
		/// </summary>
		/// <param name="mCommand">The m command.</param>
		/// <param name="created">if set to <c>true</c> [created].</param>
		/// <exception cref="System.ArgumentNullException"></exception>
		public CacheConnector(object mCommand, bool created = false)
		{
			// Stored first so that Dispose knows whether to log out; the optional parameter leaves
			// it false unless the caller states that the object should be logged out.
			this.created = created;
			// Entry trace lines use "+" and exit lines use "-" after the tag, followed by an ISO
			// 8601 round-trip timestamp ("o" format), so paired lines can be matched and timed.
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+CacheConnector.CacheConnector|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), mCommand));
			// The directory must be saved before readMsmDir changes it;
			// Environment.CurrentDirectory is process-wide, so the change affects every thread
			// until Dispose restores it.
			this.m_backupCurrentDirectory = Environment.CurrentDirectory;
			// readMsmDir throws ApplicationException when the registry entry is missing or holds
			// no backslash; in that case the directory stays unchanged and no instance is
			// produced.
			Environment.CurrentDirectory = readMsmDir();

			// A null command object is rejected here, so all later members can call InvokeMember
			// on m_mCommandType without a null check.
			if (mCommand == null)
				throw new ArgumentNullException("mCommand");
			Trace.WriteLineIf(ssIntf.Enabled, "using passed object");
			m_mCommand = mCommand;
			// GetType on a COM object returns its runtime wrapper type, and InvokeMember on that
			// type goes through IDispatch by name, which is why members are called by string
			// below.
			m_mCommandType = mCommand.GetType();
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-CacheConnector.CacheConnector|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets the server.
		/// </summary>
		/// <value>The server.</value>
		public string Server
		{
			// Each read of Server is a fresh late-bound property get on the COM object; no value
			// is cached between calls.
			get
			{
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+CacheConnector.Server|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
				// An empty argument array is needed because InvokeMember takes the arguments as an
				// array even for a property get.
				object[] args = new object[] { };
				// The returned value is cast straight to string: null passes through as null,
				// while a non-string value raises InvalidCastException after the call has already
				// been made.
				string result = (string)m_mCommandType.InvokeMember("Server", BindingFlags.GetProperty, null, m_mCommand, args);
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-CacheConnector.Server|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
				return result;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Creates the object.
		/// </summary>
		/// <param name="connectorType">Type of the connector.</param>
		/// <returns>System.Object.</returns>
		/// <exception cref="System.ArgumentException">Zadán nepodporovaný typ připojení {0}.</exception>
		/// <exception cref="System.ApplicationException">Není možné se přihlásit k serveru Caché</exception>
		public static object CreateObject(MConnectorType connectorType)
		{
			// progID is assigned in every non-throwing branch of the switch below, which is what
			// lets it be used after the switch.
			String progID;
			// The first switch only maps the kind to a ProgID; a value outside the enum throws
			// here, before the registry is consulted or any COM object is created.
			switch (connectorType)
			{
				case MConnectorType.Cache:
					progID = "M.Command"; break;
				case MConnectorType.Dcom:
					progID = "MISOLE.MISCommand.1"; break;
				default:
					throw new ArgumentException(string.Format("Zadán nepodporovaný typ připojení {0}.", connectorType), "connectorType");
			}
			// Type.GetTypeFromProgID resolves the ProgID through the COM registration on this
			// machine and returns a type whose instances are created through COM.
			System.Type classMType = System.Type.GetTypeFromProgID(progID);
			Trace.WriteLineIf(ssIntf.Enabled, "creating Cache connection - should NOT be used - obsolete");
			// The instance is created before any login attempt; for the Dcom kind it is returned
			// exactly as created, with no further calls made on it.
			object mCommand = Activator.CreateInstance(classMType);
			// The second switch runs the per-kind setup once the object exists; the first switch
			// has already thrown for any other value.
			switch (connectorType)
			{
				case MConnectorType.Cache:
					// TrimEnd removes any trailing backslash so exactly one separator is used:
					// both "C:\Dir\" and "C:\Dir" give "C:\Dir\doktorproxy.mco".
					string doktorProxyName = getSystemDirectory().TrimEnd('\\') + "\\" + "doktorproxy.mco";
					// The try covers only the login call, so failures while creating the COM
					// object are not translated and reach the caller unchanged.
					try
					{
						// LoginFromMCO reports success as 0; any other short return value is
						// turned into ApplicationException. Type.Missing is passed as the password
						// so the COM call sees that optional argument as omitted.
						if (loginFromMCO(classMType, mCommand, doktorProxyName, Type.Missing) != 0)
							throw new ApplicationException("Není možné se přihlásit k serveru Caché");
					}
					catch (TargetInvocationException ex)
					{
						// InvokeMember wraps an exception thrown by the invoked member in
						// TargetInvocationException, so the COM error has to be taken from
						// InnerException.
						if (ex.InnerException is COMException)
						{
							// The prefix starts empty, so the message thrown below is exactly the
							// text chosen by getMsmErrorDescription.
							string cacheErrorMessage = "";
							// COMException.ErrorCode is a signed int, while the case labels in
							// getMsmErrorDescription are above int.MaxValue; the unchecked cast
							// keeps the bit pattern, for example -2147220992 becomes 0x80040200.
							uint errCode = unchecked((uint)((COMException)ex.InnerException).ErrorCode);
							string errorMessage = getMsmErrorDescription(cacheErrorMessage, errCode);
							// This Trace.WriteLine does not check the switch, so login failures
							// reach the trace listeners even when call tracing is turned off.
							Trace.WriteLine(errorMessage);
							// The new ApplicationException carries only the translated text and
							// does not keep the COMException as its inner exception.
							throw new ApplicationException(errorMessage);
						}
						// A bare throw rethrows the TargetInvocationException with its original
						// stack when the inner exception is not a COM error.
						throw;
					}
					// After a successful login the Cache-kind object is returned ready for Do and
					// Xecute.
					break;
				case MConnectorType.Dcom:
					// The Dcom kind needs no login step here.
					break;
				default:
					throw new ArgumentException(string.Format("Zadán nepodporovaný typ připojení {0}.", connectorType), "connectorType");
			}

			// The caller receives an untyped COM object and normally passes it to the
			// CacheConnector constructor.
			return mCommand;
		}

		/// <summary>
		/// Gets the MSM error description.
		/// </summary>
		/// <param name="cacheErrorMessage">The cache error message.</param>
		/// <param name="errCodeException">The err code exception.</param>
		/// <returns>System.String.</returns>
		private static string getMsmErrorDescription(string cacheErrorMessage, uint errCodeException)
		{
			// The switch is on a uint so that HRESULT values with the high bit set can be written
			// as plain hexadecimal case labels. Each matching case appends one fixed text to the
			// prefix; no case can match more than one value.
			switch (errCodeException)
			{
				// 0x800402xx codes cover failures of the COM wrapper itself, and each text ends
				// with its HRESULT in hexadecimal. Example: 0x80040209 appends "Filename not found
				// ... (HRESULT:0x80040209)".
				case 0x80040200:
					cacheErrorMessage += "Out-of-memory in wrapper.(HRESULT:0x80040200)";
					break;
				case 0x80040201:
					cacheErrorMessage += "Failed to initialize MSM-API DLL.(HRESULT:0x80040201)";
					break;
				case 0x80040202:
					cacheErrorMessage += "No VERSION keyword in file.(HRESULT:0x80040202)";
					break;
				case 0x80040203:
					cacheErrorMessage += "No TYPE keyword in file.(HRESULT:0x80040203)";
					break;
				case 0x80040204:
					cacheErrorMessage += "Unknown value for TYPE keyword.(HRESULT:0x80040204)";
					break;
				case 0x80040205:
					cacheErrorMessage += "No SERVER keyword in file.(HRESULT:0x80040205)";
					break;
				case 0x80040206:
					cacheErrorMessage += "Could not start or connect to MSM-Workstation.(HRESULT:0x80040206)";
					break;
				case 0x80040207:
					cacheErrorMessage += "LOCAL type of connection not supported.(HRESULT:0x80040207)";
					break;
				case 0x80040208:
					cacheErrorMessage += "Do or Xecute attempted but not logged in.(HRESULT:0x80040208)";
					break;
				case 0x80040209:
					cacheErrorMessage += "Filename not found (after a LoginFromMCO or LoadFromMCO method).(HRESULT:0x80040209)";
					break;
				case 0x8004020A:
					cacheErrorMessage += "Failed to load the MSMAPIU.DLL.(HRESULT:0x8004020A)";
					break;
				case 0x8004020B:
					cacheErrorMessage += "Need to connect to a Unicode server.(HRESULT:0x8004020B)";
					break;
				#region socket errors
				// In the 0x800403xx block the low byte matches the hexadecimal number quoted in
				// the text, and the decimal number in parentheses is 10000 plus that byte:
				// 0x80040310 gives "(10016) 0x10". Codes 0x80040338 and 0x80040341 have no case
				// and fall to the default text.
				case 0x80040301:
					cacheErrorMessage += "MSM_SOCKET_LOGIN (10001) 0x1 Socket error on login Unable to connect to the login server. Verify that the server is running and the address is correct.";
					break;
				case 0x80040302:
					cacheErrorMessage += "MSM_SOCKET_SERVER (10002) 0x2 Socket error on M server Unable to connect to the dedicated server. Verify that sufficient MSM partitions are available to start a dedicated server.";
					break;
				case 0x80040303:
					cacheErrorMessage += "MSM_NETINIT (10003) 0x3 msm_initialize() not called Call msm_initialize() before using msm_login() for the first time.";
					break;
				case 0x80040304:
					cacheErrorMessage += "MSM_NETDOWN (10004) 0x4 Underlying net system failed The underlying network subsystem failed.";
					break;
				case 0x80040305:
					cacheErrorMessage += "MSM_SDNUM (10005) 0x5 No more socket descriptors No additional socket descriptors are available in the WinSock implementation. Close one of the connections and then retry.";
					break;
				case 0x80040306:
					cacheErrorMessage += "MSM_CONNERR (10006) 0x6 Connection error Non-specific problem with connection.";
					break;
				case 0x80040307:
					cacheErrorMessage += "MSM_SDERR (10007) 0x7 Invalid descriptor An invalid system descriptor was passed. Either a connection was not established with this descriptor, or the connection was terminated with msm_logout().";
					break;
				case 0x80040308:
					cacheErrorMessage += "MSM_INVPARTSIZE (10008) 0x8 Invalid partition size The partition size must be greater than 20 and less than MSMK_MAXPSIZE.This code also is returned from msm_partsize() if the specified partition size cannot be obtained.";
					break;
				case 0x80040309:
					cacheErrorMessage += "MSM_PASSWD (10009) 0x9 Invalid MSM-Activate/API login password The supplied password does not match the server system's password.";
					break;
				case 0x8004030A:
					cacheErrorMessage += "MSM_TCPLIB (10010) 0xA WinSock library not found The WinSock library was not found in the Windows directory.";
					break;
				case 0x8004030B:
					cacheErrorMessage += "MSM_TCPVER (10011) 0xB Invalid WinSock version The WinSock library must be Version 1.1 or later.";
					break;
				case 0x8004030C:
					cacheErrorMessage += "MSM_LOCAL_CONN (10012) 0xC Local communications error An error occurred while connecting to the local server. Either a connection is already established, or the local server was not started in MSM.";
					break;
				case 0x8004030D:
					cacheErrorMessage += "MSM_BLOCKING (10013) 0xD WinSock blocking A previous MSM-Activate/API call has not yet returned.";
					break;
				case 0x8004030E:
					cacheErrorMessage += "MSM_NOPART (10014) 0xE No server partition No partition was available to start the dedicated server.";
					break;
				case 0x8004030F:
					cacheErrorMessage += "MSM_LICENSE (10015) 0xF License expired The DLL license expired.";
					break;
				case 0x80040310:
					cacheErrorMessage += "MSM_TIMEOUT (10016) 0x10 Read timeout A read timeout occurred before a response was received from the MSM server.";
					break;
				case 0x80040311:
					cacheErrorMessage += "MSM_INCOMPLETEDATA (10017) 0x11 Incomplete data returned The data returned is incomplete.";
					break;
				case 0x80040312:
					cacheErrorMessage += "MSM_VXD_ERROR (10018) 0x12 Local communications error An error occurred with the local communications system.";
					break;
				case 0x80040313:
					cacheErrorMessage += "MSM_APIWIN (10019) 0x13 APIWIN not started The APIWIN.EXE must be started before local MSM-Activate/API calls.";
					break;
				case 0x80040314:
					cacheErrorMessage += "MSM_GDBSIZE (10020) 0x14 Invalid GDB size The size parameter is incorrect.";
					break;
				case 0x80040315:
					cacheErrorMessage += "MSM_GDB (10021) 0x15 Invalid GDB The global data block is invalid.";
					break;
				case 0x80040316:
					cacheErrorMessage += "MSM_LOCKMODE (10022) 0x16 Invalid lock mode The lock mode parameter is invalid. The parameter must be 0, 1, or 2.";
					break;
				case 0x80040317:
					cacheErrorMessage += "MSM_NOSIBLING (10023) 0x17 No other siblings No global nodes are available when using msm_global_order or msm_global_query.";
					break;
				case 0x80040318:
					cacheErrorMessage += "MSM_SDB (10024) 0x18 Invalid SDB The subscript data block is invalid.";
					break;
				case 0x80040319:
					cacheErrorMessage += "MSM_SUBPOS (10025) 0x19 Invalid subscript position The position parameter is invalid.";
					break;
				case 0x8004031A:
					cacheErrorMessage += "MSM_PARTSIZE (10026) 0x1A Partition size not given The requested position size was not granted.";
					break;
				case 0x8004031B:
					cacheErrorMessage += "MSM_LTIMEOUT (10027) 0x1B Lock timeout The msm_global_lock command timed out without locking the requested global.";
					break;
				case 0x8004031C:
					cacheErrorMessage += "MSM_INVSUBSCR (10028) 0x1C Invalid subscript The subscript contains invalid data.";
					break;
				case 0x8004031D:
					cacheErrorMessage += "MSM_NAME (10029) 0x1D GDB and SDB zero length The GDB and SDB structures were both passed with zero length fields.";
					break;
				case 0x8004031E:
					cacheErrorMessage += "MSM_NOSUCHUCI (10030) 0x1E Invalid UCI The specified UCI does not exist. The UCI must be three uppercase characters or a NULL pointer.";
					break;
				case 0x8004031F:
					cacheErrorMessage += "MSM_NOSUCHVOLGRP (10031) 0x1F Invalid volume group The specified volume group does not exist. The volume group must be three uppercase parameters or a NULL pointer.";
					break;
				case 0x80040320:
					cacheErrorMessage += "MSM_NULLSUBSCR (10032) 0x20 Empty subscript A subscript cannot be passed as an empty string.";
					break;
				case 0x80040321:
					cacheErrorMessage += "MSM_ARGCNT (10033) 0x21 Incorrect number of arguments The number of arguments passed is invalid.";
					break;
				case 0x80040322:
					cacheErrorMessage += "MSM_STRLEN (10034) 0x22 String too long or empty The string passed is either greater than MSMK_STRING_LENGTH or is passed as a NULL pointer.";
					break;
				case 0x80040323:
					cacheErrorMessage += "MSM_UNSPECIFIED (10035) 0x23 Unspecified error An unknown error occurred in the MSM system.";
					break;
				case 0x80040324:
					cacheErrorMessage += "MSM_NOPORT (10036) 0x24 No dedicated port available All dedicated ports on the server appear to be in use.";
					break;
				case 0x80040325:
					cacheErrorMessage += "MSM_RETURNLEN (10037) 0x25 Returned data too long The returned data exceeded the buffer size and was truncated.";
					break;
				case 0x80040326:
					cacheErrorMessage += "MSM_SECURITY (10038) 0x26 Invalid response from server There was a client/server security failure.";
					break;
				case 0x80040327:
					cacheErrorMessage += "MSM_PROTOCOL (10039) 0x27 Server response does not conform to protocol The format of a message from the server was invalid.";
					break;
				case 0x80040328:
					cacheErrorMessage += "MSM_DO2PARAMS (10040) 0x28 DO2PARAMS structure incorrectly filled-in There is an inconsistency within the DO2PARAMS structure. Refer to the documentation and sample code.";
					break;
				case 0x80040329:
					cacheErrorMessage += "MSM_CONNECTED (10041) 0x29 Already connected to server MSM-Activate/Java only. Indicates an attempt to login when object is already connected to a server, or an attempt to logout when object is not connected.";
					break;
				case 0x8004032A:
					cacheErrorMessage += "MSM_SOCKET_ERROR (10042) 0x2A Unspecified error using a socket MSM-Activate/Java only. An unspecified error occurred during a socket operation.";
					break;
				case 0x8004032B:
					cacheErrorMessage += "MSM_ARRAY (10043) 0x2B Could not send array, must be an array of variants Verify that array is at least one dimension in size and consists of types that can be sent.";
					break;
				case 0x8004032C:
					cacheErrorMessage += "MSM_PSIZE (10044) 0x2C Partition size Attempt to login with an invalid partition size";
					break;
				case 0x8004032D:
					cacheErrorMessage += "MSM_VERSN (10045) 0x2D Invalid client version The server cannot connect to this version of the client. Either the client or the server will need to be updated.";
					break;
				case 0x8004032E:
					cacheErrorMessage += "MSM_INVRC (10046) 0x2E Invalid record type This record type is not allowed due to the server's security restrictions on which commands can be used.";
					break;
				case 0x8004032F:
					cacheErrorMessage += "MSM_ALLOW (10047) 0x2F Do command not allowed The Do entry point is not on the list of allowed entry points. Change security options of server to fix this.";
					break;
				case 0x80040330:
					cacheErrorMessage += "MSM_UTFCONV (10048) 0x30 Cannot convert between Unicode and UTF8 format Either a Unicode character was supplied that could not be converted to UTF-8, or the UTF-8 sequence from the server is not a valid Unicode character.";
					break;
				case 0x80040331:
					cacheErrorMessage += "MSM_M_ERROR (10049) 0x31 Base M error code All errors that signify an M error are returned above this base code.";
					break;
				case 0x80040332:
					cacheErrorMessage += "MSM_SBSCR (10050) 0x32 Invalid subscript The subscript is invalid; either it is empty or contains $C(0).";
					break;
				case 0x80040333:
					cacheErrorMessage += "MSM_NAKED (10051) 0x33 Invalid naked reference Access to the global variable that uses the naked indicator is invalid.";
					break;
				case 0x80040334:
					cacheErrorMessage += "MSM_PROT (10052) 0x34 Protection error A user without proper authorization attempted to access a global.";
					break;
				case 0x80040335:
					cacheErrorMessage += "MSM_UNDEF (10053) 0x35 Undefined variable An attempt was made to reference a nonexistent local or global variable.";
					break;
				case 0x80040336:
					cacheErrorMessage += "MSM_PGMOV (10054) 0x36 Insufficient partition memory There is insufficient memory space left in the partition to complete the operation.";
					break;
				case 0x80040337:
					cacheErrorMessage += "MSM_STKOV (10055) 0x37 Stack overflow The system stack overflowed because of nested indirection, program loop, etc.";
					break;
				case 0x80040339:
					cacheErrorMessage += "MSM_SYNTX (10057) 0x39 Invalid syntax The interpreter encountered a syntax error in a line during execution.";
					break;
				case 0x8004033A:
					cacheErrorMessage += "MSM_NOPGM (10058) 0x3A No program A reference was made to a nonexistent program.";
					break;
				case 0x8004033B:
					cacheErrorMessage += "MSM_MXSTR (10059) 0x3B Maximum string length exceeded The value of a string exceeds the maximum length allowed by the system.";
					break;
				case 0x8004033C:
					cacheErrorMessage += "MSM_DKSER (10060) 0x3C Invalid database block A block read from disk was not of the expected type.";
					break;
				case 0x8004033D:
					cacheErrorMessage += "MSM_DKHER (10061) 0x3D Unrecoverable disk error An unrecoverable error occurred while the system either was reading from or writing to disk.";
					break;
				case 0x8004033E:
					cacheErrorMessage += "MSM_CMMND (10062) 0x3E Illegal command The interpreter encountered an illegal command.";
					break;
				case 0x8004033F:
					cacheErrorMessage += "MSM_FUNCT (10063) 0x3F Function error The interpreter encountered an undefined or improperly used function.";
					break;
				case 0x80040340:
					cacheErrorMessage += "MSM_INDER (10064) 0x40 Indirection error The interpreter encountered an illegal or incorrect use of the indirection operator.";
					break;
				case 0x80040342:
					cacheErrorMessage += "MSM_DIVER (10066) 0x42 Divide by zero An attempt was made to divide by zero.";
					break;
				case 0x80040343:
					cacheErrorMessage += "MSM_DKFUL (10067) 0x43 Volume group full No additional space is available on the disk within current UCI limits.";
					break;
				case 0x80040344:
					cacheErrorMessage += "MSM_LINER (10068) 0x44 Line does not exist A reference was made to a nonexistent line.";
					break;
				case 0x80040345:
					cacheErrorMessage += "MSM_MERGE (10069) 0x45 Merge error The MERGE destination operand is a descendant of the source operand.";
					break;
				case 0x80040346:
					cacheErrorMessage += "MSM_MODER (10070) 0x46 Device mode error An attempt to access a device is inconsistent with the open parameters.";
					break;
				case 0x80040347:
					cacheErrorMessage += "MSM_MXMEM (10071) 0x47 VIEW outside limits A memory address supplied to the VIEW command or $VIEW function is outside the limits allowed by MSM.";
					break;
				case 0x80040348:
					cacheErrorMessage += "MSM_MXNUM (10072) 0x48 Value too large The value of a number is greater than the largest number allowed.";
					break;
				case 0x80040349:
					cacheErrorMessage += "MSM_NODEV (10073) 0x49 Open invalid device An attempt was made to open a device that is not defined to the system.";
					break;
				case 0x8004034A:
					cacheErrorMessage += "MSM_NOPEN (10074) 0x4A Use of an unopened device An attempt was made to use a device that was not previously opened.";
					break;
				case 0x8004034B:
					cacheErrorMessage += "MSM_SYSTM (10075) 0x4B MSM internal error The MSM system encountered an internal error. Reboot MSM as soon as possible.";
					break;
				case 0x8004034C:
					cacheErrorMessage += "MSM_DDPER (10076) 0x4C DDP server error The DDP server encountered an error while processing a transaction through the network.";
					break;
				case 0x8004034D:
					cacheErrorMessage += "MSM_BADCH (10077) 0x4D Invalid Kanji The system encountered an invalid Kanji or Shift-JIS character.";
					break;
				case 0x8004034E:
					cacheErrorMessage += "MSM_ASYNC (10078) 0x4E RVG synchronous error An error occurred during the asynchronous processing of a previous SET or KILL operation on an RVG.";
					break;
				case 0x8004034F:
					cacheErrorMessage += "MSM_BKERR (10079) 0x4F BREAK command The interpreter encountered a BREAK command.";
					break;
				case 0x80040350:
					cacheErrorMessage += "MSM_DKRES (10080) 0x50 Addressing reserved area The system attempted to allocate a block in the reserved area of the user's expansion area because the expansion area is almost full.";
					break;
				case 0x80040351:
					cacheErrorMessage += "MSM_DPARM (10081) 0x51 Parameter problem Either a parameter list was used incorrectly or an invalid use of the QUIT command occurred.";
					break;
				case 0x80040352:
					cacheErrorMessage += "MSM_EXPER (10082) 0x52 Exponential error An exponentiation error was detected.";
					break;
				case 0x80040353:
					cacheErrorMessage += "MSM_INHIB (10083) 0x53 Network database access inhibited An attempt to access a database through the network failed because database reads or writes are inhibited on the specified machine.";
					break;
				case 0x80040354:
					cacheErrorMessage += "MSM_ISYNT (10084) 0x54 Illegal line of code inserted An attempt was made to insert an illegal line of code.";
					break;
				case 0x80040355:
					cacheErrorMessage += "MSM_LCNSE (10085) 0x55 License jobs exceeded The number of jobs exceeds the license limit.";
					break;
				case 0x80040356:
					cacheErrorMessage += "MSM_MTERR (10086) 0x56 Magnetic tape error The last input or output operation to a tape device caused an error condition.";
					break;
				case 0x80040357:
					cacheErrorMessage += "MSM_NOSYS (10087) 0x57 Nonexistent VG The volume group name specified in an extended global reference does not exist or is not accessible through the network.";
					break;
				case 0x80040358:
					cacheErrorMessage += "MSM_NOUCI (10088) 0x58 Nonexistent UCI The UCI name specified in an extended global reference does not exist or is not accessible through the network.";
					break;
				case 0x80040359:
					cacheErrorMessage += "MSM_PCERR (10089) 0x59 Post-conditional error Either a post-conditional argument is not allowed on the command, or the post-conditional argument is invalid.";
					break;
				case 0x8004035A:
					cacheErrorMessage += "MSM_PLDER (10090) 0x5A Program load error The compiled code for the specified routine is from an older version of MSM and cannot be executed by the current version.";
					break;
				case 0x8004035B:
					cacheErrorMessage += "MSM_VWERR (10091) 0x5B VIEW buffer not opened The VIEW buffer is not available.";
					break;
				case 0x8004035C:
					cacheErrorMessage += "MSM_ZCALL (10092) 0x5C Invalid ZCALL Either the function name specified on the $ZCALL does not exist, or the specified parameters are invalid.";
					break;
				case 0x8004035D:
					cacheErrorMessage += "MSM_ZCERR (10093) 0x5D Routine ZCALL error Indicates that an error occurred in the routine invoked by a $ZCALL function.";
					break;
				case 0x8004035E:
					cacheErrorMessage += "MSM_ZSAVE (10094) 0x5E Line too large to ZSAVE During compilation, one of the lines in a routine is too large to fit in the disk buffer.";
					break;
				case 0x8004035F:
					cacheErrorMessage += "MSM_ZSVGP (10095) 0x5F Invalid p-code type A ZSAVE command was issued, but the volume group was not enabled for the p-code type.";
					break;
				case 0x80040360:
					cacheErrorMessage += "MSM_TPROC (10096) 0x60 Transaction processing error A transaction processing error occurred.";
					break;
				case 0x80040361:
					cacheErrorMessage += "MSM_DSCON (10097) 0x61 Terminal disconnected The terminal connection was disconnected.";
					break;
				case 0x80040362:
					cacheErrorMessage += "MSM_CLOBR (10098) 0x62 Attempt to overlay current routine An attempt was made to overlay the current routine.";
					break;
				#endregion
				#region Interpreter and disk errors
				// In this block the third byte picks the category named in the text (5 command, 6
				// argument, 7 expression, 8 reference, 9 value, A environmental, B disk) and the
				// low byte is the leading number: 0x8004060D gives "13 Argument type error: Bad
				// command".
				case 0x80040500:
					cacheErrorMessage += "0 Command Type error: Unrecognized command";
					break;
				case 0x80040601:
					cacheErrorMessage += "1 Argument type error: Missing parenthesis";
					break;
				case 0x80040602:
					cacheErrorMessage += "2 Argument type error: Missing or bad colon";
					break;
				case 0x80040603:
					cacheErrorMessage += "3 Argument type error: Missing or bad equals";
					break;
				case 0x80040604:
					cacheErrorMessage += "4 Argument type error: Missing or bad local variable";
					break;
				case 0x80040605:
					cacheErrorMessage += "5 Argument type error: Missing or bad global variable";
					break;
				case 0x80040606:
					cacheErrorMessage += "6 Argument type error: Missing or bad function";
					break;
				case 0x80040607:
					cacheErrorMessage += "7 Argument type error: Missing or bad routine name";
					break;
				case 0x80040608:
					cacheErrorMessage += "8 Argument type error: Missing or bad routine label";
					break;
				case 0x80040609:
					cacheErrorMessage += "9 Argument type error: Missing or bad routine offset";
					break;
				case 0x8004060A:
					cacheErrorMessage += "10 Argument type error: Indirect argument error";
					break;
				case 0x8004060B:
					cacheErrorMessage += "11 Argument type error: Argument condition error";
					break;
				case 0x8004060C:
					cacheErrorMessage += "12 Argument type error: Bad argument delimiter";
					break;
				case 0x8004060D:
					cacheErrorMessage += "13 Argument type error: Bad command";
					break;
				// Expression-type codes 0x80040700 through 0x80040709 use the low byte as the
				// leading number; any other 0x800407xx value goes to the default.
				case 0x80040700:
					cacheErrorMessage += "0 Expression type error: Bad special variable name";
					break;
				case 0x80040701:
					cacheErrorMessage += "1 Expression type error: Bad system function";
					break;
				case 0x80040702:
					cacheErrorMessage += "2 Expression type error: Bad local variable";
					break;
				case 0x80040703:
					cacheErrorMessage += "3 Expression type error: Bad global variable";
					break;
				case 0x80040704:
					cacheErrorMessage += "4 Expression type error: Bad string constant";
					break;
				case 0x80040705:
					cacheErrorMessage += "5 Expression type error: Bad numeric constant";
					break;
				case 0x80040706:
					cacheErrorMessage += "6 Expression type error: Unbalanced parenthesis";
					break;
				case 0x80040707:
					cacheErrorMessage += "7 Expression type error: Invalid syntax in term";
					break;
				case 0x80040708:
					cacheErrorMessage += "8 Expression type error: Bad operator";
					break;
				case 0x80040709:
					cacheErrorMessage += "9 Expression type error: Bad delimiter";
					break;
				// Reference-type codes run without gaps from 0x80040800 to 0x80040827, so the
				// leading number runs from 0 to 39.
				case 0x80040800:
					cacheErrorMessage += "0 Reference type error: Undefined local variable";
					break;
				case 0x80040801:
					cacheErrorMessage += "1 Reference type error: Undefined global variable";
					break;
				case 0x80040802:
					cacheErrorMessage += "2 Reference type error: Undefined label";
					break;
				case 0x80040803:
					cacheErrorMessage += "3 Reference type error: Undefined routine";
					break;
				case 0x80040804:
					cacheErrorMessage += "4 Reference type error: Invalid naked reference";
					break;
				case 0x80040805:
					cacheErrorMessage += "5 Reference type error: Non-existent device or no memory for window";
					break;
				case 0x80040806:
					cacheErrorMessage += "6 Reference type error: Unsubscripted local reference required";
					break;
				case 0x80040807:
					cacheErrorMessage += "7 Reference type error: Variable reference required (no expressions)";
					break;
				case 0x80040808:
					cacheErrorMessage += "8 Reference type error: ZLOAD usage error during routine execution";
					break;
				case 0x80040809:
					cacheErrorMessage += "9 Reference type error: Undefined UCI reference";
					break;
				case 0x8004080A:
					cacheErrorMessage += "10 Reference type error: Attempted ZINSERT of an invalid line";
					break;
				case 0x8004080B:
					cacheErrorMessage += "11 Reference type error: Unknown data type";
					break;
				case 0x8004080C:
					cacheErrorMessage += "12 Reference type error: Missing function parameter";
					break;
				case 0x8004080D:
					cacheErrorMessage += "13 Reference type error: Undefined system in cross-system reference";
					break;
				case 0x8004080E:
					cacheErrorMessage += "14 Reference type error: Global access protection violation";
					break;
				case 0x8004080F:
					cacheErrorMessage += "15 Reference type error: Volume group protection violation";
					break;
				case 0x80040810:
					cacheErrorMessage += "16 Reference type error: XCALL error";
					break;
				case 0x80040811:
					cacheErrorMessage += "17 Reference type error: Formal list not entered via DO command";
					break;
				case 0x80040812:
					cacheErrorMessage += "18 Reference type error: QUIT with argument inside FOR scope";
					break;
				case 0x80040813:
					cacheErrorMessage += "19 Reference type error: QUIT with argument, but routine not extrinsic";
					break;
				case 0x80040814:
					cacheErrorMessage += "20 Reference type error: Argumentless QUIT, but routine was extrinsic";
					break;
				case 0x80040815:
					cacheErrorMessage += "21 Reference type error: Extrinsic subroutine ended without Q parm";
					break;
				case 0x80040816:
					cacheErrorMessage += "22 Reference type error: Label requires a formal list";
					break;
				case 0x80040817:
					cacheErrorMessage += "23 Reference type error: Actual parms exceed parms in formal list";
					break;
				case 0x80040818:
					cacheErrorMessage += "24 Reference type error: Formal list parameter is subscripted variable";
					break;
				case 0x80040819:
					cacheErrorMessage += "25 Reference type error: Duplicate variable name in formal list";
					break;
				case 0x8004081A:
					cacheErrorMessage += "26 Reference type error: Passing value by reference in JOB not allowed";
					break;
				case 0x8004081B:
					cacheErrorMessage += "27 Reference type error: MERGE operand is descendant of other";
					break;
				case 0x8004081C:
					cacheErrorMessage += "28 Reference type error: Nested mnemonic namespace request";
					break;
				case 0x8004081D:
					cacheErrorMessage += "29 Reference type error: Undefined structured system variable";
					break;
				case 0x8004081E:
					cacheErrorMessage += "30 Reference type error: FOR control variable was KILLed";
					break;
				case 0x8004081F:
					cacheErrorMessage += "31 Reference type error: Unsupported OMI feature";
					break;
				case 0x80040820:
					cacheErrorMessage += "32 Reference type error: Object value is undefined";
					break;
				case 0x80040821:
					cacheErrorMessage += "33 Reference type error: Undefined object method or property";
					break;
				case 0x80040822:
					cacheErrorMessage += "34 Reference type error: VIEW restriction violation";
					break;
				case 0x80040823:
					cacheErrorMessage += "35 Reference type error: MWAPI reference to undefined element";
					break;
				case 0x80040824:
					cacheErrorMessage += "36 Reference type error: Required MWAPI attribute missing";
					break;
				case 0x80040825:
					cacheErrorMessage += "37 Reference type error: Mnemonicspace not in mnemonic list";
					break;
				case 0x80040826:
					cacheErrorMessage += "38 Reference type error: Undefined mnemonicspace";
					break;
				case 0x80040827:
					cacheErrorMessage += "39 Reference type error: Device does not support mnemonicspace";
					break;
				// Value-type codes run from 0x80040900 to 0x80040927 with the low byte as the
				// leading number, e.g. 0x80040912 gives "18 Value-type error: Raised zero to
				// non-positive power".
				case 0x80040900:
					cacheErrorMessage += "0 Value-type error: String exceeded maximum length";
					break;
				case 0x80040901:
					cacheErrorMessage += "1 Value-type error: $SELECT function error";
					break;
				case 0x80040902:
					cacheErrorMessage += "2 Value-type error: Divide by zero";
					break;
				case 0x80040903:
					cacheErrorMessage += "3 Value-type error: Negative number";
					break;
				case 0x80040904:
					cacheErrorMessage += "4 Value-type error: Maximum number";
					break;
				case 0x80040905:
					cacheErrorMessage += "5 Value-type error: Device not open";
					break;
				case 0x80040906:
					cacheErrorMessage += "6 Value-type error: Invalid memory address";
					break;
				case 0x80040907:
					cacheErrorMessage += "7 Value-type error: String value required";
					break;
				case 0x80040908:
					cacheErrorMessage += "8 Value-type error: Indirection resulted in null value";
					break;
				case 0x80040909:
					cacheErrorMessage += "9 Value-type error: Indirection included more than name";
					break;
				case 0x8004090A:
					cacheErrorMessage += "10 Value-type error: Selected partition not active ($VIEW)";
					break;
				case 0x8004090B:
					cacheErrorMessage += "11 Value-type error: Invalid VIEW or $VIEW argument";
					break;
				case 0x8004090C:
					cacheErrorMessage += "12 Value-type error: Function parameter out of range";
					break;
				case 0x8004090D:
					cacheErrorMessage += "13 Value-type error: Invalid subscript";
					break;
				case 0x8004090E:
					cacheErrorMessage += "14 Value-type error: Device not open for access type attempted";
					break;
				case 0x8004090F:
					cacheErrorMessage += "15 Value-type error: Invalid character";
					break;
				case 0x80040910:
					cacheErrorMessage += "16 Value-type error: Not allowed to write block 0";
					break;
				case 0x80040911:
					cacheErrorMessage += "17 Value-type error: Invalid use of shared mode on VIEW buffer";
					break;
				case 0x80040912:
					cacheErrorMessage += "18 Value-type error: Raised zero to non-positive power";
					break;
				case 0x80040913:
					cacheErrorMessage += "19 Value-type error: Raised negative number to non-integer power";
					break;
				case 0x80040914:
					cacheErrorMessage += "20 Value-type error: Invalid $ZBN usage";
					break;
				case 0x80040915:
					cacheErrorMessage += "21 Value-type error: Invalid $ECODE value";
					break;
				case 0x80040916:
					cacheErrorMessage += "22 Value-type error: Invalid $FNUMBER parameter";
					break;
				case 0x80040917:
					cacheErrorMessage += "23 Value-type error: Invalid $RANDOM parameter";
					break;
				case 0x80040918:
					cacheErrorMessage += "24 Value-type error: Invalid READ length";
					break;
				case 0x80040919:
					cacheErrorMessage += "25 Value-type error: Invalid $NAME parameter";
					break;
				case 0x8004091A:
					cacheErrorMessage += "26 Value-type error: QUIT when $TLEVEL >0";
					break;
				case 0x8004091B:
					cacheErrorMessage += "27 Value-type error: Invalid $X or $Y value";
					break;
				case 0x8004091C:
					cacheErrorMessage += "28 Value-type error: Object reference required";
					break;
				case 0x8004091D:
					cacheErrorMessage += "29 Value-type error: MSM spooling error";
					break;
				case 0x8004091E:
					cacheErrorMessage += "30 Value-type error: Attempt to SET an object method";
					break;
				case 0x8004091F:
					cacheErrorMessage += "31 Value-type error: Attempt to SET a read-only object property";
					break;
				case 0x80040920:
					cacheErrorMessage += "32 Value-type error: Error accessing object";
					break;
				case 0x80040921:
					cacheErrorMessage += "33 Value-type error: Invalid MWAPI attribute name";
					break;
				case 0x80040922:
					cacheErrorMessage += "34 Value-type error: Invalid MWAPI attribute value";
					break;
				case 0x80040923:
					cacheErrorMessage += "35 Value-type error: Invalid MWAPI focus";
					break;
				case 0x80040924:
					cacheErrorMessage += "36 Value-type error: Invalid MWAPI font parameter";
					break;
				case 0x80040925:
					cacheErrorMessage += "37 Value-type error: Invalid MWAPI window mode";
					break;
				case 0x80040926:
					cacheErrorMessage += "38 Value-type error: Invalid nested ESTART";
					break;
				case 0x80040927:
					cacheErrorMessage += "39 Value-type error: Character must be single byte";
					break;
				// Environmental codes run from 0x80040A00 to 0x80040A23, leading numbers 0 to 35.
				case 0x80040A00:
					cacheErrorMessage += "0 Environmental error: Break key pressed";
					break;
				case 0x80040A01:
					cacheErrorMessage += "1 Environmental error: Attempt to exceed partition size";
					break;
				case 0x80040A02:
					cacheErrorMessage += "2 Environmental error: HALT command executed";
					break;
				case 0x80040A03:
					cacheErrorMessage += "3 Environmental error: LOCK table full";
					break;
				case 0x80040A04:
					cacheErrorMessage += "4 Environmental error: BREAK command executed";
					break;
				case 0x80040A05:
					cacheErrorMessage += "5 Environmental error: Expression stack overflow";
					break;
				case 0x80040A06:
					cacheErrorMessage += "6 Environmental error: System stack overflow";
					break;
				case 0x80040A07:
					cacheErrorMessage += "7 Environmental error: Old p-code needs to be saved";
					break;
				case 0x80040A08:
					cacheErrorMessage += "8 Environmental error: Circuit error during DDP operation";
					break;
				case 0x80040A09:
					cacheErrorMessage += "9 Environmental error: Reserved for DDP internal use";
					break;
				case 0x80040A0A:
					cacheErrorMessage += "10 Environmental error: DDP database access inhibited";
					break;
				case 0x80040A0B:
					cacheErrorMessage += "11 Environmental error: Reserved for future use";
					break;
				case 0x80040A0C:
					cacheErrorMessage += "12 Environmental error: I/O error on terminal operation";
					break;
				case 0x80040A0D:
					cacheErrorMessage += "13 Environmental error: I/O error on magnetic tape operation";
					break;
				case 0x80040A0E:
					cacheErrorMessage += "14 Environmental error: P-code too long to fit in one block";
					break;
				case 0x80040A0F:
					cacheErrorMessage += "15 Environmental error: ZQUIT error";
					break;
				case 0x80040A10:
					cacheErrorMessage += "16 Environmental error: DDP circuit disabled";
					break;
				case 0x80040A11:
					cacheErrorMessage += "17 Environmental error: ZTRAP command issued";
					break;
				case 0x80040A12:
					cacheErrorMessage += "18 Environmental error: Expression stack overflow on READ command";
					break;
				case 0x80040A13:
					cacheErrorMessage += "19 Environmental error: No p-code type for volume group on ZSAVE";
					break;
				case 0x80040A14:
					cacheErrorMessage += "20 Environmental error: P-code type not available for this system";
					break;
				case 0x80040A15:
					cacheErrorMessage += "21 Environmental error: Number of users exceeds license limit";
					break;
				case 0x80040A16:
					cacheErrorMessage += "22 Environmental error: Asynchronous error on remote volume group";
					break;
				case 0x80040A17:
					cacheErrorMessage += "23 Environmental error: Journal request in single-user mode";
					break;
				case 0x80040A18:
					cacheErrorMessage += "24 Environmental error: Transaction processing error";
					break;
				case 0x80040A19:
					cacheErrorMessage += "25 Environmental error: Routine is too large to load";
					break;
				case 0x80040A1A:
					cacheErrorMessage += "26 Environmental error: Host system is out of memory";
					break;
				case 0x80040A1B:
					cacheErrorMessage += "27 Environmental error: $ECODE has been SET";
					break;
				case 0x80040A1C:
					cacheErrorMessage += "28 Environmental error: Transaction is not restartable";
					break;
				case 0x80040A1D:
					cacheErrorMessage += "29 Environmental error: Job killed by KILLJOB";
					break;
				case 0x80040A1E:
					cacheErrorMessage += "30 Environmental error: ZSAVE license violation";
					break;
				case 0x80040A1F:
					cacheErrorMessage += "31 Environmental error: Socket license violation";
					break;
				case 0x80040A20:
					cacheErrorMessage += "32 Environmental error: Window type is not MTERM";
					break;
				case 0x80040A21:
					cacheErrorMessage += "33 Environmental error: KILL of open MTERM window";
					break;
				case 0x80040A22:
					cacheErrorMessage += "34 Environmental error: ESTOP command executed";
					break;
				case 0x80040A23:
					cacheErrorMessage += "35 Environmental error: TSTART nested too deeply";
					break;
				// The text names the range "0-32", but only the exact value 0x80040B00 matches
				// this case; 0x80040B01 through 0x80040B20 have no case and take the default
				// branch.
				case 0x80040B00:
					cacheErrorMessage += "0-32 Disk-type error: Block type mismatch, number is expected type";
					break;
				// Disk-type codes from 0x80040B21 to 0x80040B2B match one by one, leading numbers
				// 33 to 43.
				case 0x80040B21:
					cacheErrorMessage += "33 Disk-type error: Hardware disk I/O error";
					break;
				case 0x80040B22:
					cacheErrorMessage += "34 Disk-type error: Database full condition";
					break;
				case 0x80040B23:
					cacheErrorMessage += "35 Disk-type error: Block number mismatch";
					break;
				case 0x80040B24:
					cacheErrorMessage += "36 Disk-type error: Key/data exceeds maximum length";
					break;
				case 0x80040B25:
					cacheErrorMessage += "37 Disk-type error: Cannot open requested database";
					break;
				case 0x80040B26:
					cacheErrorMessage += "38 Disk-type error: Block being freed is already free";
					break;
				case 0x80040B27:
					cacheErrorMessage += "39 Disk-type error: Invalid block number";
					break;
				case 0x80040B28:
					cacheErrorMessage += "40 Disk-type error: Attempt to allocate block in reserved area";
					break;
				case 0x80040B29:
					cacheErrorMessage += "41 Disk-type error: Block contains invalid key";
					break;
				case 0x80040B2A:
					cacheErrorMessage += "42 Disk-type error: Block contains invalid data";
					break;
				case 0x80040B2B:
					cacheErrorMessage += "43 Disk-type error: KILL found invalid key";
					break;
				#endregion
				// Any unmatched code is appended in decimal, not hexadecimal: 0x80040400 gives the
				// fallback text followed by 2147746816.
				default:
					cacheErrorMessage += string.Format("Neznama chyba {0}", errCodeException);
					break;
			}
			// The result is the incoming prefix followed by the selected text; the only call, in
			// CreateObject, passes an empty prefix.
			return cacheErrorMessage;
		}
		/// <summary>
		/// Returns the path the shell writes for folder ID 41, as seen at the call below;
		/// CreateObject appends the connection file name to this path.
		/// </summary>
		private static string getSystemDirectory()
		{
			// A capacity of 260 characters matches the classic Windows path limit, which is the
			// size this shell call writes into.
			StringBuilder programFilesDirectory = new StringBuilder(260);
			// CSIDL_PROGRAM_FILESX86
			SHGetSpecialFolderPath(IntPtr.Zero, programFilesDirectory, 41, false);
			// The Boolean result of the shell call is not checked; the method returns whatever
			// text the buffer holds afterwards.
			return programFilesDirectory.ToString();
		}

		/// <summary>
		/// Calls LoginFromMCO by name on the given object with the file name and password as its
		/// two arguments; the result is unboxed as short, so a return of any other type raises
		/// InvalidCastException.
		/// </summary>
		private static short loginFromMCO(Type mCommandType, object mCommand, string mcoFileName, object passwd)
		{
			// The password is forwarded as given; CreateObject passes Type.Missing, which late
			// binding treats as an omitted optional argument.
			object[] args = new object[] { mcoFileName, passwd };
			short result = (short)mCommandType.InvokeMember("LoginFromMCO", BindingFlags.InvokeMethod, null, mCommand, args);
			return result;
		}

		/// <summary>
		/// Reads the default value of the InprocServer32 key for one fixed CLSID under
		/// HKEY_LOCAL_MACHINE, which holds the path of the DLL registered for that class, and
		/// returns the folder part with its trailing backslash.
		/// </summary>
		private static string readMsmDir()
		{
			string registryPath = "SOFTWARE\\Classes\\CLSID\\{DFAC0CA5-30A7-11CF-A890-0020AFF34D4D}\\InprocServer32";
			string path;
			// The key is opened read-only, and the using block closes the registry handle even if
			// reading the value throws.
			using (RegistryKey alreadyExistingKeyForRead = Registry.LocalMachine.OpenSubKey(registryPath, false))
			{
				// A missing key and a default value that is not a string both leave path null,
				// which the check below treats like a path with no separator.
				path = alreadyExistingKeyForRead == null ? null : alreadyExistingKeyForRead.GetValue("") as string;
			}
			// The last backslash marks the end of the folder part; -1 stands for both "no path"
			// and "no backslash".
			int i = path == null ? -1 : path.LastIndexOf("\\");
			if (i == -1)
				throw new ApplicationException("Adresář, kde je instalováno MSMOLE32.DLL je v registru špatně uveden.");
			// Substring keeps the backslash: "C:\Dir\lib.dll" has its last backslash at index 6,
			// so the method returns "C:\Dir\".
			return path.Substring(0, i + 1);
		}

		/// <summary>
		/// Calls Logout on the wrapped object with no arguments; only Dispose uses it, and Dispose
		/// ignores the returned short.
		/// </summary>
		private short logout()
		{
			object[] args = new object[] { };
			short result = (short)m_mCommandType.InvokeMember("Logout", BindingFlags.InvokeMethod, null, m_mCommand, args);
			return result;
		}

		#endregion
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member 'CacheConnector.Do(string, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object)'
		/// <summary>
		/// Runs a named routine on the server with up to 16 in/out arguments. Nulls are turned into
		/// omitted COM arguments on the way in and back into nulls on the way out, and values
		/// written by the routine are copied back into the caller's ref variables.
		/// </summary>
		public object Do(string routine,
			ref object v1, ref object v2, ref object v3, ref object v4,
			ref object v5, ref object v6, ref object v7, ref object v8,
			ref object v9, ref object v10, ref object v11, ref object v12,
			ref object v13, ref object v14, ref object v15, ref object v16)
		{
			// The entry trace records the routine name and all 16 incoming values before any of
			// them is changed.
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+CacheConnector.Do|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12}|{13}|{14}|{15}|{16}|{17}|{18}", ssIntf.DisplayName, DateTime.Now.ToString("o"), routine, v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16));
			try
			{
				// Null is replaced by Missing.Value so that COM late binding sees the argument as
				// omitted rather than as an empty value; this must happen before the
				// ParameterModifier flags are set below.
				if (v1 == null) { v1 = Missing.Value; }
				if (v2 == null) { v2 = Missing.Value; }
				if (v3 == null) { v3 = Missing.Value; }
				if (v4 == null) { v4 = Missing.Value; }
				if (v5 == null) { v5 = Missing.Value; }
				if (v6 == null) { v6 = Missing.Value; }
				if (v7 == null) { v7 = Missing.Value; }
				if (v8 == null) { v8 = Missing.Value; }
				if (v9 == null) { v9 = Missing.Value; }
				if (v10 == null) { v10 = Missing.Value; }
				if (v11 == null) { v11 = Missing.Value; }
				if (v12 == null) { v12 = Missing.Value; }
				if (v13 == null) { v13 = Missing.Value; }
				if (v14 == null) { v14 = Missing.Value; }
				if (v15 == null) { v15 = Missing.Value; }
				if (v16 == null) { v16 = Missing.Value; }

				// One flag per element of the args array: index 0 is the routine name, which is
				// never marked, and indices 1 to 16 match v1 to v16.
				ParameterModifier myModifiers = new ParameterModifier(17);
				// Only arguments that are not Missing.Value are marked by-reference. Example: v1 =
				// "A" and all others null sets only flag 1, so only v1 can receive a value back
				// from the routine.
				if (!Missing.Value.Equals(v1)) { myModifiers[1] = true; }
				if (!Missing.Value.Equals(v2)) { myModifiers[2] = true; }
				if (!Missing.Value.Equals(v3)) { myModifiers[3] = true; }
				if (!Missing.Value.Equals(v4)) { myModifiers[4] = true; }
				if (!Missing.Value.Equals(v5)) { myModifiers[5] = true; }
				if (!Missing.Value.Equals(v6)) { myModifiers[6] = true; }
				if (!Missing.Value.Equals(v7)) { myModifiers[7] = true; }
				if (!Missing.Value.Equals(v8)) { myModifiers[8] = true; }
				if (!Missing.Value.Equals(v9)) { myModifiers[9] = true; }
				if (!Missing.Value.Equals(v10)) { myModifiers[10] = true; }
				if (!Missing.Value.Equals(v11)) { myModifiers[11] = true; }
				if (!Missing.Value.Equals(v12)) { myModifiers[12] = true; }
				if (!Missing.Value.Equals(v13)) { myModifiers[13] = true; }
				if (!Missing.Value.Equals(v14)) { myModifiers[14] = true; }
				if (!Missing.Value.Equals(v15)) { myModifiers[15] = true; }
				if (!Missing.Value.Equals(v16)) { myModifiers[16] = true; }

				// InvokeMember expects an array of modifiers; one modifier describes the whole
				// argument list, and these by-reference flags are honoured for calls made through
				// COM.
				ParameterModifier[] myParameters = new ParameterModifier[] { myModifiers };
				// The argument order must match the COM Do signature: routine name first, then the
				// 16 values.
				object[] args = new object[] { routine, v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16 };
				// For by-reference arguments the binder writes the values returned by COM back
				// into args, which is why the array, not the local variables, is read afterwards.
				object result = m_mCommandType.InvokeMember("Do", BindingFlags.InvokeMethod, null, m_mCommand, args, myParameters, null, null);
				// Copies each slot back to the caller's ref parameter; unmarked slots still hold
				// Missing.Value or the value that was passed in.
				v1 = args[1];
				v2 = args[2];
				v3 = args[3];
				v4 = args[4];
				v5 = args[5];
				v6 = args[6];
				v7 = args[7];
				v8 = args[8];
				v9 = args[9];
				v10 = args[10];
				v11 = args[11];
				v12 = args[12];
				v13 = args[13];
				v14 = args[14];
				v15 = args[15];
				v16 = args[16];

				// Undoes the null-to-Missing mapping, so a caller that passed null gets null back
				// unless the routine wrote a value; reference equality works because Missing.Value
				// is a single shared instance.
				if (v1 == Missing.Value) { v1 = null; }
				if (v2 == Missing.Value) { v2 = null; }
				if (v3 == Missing.Value) { v3 = null; }
				if (v4 == Missing.Value) { v4 = null; }
				if (v5 == Missing.Value) { v5 = null; }
				if (v6 == Missing.Value) { v6 = null; }
				if (v7 == Missing.Value) { v7 = null; }
				if (v8 == Missing.Value) { v8 = null; }
				if (v9 == Missing.Value) { v9 = null; }
				if (v10 == Missing.Value) { v10 = null; }
				if (v11 == Missing.Value) { v11 = null; }
				if (v12 == Missing.Value) { v12 = null; }
				if (v13 == Missing.Value) { v13 = null; }
				if (v14 == Missing.Value) { v14 = null; }
				if (v15 == Missing.Value) { v15 = null; }
				if (v16 == Missing.Value) { v16 = null; }
				// The result is returned as the COM call produced it, with no conversion.
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-CacheConnector.Do result|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
				return result;
			}
			finally
			{
				// Runs on success and on exception alike, logging the ref values as they stand at
				// that point; after a failed call they may still be Missing.Value.
				Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-CacheConnector.Do|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12}|{13}|{14}|{15}|{16}|{17}", ssIntf.DisplayName, DateTime.Now.ToString("o"), v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16));
			}
		}

#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member 'CacheConnector.Do(string, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object, ref object)'

		/// <summary>
		/// Sends one command string to the COM Xecute method and returns its result cast to string;
		/// exceptions from the call reach the caller wrapped in TargetInvocationException.
		/// </summary>
		public string Xecute(String command)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+CacheConnector.Xecute|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), command));
			object[] args = new object[] { command };
			string result = (string)m_mCommandType.InvokeMember("Xecute", BindingFlags.InvokeMethod, null, m_mCommand, args);
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-CacheConnector.Xecute|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
			return result;
		}

		#region IDisposable Members

		/// <summary>
		/// Restores process state for this instance: it logs out when the created flag is set, then
		/// puts back the current directory saved by the constructor.
		/// </summary>
		public void Dispose()
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+CacheConnector.Dispose|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
			// Any exception from logout is written to the trace and swallowed so that the
			// directory restore below still runs.
			try
			{
				if (created)
				{
					logout();
				}
			}
			catch (Exception ex)
			{
				// Written with Trace.WriteLine, not WriteLineIf, so logout failures reach the
				// listeners even when the switch is off.
				Trace.WriteLine(ex.ToString());
			}
			// The directory is restored whether or not logout succeeded; Dispose is the only place
			// that undoes the constructor's directory change.
			Environment.CurrentDirectory = m_backupCurrentDirectory;
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-CacheConnector.Dispose|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
		}

		#endregion
	}
}
