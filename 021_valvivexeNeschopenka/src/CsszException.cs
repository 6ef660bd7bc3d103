/*
 * Wraps a failure with a numeric error code and message, and routes it to logging, to a message
 * box or to XML output. The static FailException and ShowException log the incoming exception.
 * When ComStarter.AutoShowExceptions is on, they then report it to the user and carry on; when it
 * is off, they rethrow the original exception. LogException stores the code and message on the
 * instance and hands the exception to the private WriteToLog, which picks the logged fields by
 * exception type. The ssIntf switch decides whether stack traces are logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.UI.Tools.Helpers;
using valvivex.eNeschopenka.logger;
using valvivex.lib;

namespace valvivex.eNeschopenka
{
  /// <summary>
  ///   Výjimka pro zalogování a sdělení chyby uživateli.
  /// </summary>
  /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ClassDoc/*'/>
  [ComVisible(false)]
  public partial class CsszException : Exception, IDisposable
  {
    /// <summary>Vrací jestli Dispose již běží</summary>
    public bool Disposing { get; private set; } = false;

    /// <summary>Vrací číslo vygenerované chyby</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ErrorCodeDoc/*'/>
    public int ErrorCode { get; internal set; }

    /// <summary>Vrací popis vygenerované chyby</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ErrorMessageDoc/*'/>
    public string ErrorMessage { get; internal set; }

    private MethodBase methodBase { get; set; }

    private string _stackTrace;
    /// <summary>
    /// Hides Exception.StackTrace inside this class. A value assigned through the setter wins;
    /// otherwise the base trace is used, which stays null until the exception has been thrown.
    /// Every log and XML method below reads this property.
    /// </summary>
    private String StackTrace
    {
      get
      {
        return _stackTrace != null ? _stackTrace : base.StackTrace;
      }
      set
      {
        _stackTrace = value;
      }
    }

    /// <summary>Konstruktor</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ConstructorDoc/*'/>
    public CsszException(Exception exception) : this(exception, 0, exception.Message) { }

    /// <summary>Konstruktor</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ConstructorDoc1/*'/>
    public CsszException(Exception exception, int errorCode)
        : this(exception, errorCode, (string)null) { }

    /// <summary>Konstruktor</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ConstructorDoc2/*'/>
    public CsszException(int errorCode)
        : this((Exception)null, errorCode, (string)null) { }

    /// <summary>Konstruktor</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ConstructorDoc3/*'/>
    public CsszException(int errorCode, string message)
        : this((Exception)null, errorCode, message) { }

    /// <summary>Konstruktor</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ConstructorDoc4/*'/>
    public CsszException(Exception exception, CsszErrors errorCode)
        : this(exception, (int)errorCode, (string)null) { }

    /// <summary>Konstruktor</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ConstructorDoc5/*'/>
    public CsszException(CsszErrors errorCode)
        : this((Exception)null, (int)errorCode, (string)null) { }

    /// <summary>Konstruktor</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ConstructorDoc6/*'/>
    public CsszException(CsszErrors errorCode, string message)
        : this((Exception)null, (int)errorCode, message) { }

    /// <summary>Konstruktor</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ConstructorDocA/*'/>
    public CsszException(Exception exception, CsszErrors errorCode, string message)
        : this(exception, (int)errorCode, message) { }

    /// <summary>Metoda uvolňuje paměť objektu. Při implementaci IDisposable prosím nic nemazat!!</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/DisposeDoc/*'/>
    public void Dispose()
    {
      if (Disposing)
        return;
      Disposing = true;
    }

    /// <summary>
    /// The switch name comes out as "stacktrace", and its default value "1" leaves it enabled
    /// unless the application configuration turns it off. When it is off, no stackTrace parameter
    /// is passed to the logger.
    /// </summary>
    static internal BooleanSwitch ssIntf =
      new BooleanSwitch(typeof(System.Diagnostics.StackTrace).Name.ToLowerInvariant(),
        $"Protokoluje rozhraní {typeof(System.Diagnostics.StackTrace)}", "1");

    /// <summary>
    /// Logs this exception itself under a generic "CsszException" entry with the stored message and
    /// code. The stack trace prefers this object's own trace and falls back to the inner
    /// exception's trace.
    /// </summary>
    private void WriteToLog()
    {
      try
      {
        Logger.Exception(new Exception("CsszException"), false, new LoggerParams("message", ErrorMessage), new LoggerParams("errorCode", ErrorCode.ToString()), ssIntf.Enabled && ( (StackTrace != null) || (this.InnerException?.StackTrace != null) ) ? new LoggerParams("stackTrace", StackTrace ?? this.InnerException?.StackTrace) : null);
      }
      catch (Exception ex)
      {
        // A failure inside logging must not escape, so it is written to Trace as one
        // pipe-separated line with the assembly name, version, timestamp and failure message.
        Trace.WriteLine($"[{Assembly.GetExecutingAssembly().GetName().Name} {Assembly.GetExecutingAssembly().GetName().Version}]|{DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff")}|*Exception" + "|" + ex.Message);
      }
    }

    /// <summary>
    /// Logs an external exception with this instance's ErrorMessage and ErrorCode, adding fields
    /// that depend on its runtime type: WebException, GeneralFailure or anything else.
    /// </summary>
    private void WriteToLog(Exception e)
    {
      try
      {
        WebException webex = e as WebException;
        if (webex != null)
        {
          Logger.Exception(e, false, new LoggerParams("message", ErrorMessage),
              new LoggerParams("errorCode", ErrorCode), new LoggerParams("uri", webex.Response != null ? webex.Response.ResponseUri.ToString() : ""),
              new LoggerParams("contentLength", webex.Response != null ? webex.Response.ContentLength.ToString() : ""), webex.InnerException != null ? new LoggerParams("detailMessage", webex.InnerException?.Message) : null, ssIntf.Enabled ? new LoggerParams("stackTrace", webex.StackTrace ?? StackTrace) : null
          );
          // Each response header becomes its own log parameter. A header with several values is
          // joined with "~", so values "a" and "b" are logged as "a~b".
          if (webex.Response != null)
            foreach (string key in webex.Response.Headers.AllKeys)
            {
              string[] values = webex.Response.Headers.GetValues(key);
              Logger.Params(new LoggerParams(key, string.Join("~", values)));
            }
        }
        else
        {
          GeneralFailure generalFail = e as GeneralFailure;
          // GeneralFailure also contributes its State. Any other type gets the generic entry,
          // whose stack trace is taken from the exception, then from its inner exception, then
          // from this object.
          if (generalFail != null)
            Logger.Exception(e, false, new LoggerParams("message", ErrorMessage),
              new LoggerParams("errorCode", ErrorCode), new LoggerParams("state", generalFail.State), generalFail.InnerException != null ? new LoggerParams("detailMessage", generalFail.InnerException?.Message) : null, ssIntf.Enabled ? new LoggerParams("stackTrace", generalFail.StackTrace ?? StackTrace) : null);
          else
            Logger.Exception(e, false, new LoggerParams("message", ErrorMessage),
              new LoggerParams("errorCode", ErrorCode), e.InnerException != null ? new LoggerParams("detailMessage", e.InnerException?.Message) : null, ssIntf.Enabled ? new LoggerParams("stackTrace", e.StackTrace ?? e.InnerException?.StackTrace ?? StackTrace) : null);
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine($"[{Assembly.GetExecutingAssembly().GetName().Name} {Assembly.GetExecutingAssembly().GetName().Version}]|{DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff")}|*RawException" + "|" + ex.Message);
      }
    }

    /// <summary>Metoda logovacího typu statická</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/LogException/*'/>
    public void LogException(Exception ex, string detailMessage = null, StackTrace sourceStack = null, String[] trackLines = null, int errorCode = 0)
    {
      try
      {
        // The code and message are stored on this instance before logging, because WriteToLog
        // reads them from the properties rather than from the parameters.
        ErrorCode = errorCode;
        ErrorMessage = (detailMessage != "") ? detailMessage : "";
        WriteToLog(ex);
        // After the local log, the exception also goes to ValvivexContainer together with the
        // caller's stack and track lines, which WriteToLog does not use.
        ValvivexContainer.LogException(ex, detailMessage, sourceStack, trackLines);
      }
      catch (Exception e)
      {
        // If either logging step throws, that failure is logged once more and swallowed here
        // instead of reaching the caller.
        Logger.Exception(e, false, new LoggerParams("message", ErrorMessage), new LoggerParams("errorCode", ErrorCode.ToString()), e.InnerException != null ? new LoggerParams("detailMessage", e.InnerException?.Message) : null, ssIntf.Enabled && ((e.StackTrace != null) || (StackTrace != null)) ? new LoggerParams("stackTrace", e.StackTrace ?? StackTrace) : null);
      }
    }

    /// <summary>Metoda loguje a ukáže chybovou hlášku</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ShowExceptionDoc/*'/>
    public static void ShowException(Exception ex, int errorCode = 0, string detailMessage = null, StackTrace sourceStack = null, String[] trackLines = null, object dlgOwner = null, MethodBase methodBase = null)
    {
      try
      {
        // With AutoShowExceptions on, the error is shown, logged, and the method returns normally.
        // With it off, the original exception is thrown, logged again by the catch block and
        // rethrown to the caller.
        if (ComStarter.AutoShowExceptions)
        { // pokud jsou v VALVIVEX povoleny exceptiony
          // Only an exactly empty message suppresses the dialog; null still reaches ShowModal.
          if (detailMessage != "")
          {
            // dlgOwner becomes the dialog's parent only when it is a boxed IntPtr window handle.
            // Any other object is ignored and the box opens without an owner.
            if (dlgOwner != null && dlgOwner is IntPtr)
            {
              var owner = (IntPtr)dlgOwner;
              InformationMessageBox.ShowModal(Control.FromHandle(owner), detailMessage, "VALVIVEX eNeschopenka");
            }
            else
              InformationMessageBox.ShowModal(null, detailMessage, "VALVIVEX eNeschopenka");
          }
          Logger.Exception(ex, false, new LoggerParams("message", detailMessage), new LoggerParams("errorCode", errorCode.ToString()));
          return;
        }
        throw ex;
      }
      catch (Exception e)
      {
        Logger.Exception(e, false, new LoggerParams("message", detailMessage), new LoggerParams("errorCode", errorCode.ToString()));
        throw;
      }
    }

    /// <summary>Metoda vrací výjimku pro hození</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/FailExceptionDoc/*'/>
    public static CsszException FailException(Exception ex, CsszErrors errorCode = CsszErrors.NOTSET, string detailMessage = null, StackTrace sourceStack = null, String[] trackLines = null, object dlgOwner = null)
    {
      return FailException(ex, (int)errorCode, detailMessage, sourceStack, trackLines, dlgOwner);
    }


    /// <summary>Metoda vrací výjimku pro hození</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/FailExceptionDoc1/*'/>
    public static CsszException FailException(Exception ex, int errorCode = 0, string detailMessage = null, StackTrace sourceStack = null, String[] trackLines = null, object dlgOwner = null, MethodBase methodBase = null)
    {
      try
      {
        // Logging happens first in both modes. The second argument is true unless the message is
        // exactly empty.
        Logger.Exception(ex, (detailMessage != ""), new LoggerParams("message", detailMessage), new LoggerParams("errorCode", errorCode.ToString()));
        if (ComStarter.AutoShowExceptions)
        { // pokud jsou v VALVIVEX povoleny exceptiony
          if (detailMessage != "")
          {
            // The container receives the message, or ex.Message when it is null, together with a
            // fresh trace of the current call stack without file information.
            ValvivexContainer.FailException(ex, detailMessage != null ? detailMessage : ex.Message, new StackTrace(false));
          }
          // The wrapper is returned, not thrown; callers throw it themselves, as in throw
          // CsszException.FailException(...).
          return new CsszException(ex, errorCode, detailMessage);
        }
        // With AutoShowExceptions off, the original exception propagates instead of a
        // CsszException, after being logged both here and in the catch block.
        throw ex;
      }
      catch (Exception e)
      {
        Logger.Exception(e, false, new LoggerParams("message", detailMessage), new LoggerParams("errorCode", errorCode.ToString()));
        throw;
      }
    }

    /// <summary>Metoda vrací sestavenou hlášku o chybě v XML formátu</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ToXmlDoc/*'/>
    public void ToXml(string elementName, XmlWriter w)
    {
      // Writes a self-contained element into an already open writer, without starting or ending a
      // document, so it can sit inside a larger XML stream. stackTrace is omitted when no trace
      // exists.
      w.WriteStartElement(elementName);
      w.WriteAttributeString("type", "CsszException");
      w.WriteElementString("errorCode", ErrorCode.ToString());
      w.WriteElementString("errorMessage", ErrorMessage);
      w.WriteElementString("exception", this.ToString());
      if (StackTrace != null)
        w.WriteElementString("stackTrace", StackTrace);
      w.WriteEndElement();
    }

    /// <summary>Metoda vrací sestavenou hlášku o chybě v XML formátu</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ToXml1Doc/*'/>
    public string ToXml(string elementName)
    {
      MemoryStream ms = new MemoryStream();
      // Fragment conformance allows a bare element without a document or declaration. CloseOutput
      // false keeps the stream open after the writer is disposed, so it can be rewound to 0 and
      // read back as text.
      var settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment, CloseOutput = false };
      using (XmlWriter w = XmlWriter.Create(ms, settings))
      {
        ToXml(elementName, w);
        w.Flush();
      }
      ms.Position = 0;
      StreamReader sr = new StreamReader(ms);
      return sr.ReadToEnd();
    }

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/ToXml2Doc/*'/>
    public void ToXml(XmlWriter w)
    {
      // Writes a fixed failure result. IdProtokolu is always 0, OfflineMod is 1 or 0 from the core
      // offline flag, and Message is the base exception message, not ErrorMessage. The four
      // closing calls end Exception, Cssz, VALVIVEX and Result.
      w.WriteStartElement("Result");
        w.WriteStartElement("VALVIVEX");
          w.WriteElementString("IdProtokolu", "0");
          w.WriteElementString("OfflineMod", ComStarter.Core.CsszOffline ? "1" : "0");
          w.WriteElementString("ErrorCode", ErrorCode.ToString());
          w.WriteStartElement("Cssz");
            w.WriteStartElement("Exception");
              w.WriteElementString("State", "Failure");
              w.WriteElementString("Message", Message);
            w.WriteEndElement();
          w.WriteEndElement();
      w.WriteEndElement();
      w.WriteEndElement();
    }

    /// <summary>Metoda převede číslo do popisu chyby</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/CodeToDescriptionDoc/*'/>
    public static string CodeToDescription(CsszErrors errorCode, bool useDefault = true, Exception ee = null)
    {
      return CodeToDescription((int)errorCode, useDefault, ee);
    }

    /// <summary>Metoda převede číslo do popisu chyby</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszExceptionClass"]/CodeToDescriptionDoc1/*'/>
    public static string CodeToDescription(int errorCode, bool useDefault = true, Exception ee = null)
    {
      if (Enum.IsDefined(typeof(CsszErrors), errorCode))
      {
        var erCode = (CsszErrors)errorCode;
        // A code defined in CsszErrors uses its prompt, or the enum name when the prompt is empty,
        // as a format string. Its {0} receives either "." or a new line with "(Text výjimky:
        // message).". An enum name has no placeholder, so that suffix is dropped.
        return string.Format(String.IsNullOrEmpty(erCode.Prompt()) ? erCode.ToString() : erCode.Prompt(), ee == null ? "." : Environment.NewLine + "(Text výjimky: " + ee.Message + ").");
      }
      // For an undefined code, a supplied exception's bare message is returned and the built text
      // is discarded. With no exception and useDefault true, the result is "Neznámé číslo chyby.";
      // with useDefault false, it is an empty string.
      string msg = useDefault ? string.Format("Neznámé číslo chyby{0}", ee == null ? "." : Environment.NewLine + "(Text výjimky: " + ee.Message + ").") : "";

      return (ee == null) ? msg : ee.Message;
    }

    private static MethodBase GetSourceMethod(int level = 2)
    {
      return MethodBase.GetMethodFromHandle(new StackTrace().GetFrame(level).GetMethod().MethodHandle);
    }
  }
}
