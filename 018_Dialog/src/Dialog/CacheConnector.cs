/*
 * Wraps a late-bound COM object, created from the ProgID "M.Command", so that callers log in to a
 * server once and then send it command strings. The constructor reads the directory of an
 * in-process COM server DLL from the registry and switches the process-wide current directory
 * there. It then creates the object and logs in with the file doktorproxy.mco from the Windows
 * system directory, turning a COM HRESULT raised during login into an ApplicationException with a
 * readable message. Each call to the object goes through Type.InvokeMember by method name, so
 * nothing about those calls is checked at compile time. After a successful construction callers
 * use Xecute, and Dispose logs out and restores the saved current directory; the COM object, its
 * runtime type and that saved directory are the state these steps share.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace Dialog
{
  /// <summary>
  /// Construction either ends with a zero login status or throws, so any instance a caller holds
  /// has passed the login check. Dispose is where the session is ended and the directory change is
  /// undone.
  /// </summary>
  public class CacheConnector : IDisposable
  {
    /// <summary>
    /// The COM instance created in the constructor; it is the target of every InvokeMember call and
    /// is released in the constructor's finally block when login did not succeed.
    /// </summary>
    System.Object m_mCommand;
    /// <summary>
    /// Current directory captured before the constructor changes it; the failed-login path and
    /// Dispose both write it back.
    /// </summary>
    string m_backupCurrentDirectory;
    /// <summary>
    /// Runtime type obtained from the ProgID; members are invoked on it by name as strings, so a
    /// misspelled name or a changed signature shows up only as an exception at run time.
    /// </summary>
    Type m_mCommandType;

    /// <summary>
    /// Sends one command string through the COM method named Xecute and returns that method's
    /// result cast to string. It relies on the login the constructor performed. Unlike the
    /// constructor, it does not translate COM errors, so a failure reaches the caller as whatever
    /// exception InvokeMember raises; the constructor's handling shows such failures arriving as a
    /// TargetInvocationException around a COMException.
    /// </summary>
    public string Xecute(string command)
    {
      // InvokeMember takes the arguments as an object array in positional order; this one holds
      // just the command.
      Object[] args = { command };
      // BindingFlags.InvokeMethod with a null binder calls the member by name through late
      // binding, so the method is resolved on the COM object only when this line runs.
      Object o = m_mCommandType.InvokeMember(
       "Xecute",
       BindingFlags.InvokeMethod,
       null,
       m_mCommand,
       args);
      // A direct cast rather than 'as': a null result gives null, but a returned value of any
      // other type throws InvalidCastException.
      string output = (string)o;
      return output;
    }

    /// <summary>
    /// Calls the COM method LoginFromMCO with a file name and a password argument and returns its
    /// status code; the constructor treats 0 as success and any other value as a failed login.
    /// </summary>
    short loginFromMCO(string mcoFileName, Object passwd)
    {
      // The password is typed Object so the caller can pass Missing.Value, which late binding
      // sends as an omitted optional argument.
      Object[] args = { mcoFileName, passwd };
      // Same late-bound call pattern as Xecute, aimed at LoginFromMCO.
      Object o = m_mCommandType.InvokeMember(
        "LoginFromMCO",
        BindingFlags.InvokeMethod,
        null,
        m_mCommand,
        args);
      // Unboxing needs the boxed value to be exactly a short; a result boxed as int or any other
      // type throws InvalidCastException instead of being converted.
      short rc = (short)o;
      return rc;
    }

    /// <summary>
    /// Calls the COM method Logout with no arguments and returns its status code; Dispose is its
    /// caller, and there the code is discarded and any exception is traced.
    /// </summary>
    short logout()
    {
      // An empty array passes zero arguments to the COM method.
      Object[] args = new Object[0];
      Object o = m_mCommandType.InvokeMember(
       "Logout",
       BindingFlags.InvokeMethod,
        null,
        m_mCommand,
        args);
      // Same exact-short unboxing rule as in loginFromMCO.
      short rc = (short)o;
      return rc;
    }

    /// <summary>
    /// Opens the session in a fixed order: save the current directory, find the DLL directory,
    /// switch to it, create the COM object, then log in. The try/finally around the login restores
    /// the directory and releases the COM object when login does not complete, while after a
    /// successful login both remain as they are until Dispose.
    /// </summary>
    public CacheConnector()
    {
      // Saved before anything is changed, so the finally block below and Dispose have the value to
      // restore.
      m_backupCurrentDirectory = System.Environment.CurrentDirectory;
      // readMsmDir throws when the registry entry is missing or holds no directory part; nothing
      // has been changed at that point, so nothing needs undoing.
      string msmDir = readMsmDir();
      // Environment.CurrentDirectory belongs to the whole process, so while the connector lives
      // every relative path resolved anywhere in the process, on any thread, starts from this
      // directory.
      System.Environment.CurrentDirectory = msmDir;
      // The one-argument overload of GetTypeFromProgID returns null rather than throwing when no
      // class is registered under the ProgID.
      m_mCommandType = Type.GetTypeFromProgID("M.Command");
      // Creates the COM instance while the process is already in the DLL directory.
      m_mCommand = Activator.CreateInstance(m_mCommandType);
      // Builds the login file path in the Windows system directory; trimming a trailing backslash
      // first keeps a single separator, e.g. C:\Windows\system32 and C:\Windows\system32\ both
      // give C:\Windows\system32\doktorproxy.mco.
      string tmpPath = System.Environment.SystemDirectory.TrimEnd(new Char[] { '\\' }) + "\\doktorproxy.mco";
      // Becomes true only after a zero status; the finally block reads it to decide whether to
      // undo the directory change and release the COM object.
      bool loggedIn = false;
      try
      {
        // Missing.Value leaves the password argument unsupplied in the COM call.
        short rc = loginFromMCO(tmpPath, Missing.Value);
        // A nonzero status is treated as failure even though no exception was raised.
        if (rc != 0)
        {
          // This ApplicationException is not a TargetInvocationException, so the catch below does
          // not handle it; the finally block still runs with loggedIn false and cleans up.
          throw new ApplicationException("Není možné se přihlásit k serveru Caché");
        }
        // Reached only when the call returned 0; from here on the finally block leaves the
        // directory and the COM object in place.
        loggedIn = true;
      }
      catch(System.Reflection.TargetInvocationException e)
      {
        // InvokeMember wraps an exception thrown by the invoked member in a
        // TargetInvocationException; only a COMException inside it gets a message lookup, and any
        // other inner exception leads the else branch to rethrow the original exception with its
        // stack intact.
        if (e.InnerException is System.Runtime.InteropServices.COMException)
        {
          // Starts empty and receives exactly one message from the switch, since each case,
          // default included, appends once and breaks.
          string err = "";
          // COMException.ErrorCode is a signed int, so failure HRESULTs are negative; casting to
          // uint lets them match the hex labels, e.g. -2147220992 becomes 0x80040200 and selects
          // the first case.
          switch ((uint)((System.Runtime.InteropServices.COMException)e.InnerException).ErrorCode)
          {
            // Codes 0x80040200 to 0x8004020B are errors of the COM wrapper itself, and only their
            // messages repeat the HRESULT in parentheses.
            case (uint)0x80040200:
              err += "Out-of-memory in wrapper.(HRESULT:0x80040200)";
              break;
            // Hex literals above int.MaxValue already have type uint in C#, so these labels need
            // no cast and the cast on the first label changes nothing.
            case 0x80040201:
              err += "Failed to initialize MSM-API DLL.(HRESULT:0x80040201)";
              break;
            case 0x80040202:
              err += "No VERSION keyword in file.(HRESULT:0x80040202)";
              break;
            case 0x80040203:
              err += "No TYPE keyword in file.(HRESULT:0x80040203)";
              break;
            case 0x80040204:
              err += "Unknown value for TYPE keyword.(HRESULT:0x80040204)";
              break;
            case 0x80040205:
              err += "No SERVER keyword in file.(HRESULT:0x80040205)";
              break;
            case 0x80040206:
              err += "Could not start or connect to MSM-Workstation.(HRESULT:0x80040206)";
              break;
            case 0x80040207:
              err += "LOCAL type of connection not supported.(HRESULT:0x80040207)";
              break;
            case 0x80040208:
              err += "Do or Xecute attempted but not logged in.(HRESULT:0x80040208)";
              break;
            case 0x80040209:
              err += "Filename not found (after a LoginFromMCO or LoadFromMCO method).(HRESULT:0x80040209)";
              break;
            case 0x8004020A:
              err += "Failed to load the MSMAPIU.DLL.(HRESULT:0x8004020A)";
              break;
            case 0x8004020B:
              err += "Need to connect to a Unicode server.(HRESULT:0x8004020B)";
              break;
            // From 0x80040301 to 0x80040362 the low byte is the hex value quoted in each message,
            // and 10000 plus that byte is the decimal number quoted before it, e.g. 0x80040309
            // gives 0x9 and 10009.
            case 0x80040301:
              err += "MSM_SOCKET_LOGIN (10001) 0x1 Socket error on login Unable to connect to the login server. Verify that the server is running and the address is correct.";
              break;
            case 0x80040302:
              err += "MSM_SOCKET_SERVER (10002) 0x2 Socket error on M server Unable to connect to the dedicated server. Verify that sufficient MSM partitions are available to start a dedicated server.";
              break;
            case 0x80040303:
              err += "MSM_NETINIT (10003) 0x3 msm_initialize() not called Call msm_initialize() before using msm_login() for the first time.";
              break;
            case 0x80040304:
              err += "MSM_NETDOWN (10004) 0x4 Underlying net system failed The underlying network subsystem failed.";
              break;
            case 0x80040305:
              err += "MSM_SDNUM (10005) 0x5 No more socket descriptors No additional socket descriptors are available in the WinSock implementation. Close one of the connections and then retry.";
              break;
            case 0x80040306:
              err += "MSM_CONNERR (10006) 0x6 Connection error Non-specific problem with connection.";
              break;
            case 0x80040307:
              err += "MSM_SDERR (10007) 0x7 Invalid descriptor An invalid system descriptor was passed. Either a connection was not established with this descriptor, or the connection was terminated with msm_logout().";
              break;
            case 0x80040308:
              err += "MSM_INVPARTSIZE (10008) 0x8 Invalid partition size The partition size must be greater than 20 and less than MSMK_MAXPSIZE.This code also is returned from msm_partsize() if the specified partition size cannot be obtained.";
              break;
            case 0x80040309:
              err += "MSM_PASSWD (10009) 0x9 Invalid MSM-Activate/API login password The supplied password does not match the server system's password.";
              break;
            case 0x8004030A:
              err += "MSM_TCPLIB (10010) 0xA WinSock library not found The WinSock library was not found in the Windows directory.";
              break;
            case 0x8004030B:
              err += "MSM_TCPVER (10011) 0xB Invalid WinSock version The WinSock library must be Version 1.1 or later.";
              break;
            case 0x8004030C:
              err += "MSM_LOCAL_CONN (10012) 0xC Local communications error An error occurred while connecting to the local server. Either a connection is already established, or the local server was not started in MSM.";
              break;
            case 0x8004030D:
              err += "MSM_BLOCKING (10013) 0xD WinSock blocking A previous MSM-Activate/API call has not yet returned.";
              break;
            case 0x8004030E:
              err += "MSM_NOPART (10014) 0xE No server partition No partition was available to start the dedicated server.";
              break;
            case 0x8004030F:
              err += "MSM_LICENSE (10015) 0xF License expired The DLL license expired.";
              break;
            case 0x80040310:
              err += "MSM_TIMEOUT (10016) 0x10 Read timeout A read timeout occurred before a response was received from the MSM server.";
              break;
            case 0x80040311:
              err += "MSM_INCOMPLETEDATA (10017) 0x11 Incomplete data returned The data returned is incomplete.";
              break;
            case 0x80040312:
              err += "MSM_VXD_ERROR (10018) 0x12 Local communications error An error occurred with the local communications system.";
              break;
            case 0x80040313:
              err += "MSM_APIWIN (10019) 0x13 APIWIN not started The APIWIN.EXE must be started before local MSM-Activate/API calls.";
              break;
            case 0x80040314:
              err += "MSM_GDBSIZE (10020) 0x14 Invalid GDB size The size parameter is incorrect.";
              break;
            case 0x80040315:
              err += "MSM_GDB (10021) 0x15 Invalid GDB The global data block is invalid.";
              break;
            case 0x80040316:
              err += "MSM_LOCKMODE (10022) 0x16 Invalid lock mode The lock mode parameter is invalid. The parameter must be 0, 1, or 2.";
              break;
            case 0x80040317:
              err += "MSM_NOSIBLING (10023) 0x17 No other siblings No global nodes are available when using msm_global_order or msm_global_query.";
              break;
            case 0x80040318:
              err += "MSM_SDB (10024) 0x18 Invalid SDB The subscript data block is invalid.";
              break;
            case 0x80040319:
              err += "MSM_SUBPOS (10025) 0x19 Invalid subscript position The position parameter is invalid.";
              break;
            case 0x8004031A:
              err += "MSM_PARTSIZE (10026) 0x1A Partition size not given The requested position size was not granted.";
              break;
            case 0x8004031B:
              err += "MSM_LTIMEOUT (10027) 0x1B Lock timeout The msm_global_lock command timed out without locking the requested global.";
              break;
            case 0x8004031C:
              err += "MSM_INVSUBSCR (10028) 0x1C Invalid subscript The subscript contains invalid data.";
              break;
            case 0x8004031D:
              err += "MSM_NAME (10029) 0x1D GDB and SDB zero length The GDB and SDB structures were both passed with zero length fields.";
              break;
            case 0x8004031E:
              err += "MSM_NOSUCHUCI (10030) 0x1E Invalid UCI The specified UCI does not exist. The UCI must be three uppercase characters or a NULL pointer.";
              break;
            case 0x8004031F:
              err += "MSM_NOSUCHVOLGRP (10031) 0x1F Invalid volume group The specified volume group does not exist. The volume group must be three uppercase parameters or a NULL pointer.";
              break;
            case 0x80040320:
              err += "MSM_NULLSUBSCR (10032) 0x20 Empty subscript A subscript cannot be passed as an empty string.";
              break;
            case 0x80040321:
              err += "MSM_ARGCNT (10033) 0x21 Incorrect number of arguments The number of arguments passed is invalid.";
              break;
            case 0x80040322:
              err += "MSM_STRLEN (10034) 0x22 String too long or empty The string passed is either greater than MSMK_STRING_LENGTH or is passed as a NULL pointer.";
              break;
            case 0x80040323:
              err += "MSM_UNSPECIFIED (10035) 0x23 Unspecified error An unknown error occurred in the MSM system.";
              break;
            case 0x80040324:
              err += "MSM_NOPORT (10036) 0x24 No dedicated port available All dedicated ports on the server appear to be in use.";
              break;            
            case 0x80040325:
              err += "MSM_RETURNLEN (10037) 0x25 Returned data too long The returned data exceeded the buffer size and was truncated.";
              break;
            case 0x80040326:
              err += "MSM_SECURITY (10038) 0x26 Invalid response from server There was a client/server security failure.";
              break;                                                            
            case 0x80040327:
              err += "MSM_PROTOCOL (10039) 0x27 Server response does not conform to protocol The format of a message from the server was invalid.";
              break;
            case 0x80040328:
              err += "MSM_DO2PARAMS (10040) 0x28 DO2PARAMS structure incorrectly filled-in There is an inconsistency within the DO2PARAMS structure. Refer to the documentation and sample code.";
              break;
            case 0x80040329:
              err += "MSM_CONNECTED (10041) 0x29 Already connected to server MSM-Activate/Java only. Indicates an attempt to login when object is already connected to a server, or an attempt to logout when object is not connected.";
              break;            
            case 0x8004032A:
              err += "MSM_SOCKET_ERROR (10042) 0x2A Unspecified error using a socket MSM-Activate/Java only. An unspecified error occurred during a socket operation.";
              break;                                                            
            case 0x8004032B:
              err += "MSM_ARRAY (10043) 0x2B Could not send array, must be an array of variants Verify that array is at least one dimension in size and consists of types that can be sent.";
              break;
            case 0x8004032C:
              err += "MSM_PSIZE (10044) 0x2C Partition size Attempt to login with an invalid partition size";
              break;                                                            
            case 0x8004032D:
              err += "MSM_VERSN (10045) 0x2D Invalid client version The server cannot connect to this version of the client. Either the client or the server will need to be updated.";
              break;
            case 0x8004032E:
              err += "MSM_INVRC (10046) 0x2E Invalid record type This record type is not allowed due to the server's security restrictions on which commands can be used.";
              break;                                                            
            case 0x8004032F:
              err += "MSM_ALLOW (10047) 0x2F Do command not allowed The Do entry point is not on the list of allowed entry points. Change security options of server to fix this.";
              break;
            case 0x80040330:
              err += "MSM_UTFCONV (10048) 0x30 Cannot convert between Unicode and UTF8 format Either a Unicode character was supplied that could not be converted to UTF-8, or the UTF-8 sequence from the server is not a valid Unicode character.";
              break;                                                            
            case 0x80040331:
              err += "MSM_M_ERROR (10049) 0x31 Base M error code All errors that signify an M error are returned above this base code.";
              break;
            case 0x80040332:
              err += "MSM_SBSCR (10050) 0x32 Invalid subscript The subscript is invalid; either it is empty or contains $C(0).";
              break;                                                            
            case 0x80040333:
              err += "MSM_NAKED (10051) 0x33 Invalid naked reference Access to the global variable that uses the naked indicator is invalid.";
              break;
            case 0x80040334:
              err += "MSM_PROT (10052) 0x34 Protection error A user without proper authorization attempted to access a global.";
              break;                                                            
            case 0x80040335:
              err += "MSM_UNDEF (10053) 0x35 Undefined variable An attempt was made to reference a nonexistent local or global variable.";
              break;
            case 0x80040336:
              err += "MSM_PGMOV (10054) 0x36 Insufficient partition memory There is insufficient memory space left in the partition to complete the operation.";
              break;
            case 0x80040337:
              err += "MSM_STKOV (10055) 0x37 Stack overflow The system stack overflowed because of nested indirection, program loop, etc.";
              break;
            // 0x80040338 has no case, so that value reaches the default message, as does any other
            // code not listed.
            case 0x80040339:
              err += "MSM_SYNTX (10057) 0x39 Invalid syntax The interpreter encountered a syntax error in a line during execution.";
              break;            
            case 0x8004033A:
              err += "MSM_NOPGM (10058) 0x3A No program A reference was made to a nonexistent program.";
              break;
            case 0x8004033B:
              err += "MSM_MXSTR (10059) 0x3B Maximum string length exceeded The value of a string exceeds the maximum length allowed by the system.";
              break;            
            case 0x8004033C:
              err += "MSM_DKSER (10060) 0x3C Invalid database block A block read from disk was not of the expected type.";
              break;
            case 0x8004033D:
              err += "MSM_DKHER (10061) 0x3D Unrecoverable disk error An unrecoverable error occurred while the system either was reading from or writing to disk.";
              break;
            case 0x8004033E:
              err += "MSM_CMMND (10062) 0x3E Illegal command The interpreter encountered an illegal command.";
              break;
            case 0x8004033F:
              err += "MSM_FUNCT (10063) 0x3F Function error The interpreter encountered an undefined or improperly used function.";
              break;
            case 0x80040340:
              err += "MSM_INDER (10064) 0x40 Indirection error The interpreter encountered an illegal or incorrect use of the indirection operator.";
              break;            
            // There is no label for 0x80040341 between this case and the one before, so that code
            // also falls to default.
            case 0x80040342:
              err += "MSM_DIVER (10066) 0x42 Divide by zero An attempt was made to divide by zero.";
              break;
            case 0x80040343:
              err += "MSM_DKFUL (10067) 0x43 Volume group full No additional space is available on the disk within current UCI limits.";
              break;
            case 0x80040344:
              err += "MSM_LINER (10068) 0x44 Line does not exist A reference was made to a nonexistent line.";
              break;
            case 0x80040345:
              err += "MSM_MERGE (10069) 0x45 Merge error The MERGE destination operand is a descendant of the source operand.";
              break;
            case 0x80040346:
              err += "MSM_MODER (10070) 0x46 Device mode error An attempt to access a device is inconsistent with the open parameters.";
              break;                        
            case 0x80040347:
              err += "MSM_MXMEM (10071) 0x47 VIEW outside limits A memory address supplied to the VIEW command or $VIEW function is outside the limits allowed by MSM.";
              break;
            case 0x80040348:
              err += "MSM_MXNUM (10072) 0x48 Value too large The value of a number is greater than the largest number allowed.";
              break;
            case 0x80040349:
              err += "MSM_NODEV (10073) 0x49 Open invalid device An attempt was made to open a device that is not defined to the system.";
              break;
            case 0x8004034A:
              err += "MSM_NOPEN (10074) 0x4A Use of an unopened device An attempt was made to use a device that was not previously opened.";
              break;
            case 0x8004034B:
              err += "MSM_SYSTM (10075) 0x4B MSM internal error The MSM system encountered an internal error. Reboot MSM as soon as possible.";
              break;
            case 0x8004034C:
              err += "MSM_DDPER (10076) 0x4C DDP server error The DDP server encountered an error while processing a transaction through the network.";
              break;
            case 0x8004034D:
              err += "MSM_BADCH (10077) 0x4D Invalid Kanji The system encountered an invalid Kanji or Shift-JIS character.";
              break;
            case 0x8004034E:
              err += "MSM_ASYNC (10078) 0x4E RVG synchronous error An error occurred during the asynchronous processing of a previous SET or KILL operation on an RVG.";
              break;
            case 0x8004034F:
              err += "MSM_BKERR (10079) 0x4F BREAK command The interpreter encountered a BREAK command.";
              break;            
            case 0x80040350:
              err += "MSM_DKRES (10080) 0x50 Addressing reserved area The system attempted to allocate a block in the reserved area of the user's expansion area because the expansion area is almost full.";
              break;
            case 0x80040351:
              err += "MSM_DPARM (10081) 0x51 Parameter problem Either a parameter list was used incorrectly or an invalid use of the QUIT command occurred.";
              break;                                                            
            case 0x80040352:
              err += "MSM_EXPER (10082) 0x52 Exponential error An exponentiation error was detected.";
              break;
            case 0x80040353:
              err += "MSM_INHIB (10083) 0x53 Network database access inhibited An attempt to access a database through the network failed because database reads or writes are inhibited on the specified machine.";
              break;                                    
            case 0x80040354:
              err += "MSM_ISYNT (10084) 0x54 Illegal line of code inserted An attempt was made to insert an illegal line of code.";
              break;
            case 0x80040355:
              err += "MSM_LCNSE (10085) 0x55 License jobs exceeded The number of jobs exceeds the license limit.";
              break;
            case 0x80040356:
              err += "MSM_MTERR (10086) 0x56 Magnetic tape error The last input or output operation to a tape device caused an error condition.";
              break;
            case 0x80040357:
              err += "MSM_NOSYS (10087) 0x57 Nonexistent VG The volume group name specified in an extended global reference does not exist or is not accessible through the network.";
              break;
            case 0x80040358:
              err += "MSM_NOUCI (10088) 0x58 Nonexistent UCI The UCI name specified in an extended global reference does not exist or is not accessible through the network.";
              break;
            case 0x80040359:
              err += "MSM_PCERR (10089) 0x59 Post-conditional error Either a post-conditional argument is not allowed on the command, or the post-conditional argument is invalid.";
              break;
            case 0x8004035A:
              err += "MSM_PLDER (10090) 0x5A Program load error The compiled code for the specified routine is from an older version of MSM and cannot be executed by the current version.";
              break;
            case 0x8004035B:
              err += "MSM_VWERR (10091) 0x5B VIEW buffer not opened The VIEW buffer is not available.";
              break;
            case 0x8004035C:
              err += "MSM_ZCALL (10092) 0x5C Invalid ZCALL Either the function name specified on the $ZCALL does not exist, or the specified parameters are invalid.";
              break;
            case 0x8004035D:
              err += "MSM_ZCERR (10093) 0x5D Routine ZCALL error Indicates that an error occurred in the routine invoked by a $ZCALL function.";
              break;                       
            case 0x8004035E:
              err += "MSM_ZSAVE (10094) 0x5E Line too large to ZSAVE During compilation, one of the lines in a routine is too large to fit in the disk buffer.";
              break;
            case 0x8004035F:
              err += "MSM_ZSVGP (10095) 0x5F Invalid p-code type A ZSAVE command was issued, but the volume group was not enabled for the p-code type.";
              break;                        
            case 0x80040360:
              err += "MSM_TPROC (10096) 0x60 Transaction processing error A transaction processing error occurred.";
              break;
            case 0x80040361:
              err += "MSM_DSCON (10097) 0x61 Terminal disconnected The terminal connection was disconnected.";
              break;                                    
            case 0x80040362:
              err += "MSM_CLOBR (10098) 0x62 Attempt to overlay current routine An attempt was made to overlay the current routine.";
              break;
            // The 0x800405xx range has a single entry; any other code in it falls to default.
            case 0x80040500:
              err += "0 Command Type error: Unrecognized command";
              break;
            // In the 0x800406xx to 0x80040Axx ranges the middle byte selects the error category
            // and the low byte, in decimal, is the number at the start of the message, e.g.
            // 0x8004060A gives 10.
            case 0x80040601:
              err += "1 Argument type error: Missing parenthesis";
              break;                                                            
            case 0x80040602:
              err += "2 Argument type error: Missing or bad colon";
              break;
            case 0x80040603:
              err += "3 Argument type error: Missing or bad equals";
              break;
            case 0x80040604:
              err += "4 Argument type error: Missing or bad local variable";
              break;                                                            
            case 0x80040605:
              err += "5 Argument type error: Missing or bad global variable";
              break;
            case 0x80040606:
              err += "6 Argument type error: Missing or bad function";
              break;            
            case 0x80040607:
              err += "7 Argument type error: Missing or bad routine name";
              break;                                                            
            case 0x80040608:
              err += "8 Argument type error: Missing or bad routine label";
              break;
            case 0x80040609:
              err += "9 Argument type error: Missing or bad routine offset";
              break;                                                            
            case 0x8004060A:
              err += "10 Argument type error: Indirect argument error";
              break;
            case 0x8004060B:
              err += "11 Argument type error: Argument condition error";
              break;            
            case 0x8004060C:
              err += "12 Argument type error: Bad argument delimiter";
              break;
            case 0x8004060D:
              err += "13 Argument type error: Bad command";
              break;
            // Expression-type codes run from 0x80040700 to 0x80040709 with no gaps, numbered 0 to
            // 9.
            case 0x80040700:
              err += "0 Expression type error: Bad special variable name";
              break;
            case 0x80040701:
              err += "1 Expression type error: Bad system function";
              break;                                                            
            case 0x80040702:
              err += "2 Expression type error: Bad local variable";
              break;
            case 0x80040703:
              err += "3 Expression type error: Bad global variable";
              break;
            case 0x80040704:
              err += "4 Expression type error: Bad string constant";
              break;
            case 0x80040705:
              err += "5 Expression type error: Bad numeric constant";
              break;
            case 0x80040706:
              err += "6 Expression type error: Unbalanced parenthesis";
              break;
            case 0x80040707:
              err += "7 Expression type error: Invalid syntax in term";
              break;
            case 0x80040708:
              err += "8 Expression type error: Bad operator";
              break;
            case 0x80040709:
              err += "9 Expression type error: Bad delimiter";
              break;
            // Reference-type codes run from 0x80040800 to 0x80040827 with no gaps, so the message
            // numbers go from 0 to 39.
            case 0x80040800:
              err += "0 Reference type error: Undefined local variable";
              break;
            case 0x80040801:
              err += "1 Reference type error: Undefined global variable";
              break;
            case 0x80040802:
              err += "2 Reference type error: Undefined label";
              break;
            case 0x80040803:
              err += "3 Reference type error: Undefined routine";
              break;
            case 0x80040804:
              err += "4 Reference type error: Invalid naked reference";
              break;
            case 0x80040805:
              err += "5 Reference type error: Non-existent device or no memory for window";
              break;
            case 0x80040806:
              err += "6 Reference type error: Unsubscripted local reference required";
              break;
            case 0x80040807:
              err += "7 Reference type error: Variable reference required (no expressions)";
              break;                                    
            case 0x80040808:
              err += "8 Reference type error: ZLOAD usage error during routine execution";
              break;
            case 0x80040809:
              err += "9 Reference type error: Undefined UCI reference";
              break;                                                            
            case 0x8004080A:
              err += "10 Reference type error: Attempted ZINSERT of an invalid line";
              break;
            case 0x8004080B:
              err += "11 Reference type error: Unknown data type";
              break;                                                            
            case 0x8004080C:
              err += "12 Reference type error: Missing function parameter";
              break;
            case 0x8004080D:
              err += "13 Reference type error: Undefined system in cross-system reference";
              break;                                                            
            case 0x8004080E:
              err += "14 Reference type error: Global access protection violation";
              break;
            case 0x8004080F:
              err += "15 Reference type error: Volume group protection violation";
              break;                                                            
            case 0x80040810:
              err += "16 Reference type error: XCALL error";
              break;
            case 0x80040811:
              err += "17 Reference type error: Formal list not entered via DO command";
              break;                                                            
            case 0x80040812:
              err += "18 Reference type error: QUIT with argument inside FOR scope";
              break;
            case 0x80040813:
              err += "19 Reference type error: QUIT with argument, but routine not extrinsic";
              break;                                                            
            case 0x80040814:
              err += "20 Reference type error: Argumentless QUIT, but routine was extrinsic";
              break;
            case 0x80040815:
              err += "21 Reference type error: Extrinsic subroutine ended without Q parm";
              break;                                                            
            case 0x80040816:
              err += "22 Reference type error: Label requires a formal list";
              break;
            case 0x80040817:
              err += "23 Reference type error: Actual parms exceed parms in formal list";
              break;                                                            
            case 0x80040818:
              err += "24 Reference type error: Formal list parameter is subscripted variable";
              break;
            case 0x80040819:
              err += "25 Reference type error: Duplicate variable name in formal list";
              break;                                                            
            case 0x8004081A:
              err += "26 Reference type error: Passing value by reference in JOB not allowed";
              break;
            case 0x8004081B:
              err += "27 Reference type error: MERGE operand is descendant of other";
              break;                                                            
            case 0x8004081C:
              err += "28 Reference type error: Nested mnemonic namespace request";
              break;
            case 0x8004081D:
              err += "29 Reference type error: Undefined structured system variable";
              break;                                                            
            case 0x8004081E:
              err += "30 Reference type error: FOR control variable was KILLed";
              break;
            case 0x8004081F:
              err += "31 Reference type error: Unsupported OMI feature";
              break;
            case 0x80040820:
              err += "32 Reference type error: Object value is undefined";
              break;
            case 0x80040821:
              err += "33 Reference type error: Undefined object method or property";
              break;
            case 0x80040822:
              err += "34 Reference type error: VIEW restriction violation";
              break;
            case 0x80040823:
              err += "35 Reference type error: MWAPI reference to undefined element";
              break;
            case 0x80040824:
              err += "36 Reference type error: Required MWAPI attribute missing";
              break;
            case 0x80040825:
              err += "37 Reference type error: Mnemonicspace not in mnemonic list";
              break;
            case 0x80040826:
              err += "38 Reference type error: Undefined mnemonicspace";
              break;
            case 0x80040827:
              err += "39 Reference type error: Device does not support mnemonicspace";
              break;
            // Value-type codes cover 0x80040900 to 0x80040927 with no gaps, numbered 0 to 39.
            case 0x80040900:
              err += "0 Value-type error: String exceeded maximum length";
              break;
            case 0x80040901:
              err += "1 Value-type error: $SELECT function error";
              break;
            case 0x80040902:
              err += "2 Value-type error: Divide by zero";
              break;            
            case 0x80040903:
              err += "3 Value-type error: Negative number";
              break;
            case 0x80040904:
              err += "4 Value-type error: Maximum number";
              break;            
            case 0x80040905:
              err += "5 Value-type error: Device not open";
              break;
            case 0x80040906:
              err += "6 Value-type error: Invalid memory address";
              break;
            case 0x80040907:
              err += "7 Value-type error: String value required";
              break;            
            case 0x80040908:
              err += "8 Value-type error: Indirection resulted in null value";
              break;
            case 0x80040909:
              err += "9 Value-type error: Indirection included more than name";
              break;            
            case 0x8004090A:
              err += "10 Value-type error: Selected partition not active ($VIEW)";
              break;
            case 0x8004090B:
              err += "11 Value-type error: Invalid VIEW or $VIEW argument";
              break;
            case 0x8004090C:
              err += "12 Value-type error: Function parameter out of range";
              break;            
            case 0x8004090D:
              err += "13 Value-type error: Invalid subscript";
              break;
            case 0x8004090E:
              err += "14 Value-type error: Device not open for access type attempted";
              break;                                                            
            case 0x8004090F:
              err += "15 Value-type error: Invalid character";
              break;
            case 0x80040910:
              err += "16 Value-type error: Not allowed to write block 0";
              break;                                    
            case 0x80040911:
              err += "17 Value-type error: Invalid use of shared mode on VIEW buffer";
              break;
            case 0x80040912:
              err += "18 Value-type error: Raised zero to non-positive power";
              break;
            case 0x80040913:
              err += "19 Value-type error: Raised negative number to non-integer power";
              break;            
            case 0x80040914:
              err += "20 Value-type error: Invalid $ZBN usage";
              break;
            case 0x80040915:
              err += "21 Value-type error: Invalid $ECODE value";
              break;
            case 0x80040916:
              err += "22 Value-type error: Invalid $FNUMBER parameter";
              break;
            case 0x80040917:
              err += "23 Value-type error: Invalid $RANDOM parameter";
              break;
            case 0x80040918:
              err += "24 Value-type error: Invalid READ length";
              break;
            case 0x80040919:
              err += "25 Value-type error: Invalid $NAME parameter";
              break;
            case 0x8004091A:
              err += "26 Value-type error: QUIT when $TLEVEL >0";
              break;
            case 0x8004091B:
              err += "27 Value-type error: Invalid $X or $Y value";
              break;            
            case 0x8004091C:
              err += "28 Value-type error: Object reference required";
              break;                                    
            case 0x8004091D:
              err += "29 Value-type error: MSM spooling error";
              break;            
            case 0x8004091E:
              err += "30 Value-type error: Attempt to SET an object method";
              break;            
            case 0x8004091F:
              err += "31 Value-type error: Attempt to SET a read-only object property";
              break;                                    
            case 0x80040920:
              err += "32 Value-type error: Error accessing object";
              break;
            case 0x80040921:
              err += "33 Value-type error: Invalid MWAPI attribute name";
              break;            
            case 0x80040922:
              err += "34 Value-type error: Invalid MWAPI attribute value";
              break;
            case 0x80040923:
              err += "35 Value-type error: Invalid MWAPI focus";
              break;            
            case 0x80040924:
              err += "36 Value-type error: Invalid MWAPI font parameter";
              break;                        
            case 0x80040925:
              err += "37 Value-type error: Invalid MWAPI window mode";
              break;
            case 0x80040926:
              err += "38 Value-type error: Invalid nested ESTART";
              break;                        
            case 0x80040927:
              err += "39 Value-type error: Character must be single byte";
              break;                                                 
            // Environmental codes cover 0x80040A00 to 0x80040A23 with no gaps, numbered 0 to 35.
            case 0x80040A00:
              err += "0 Environmental error: Break key pressed";
              break;
            case 0x80040A01:
              err += "1 Environmental error: Attempt to exceed partition size";
              break;
            case 0x80040A02:
              err += "2 Environmental error: HALT command executed";
              break;
            case 0x80040A03:
              err += "3 Environmental error: LOCK table full";
              break;
            case 0x80040A04:
              err += "4 Environmental error: BREAK command executed";
              break;
            case 0x80040A05:
              err += "5 Environmental error: Expression stack overflow";
              break;
            case 0x80040A06:
              err += "6 Environmental error: System stack overflow";
              break;
            case 0x80040A07:
              err += "7 Environmental error: Old p-code needs to be saved";
              break;
            case 0x80040A08:
              err += "8 Environmental error: Circuit error during DDP operation";
              break;
            case 0x80040A09:
              err += "9 Environmental error: Reserved for DDP internal use";
              break;
            case 0x80040A0A:
              err += "10 Environmental error: DDP database access inhibited";
              break;
            case 0x80040A0B:
              err += "11 Environmental error: Reserved for future use";
              break;
            case 0x80040A0C:
              err += "12 Environmental error: I/O error on terminal operation";
              break;
            case 0x80040A0D:
              err += "13 Environmental error: I/O error on magnetic tape operation";
              break;
            case 0x80040A0E:
              err += "14 Environmental error: P-code too long to fit in one block";
              break;
            case 0x80040A0F:
              err += "15 Environmental error: ZQUIT error";
              break;
            case 0x80040A10:
              err += "16 Environmental error: DDP circuit disabled";
              break;
            case 0x80040A11:
              err += "17 Environmental error: ZTRAP command issued";
              break;
            case 0x80040A12:
              err += "18 Environmental error: Expression stack overflow on READ command";
              break;
            case 0x80040A13:
              err += "19 Environmental error: No p-code type for volume group on ZSAVE";
              break;
            case 0x80040A14:
              err += "20 Environmental error: P-code type not available for this system";
              break;
            case 0x80040A15:
              err += "21 Environmental error: Number of users exceeds license limit";
              break;
            case 0x80040A16:
              err += "22 Environmental error: Asynchronous error on remote volume group";
              break;
            case 0x80040A17:
              err += "23 Environmental error: Journal request in single-user mode";
              break;
            case 0x80040A18:
              err += "24 Environmental error: Transaction processing error";
              break;
            case 0x80040A19:
              err += "25 Environmental error: Routine is too large to load";
              break;
            case 0x80040A1A:
              err += "26 Environmental error: Host system is out of memory";
              break;
            case 0x80040A1B:
              err += "27 Environmental error: $ECODE has been SET";
              break;
            case 0x80040A1C:
              err += "28 Environmental error: Transaction is not restartable";
              break;
            case 0x80040A1D:
              err += "29 Environmental error: Job killed by KILLJOB";
              break;
            case 0x80040A1E:
              err += "30 Environmental error: ZSAVE license violation";
              break;
            case 0x80040A1F:
              err += "31 Environmental error: Socket license violation";
              break;
            case 0x80040A20:
              err += "32 Environmental error: Window type is not MTERM";
              break;
            case 0x80040A21:
              err += "33 Environmental error: KILL of open MTERM window";
              break;
            case 0x80040A22:
              err += "34 Environmental error: ESTOP command executed";
              break;
            case 0x80040A23:
              err += "35 Environmental error: TSTART nested too deeply";
              break;
            // Only the exact value 0x80040B00 selects this message, though its text covers numbers
            // 0 to 32; 0x80040B01 to 0x80040B20 have no case and fall to default, while 0x80040B21
            // to 0x80040B2B map one to one onto 33 to 43.
            case 0x80040B00:
              err += "0-32 Disk-type error: Block type mismatch, number is expected type";
              break;                                    
            case 0x80040B21:
              err += "33 Disk-type error: Hardware disk I/O error";
              break;                                 
            case 0x80040B22:
              err += "34 Disk-type error: Database full condition";
              break;                                    
            case 0x80040B23:
              err += "35 Disk-type error: Block number mismatch";
              break;                                    
            case 0x80040B24:
              err += "36 Disk-type error: Key/data exceeds maximum length";
              break;                        
            case 0x80040B25:
              err += "37 Disk-type error: Cannot open requested database";
              break;                        
            case 0x80040B26:
              err += "38 Disk-type error: Block being freed is already free";
              break;                                    
            case 0x80040B27:
              err += "39 Disk-type error: Invalid block number";
              break;                                    
            case 0x80040B28:
              err += "40 Disk-type error: Attempt to allocate block in reserved area";
              break;                        
            case 0x80040B29:
              err += "41 Disk-type error: Block contains invalid key";
              break;                        
            case 0x80040B2A:
              err += "42 Disk-type error: Block contains invalid data";
              break;                        
            case 0x80040B2B:
              err += "43 Disk-type error: KILL found invalid key";
              break;                        
            // Any code without a case gets this fixed text, which contains no numeric code.
            default:
              err += "neznama chyba";
              break;
          }
          // Replaces the TargetInvocationException with an ApplicationException whose content is
          // the looked-up message alone; the finally block runs before it leaves the constructor.
          throw new ApplicationException(err);
        }
        else
          throw;
      }
      finally
      {
        // Runs on every exit from the try: after a successful login it does nothing, and after a
        // refused login or any exception it undoes the constructor's side effects before the
        // exception propagates.
        if (!loggedIn)
        {
          // Restored before the release call, so a failure in ReleaseComObject cannot leave the
          // directory changed.
          System.Environment.CurrentDirectory = m_backupCurrentDirectory;
          // Drops the runtime callable wrapper's reference to the COM object; since the
          // constructor is throwing, no caller receives an instance that still points at it.
          System.Runtime.InteropServices.Marshal.ReleaseComObject(m_mCommand);
        }
      }
    }

    /// <summary>
    /// Returns the directory, including its trailing backslash, of the DLL registered as the
    /// in-process server for a fixed CLSID under HKEY_LOCAL_MACHINE. It throws ApplicationException
    /// when the key is missing, when its default value is absent or not a string, or when the path
    /// contains no backslash.
    /// </summary>
    static string readMsmDir()
    {
      // The InprocServer32 subkey of a CLSID holds the DLL path as its unnamed default value.
      const string subkey = @"SOFTWARE\Classes\CLSID\{DFAC0CA5-30A7-11CF-A890-0020AFF34D4D}\InprocServer32";
      string dllPath;
      // Opened read-only and disposed by the using block; OpenSubKey returns null instead of
      // throwing when the key does not exist, and a 32-bit process on 64-bit Windows reads the
      // 32-bit registry view here.
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey, false))
      {
        // GetValue("") reads the default value; 'as string' turns a value of another registry type
        // into null, so it takes the same error path as a missing key.
        dllPath = key == null ? null : key.GetValue("") as string;
      }
      // -1 stands both for a null path and for a path without any backslash, so one check covers
      // both cases.
      int idx = dllPath == null ? -1 : dllPath.LastIndexOf("\\");
      if (idx == -1)
      {
        throw new ApplicationException("Adresář, kde je instalováno MSMOLE32.DLL je v registru špatně uveden.");
      }
      // Keeps everything up to and including the last backslash, e.g. C:\Dir\Sub\lib.dll gives
      // C:\Dir\Sub\; since idx is at least 0, the result has at least one character.
      string msmDir = dllPath.Substring(0, idx + 1);
      return msmDir;
    }

    #region IDisposable Members

    /// <summary>
    /// Ends the session and restores the directory saved by the constructor. Any exception from
    /// logout goes to trace output and is swallowed, so the directory is restored whether or not
    /// logout works.
    /// </summary>
    public void Dispose()
    {
      try
      {
        // The returned status is discarded, so a nonzero code does not stop Dispose either.
        logout();
      }
      catch (Exception e)
      {
        // Catches every exception type, so logout failures never escape Dispose; ToString includes
        // inner exceptions, so a wrapped COM error's text also reaches the Trace listeners.
        Trace.WriteLine(e.ToString());
      }
      // Runs after logout whether it worked or not; a second Dispose repeats the logout attempt
      // and writes the same saved directory again.
      System.Environment.CurrentDirectory = m_backupCurrentDirectory;
    }
    #endregion
  }
}
