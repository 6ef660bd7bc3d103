/*
 * Exposes eNeschopenka functions to COM clients through one class that hands work to a shared
 * ComStarter and its ModulCore, to web-service wrappers and to dialog forms. Most entry points
 * come in two forms. The Str form takes and returns strings. The Xml form reads from and writes to
 * COM IStream objects, usually converting its input and then calling the Str form. Submissions are
 * listed, counted, blocked and queried through short-lived WsServices instances against the URL
 * from ModulCore.GetUrl. A background queue runs on a Timer that calls Fronta.Loop; StartQueueInt
 * creates the event, queue and timer together, and StopQueue and Dispose tear them down in the
 * order event, timer, queue.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Services;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.Threads;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.UI.Tools.Xml;
using NETMSXML2;
using valvivex.lib;

namespace valvivex.eNeschopenka
{
  /// <summary>
  /// COM-creatable class; COM clients find it by this fixed Guid, so changing the Guid breaks
  /// existing registrations.
  /// </summary>
  [ComVisible(true)]
  [Guid("E28022F3-FBDE-4B05-AFFC-8A67D87CB20E")]
  public class VALVIVEXStarter : IDisposable
  {
    private const string cServerModulNotInstal = "Na VALVIVEX Serveru není instalovaný modul eNeschopenka";
    private const string cServerModulNotInitialized = "Modul eNeschopenka není aktuálně na VALVIVEX Server dostupný.\n\nZkuste to znovu za několik minut. V případě, že problém přetrvává, obraťte se na zákaznickou podporu.";
    /// <summary>
    /// Queue run by the timer; it stays null until StartQueueInt gets that far, and Dispose checks
    /// it to decide whether the event and timer need tearing down.
    /// </summary>
    private Fronta fronta;

    private ComStarter starter { get; set; }

    private CsszCaller csszCaller { get; set; }

    /// <summary>
    /// Handed to each timer callback as its state and set when the queue stops; each queue start
    /// replaces it with a fresh unsignaled event.
    /// </summary>
    public AutoResetEvent AutoEvent { get; private set; }

    /// <summary>
    /// Calls Fronta.Loop first after 30 seconds, then once per queue timeout.
    /// </summary>
    public System.Threading.Timer QueueTimer { get; private set; }

    /// <summary>
    /// Becomes true at the end of Dispose, so a second Dispose call returns at once.
    /// </summary>
    public bool Disposing { get; private set; }

    /// <summary>
    /// Keeps the shared starter and creates this instance's own CsszCaller, which Dispose releases.
    /// </summary>
    public VALVIVEXStarter(ComStarter starter)
    {
      Logger.Method();
      this.starter = starter;
      this.csszCaller = new CsszCaller(starter);
    }

    public void Dispose()
    {
      if (this.Disposing)
        return;
      if (this.fronta != null)
      {
        // The event handed to Fronta.Loop as timer state is signaled before the timer and queue
        // are disposed.
        this.AutoEvent.Set();
        this.QueueTimer?.Dispose();
        this.fronta.Dispose();
      }
      this.Disposing = true;
      this.csszCaller.Dispose();
      // Any method that uses starter after this point throws a NullReferenceException.
      this.starter = null;
      Logger.Result();
    }

    [ComVisible(true)]
    public int SestavPripadXml(
      string cisloRozhodnuti,
      string icpe,
      IStream userXml,
      IStream returnXml,
      bool useDetailPripadu = true)
    {
      // The XML text is read here before IsBis reads the same stream again.
      string userXmlText = StreamConventor.ToStr(userXml);
      // BIS detection runs only while the global flag is false; once a call sets it to true, later
      // calls skip the check.
      if (!ComStarter.Core.BIS)
        ComStarter.Core.BIS = this.IsBis(ref userXml);
      string xmlReturned;
      int retVal = this.SestavPripadStr(cisloRozhodnuti, icpe, userXmlText, out xmlReturned, useDetailPripadu);
      // The case XML goes into the caller's output stream, and the int result from the factory is
      // returned unchanged.
      StreamConventor.ToIStream(xmlReturned, returnXml);
      return retVal;
    }

    [ComVisible(true)]
    public int SestavPripadStr(
      string cisloRozhodnuti,
      string icpe,
      string userXml,
      out string returnXml,
      bool useDetailPripadu = true)
    {
      Logger.MethodAndTrace(new LoggerParams("cisloRozhodnuti", cisloRozhodnuti), new LoggerParams("icpe", icpe), new LoggerParams(nameof (userXml), userXml), new LoggerParams("useDetailPripadu", useDetailPripadu.ToString()));
      RestorePripadu restorePripadu = null;
      // Build consumes the settings inside their own using block, and the case is taken from the
      // factory before the factory is disposed; ToXml and Result are read from it afterwards.
      using (RestorePripaduFactory pripaduFactory = new RestorePripaduFactory())
      {
        using (RestoreSetting restoreSetting = new RestoreSetting())
        {
          restoreSetting.XmlUser = userXml;
          restoreSetting.CisloRozhodnuti = cisloRozhodnuti;
          restoreSetting.Icpe = icpe;
          restoreSetting.UseDetailPripadu = useDetailPripadu;
          pripaduFactory.Build(restoreSetting);
        }
        restorePripadu = pripaduFactory.Pripad;
      }
      returnXml = restorePripadu.ToXml();
      Logger.ResultAndTrace(new LoggerParams("return", restorePripadu.Result.ToString()));
      return restorePripadu.Result;
    }

    /// <summary>
    /// Passes everything to PrevezmiPripadService together with the shared starter.
    /// </summary>
    [ComVisible(true)]
    public int PrevezmiVratPripad(string xmlTam, string userXml, out string returnXml) => PrevezmiPripadService.PrevezmiVratPripad(this.starter, xmlTam, userXml, out returnXml);

    /// <summary>
    /// Timeout in milliseconds, stored on the starter's ModulCore rather than on this instance.
    /// </summary>
    [ComVisible(true)]
    public void SetDefaultValvivexServerTimeout(int miliseconds) => this.starter.ModulCore.ValvivexSrvTimeout = miliseconds;

    [ComVisible(true)]
    public int GetDefaultValvivexServerTimeout() => this.starter.ModulCore.ValvivexSrvTimeout;

    [ComVisible(true)]
    public void VratSeznamPodaniStr(string xmlFiltr, out string xmlSeznam)
    {
      // Set in advance so the out value is defined when the handler below absorbs an exception.
      xmlSeznam = "";
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xmlFiltr);
        // The filter XML is turned into JSON and only its filtr node is sent to the service; the
        // JSON answer is converted back to XML under a protokoly root element.
        JToken jtSeznamFiltr = JsonTool.SelectNode(JsonTool.XmlToJson(doc), "filtr");
        using (WsServices wsServices = new WsServices())
          xmlSeznam = JsonTool.JsonToXml(wsServices.DejSeznamAsJObject(this.starter.ModulCore.GetUrl(), jtSeznamFiltr.ToString()), "protokoly").OuterXml;
      }
      catch (Exception ex) when (ComStarter.Core.AutoShowExceptions)
      {
        // Exceptions are handled here only while AutoShowExceptions is on; otherwise the filter
        // lets them reach the COM caller.
        ValvivexContainer.FailException(ex, string.Format("eneschopenka_VratSeznamPodaniStr_{0}", ex.GetType()), new StackTrace(true), null, null);
      }
    }

    [ComVisible(true)]
    public void VratSeznamPodaniXml(IStream xmlFiltr, IStream xmlSeznam)
    {
      Logger.MethodAndTrace();
      try
      {
        string xmlSeznamText;
        // The incoming IStream is treated as an MSXML DOMDocument and saved into a managed
        // MemoryStream through a wrapper; the stream is then rewound so the reader starts at its
        // first byte.
        using (MemoryStream memoryStream = new MemoryStream())
        {
          ((DOMDocument) xmlFiltr).save(new UnmanagedStreamWrapper(memoryStream));
          memoryStream.Seek(0L, SeekOrigin.Begin);
          using (XmlReader xmlReader = XmlReader.Create(memoryStream))
          {
            // With XmlResolver set to null, external entities and DTD references are not fetched
            // while loading.
            XmlDocument xmlDocument = new XmlDocument()
            {
              XmlResolver = null
            };
            xmlDocument.Load(xmlReader);
            string outerXml = xmlDocument.OuterXml;
            this.VratSeznamPodaniStr(outerXml, out xmlSeznamText);
            // The list XML is written to the output stream as UTF-8 bytes.
            StreamConventor.ToIStream(new MemoryStream(Encoding.UTF8.GetBytes(xmlSeznamText)).ToArray(), xmlSeznam);
          }
        }
      }
      catch (Exception ex) when (ComStarter.Core.AutoShowExceptions)
      {
        // With AutoShowExceptions on, a failure is reported as an unknown CsszException; otherwise
        // the next handler logs it and rethrows it with its original stack.
        CsszException.FailException(ex, (int)CsszErrors.Unknown, "UnknownError", new StackTrace(true), null, null, null);
      }
      catch (Exception ex)
      {
        Logger.Exception(ex, false);
        throw;
      }
      Logger.ResultAndTrace();
    }

    [ComVisible(true)]
    public bool ZablokujPodani(int idpodani)
    {
      // Uses a new WsServices for each call; the bool comes straight from the service.
      using (WsServices wsServices = new WsServices())
        return wsServices.ZablokujPodani(this.starter.ModulCore.GetUrl(), idpodani);
    }

    [ComVisible(true)]
    public void PocetNeodeslanychXml(IStream xmlPocty)
    {
      try
      {
        string xmlPoctyText;
        try
        {
          this.PocetNeodeslanychStr(out xmlPoctyText);
        }
        catch (Exception ex)
        {
          // Only the exact setting value "1" turns a counting failure into a logged exception plus
          // zero counts; any other value rethrows the failure.
          string appSetting = ConfigurationManager.AppSettings["codumIgnoreEpnError"];
          if ("1".Equals(appSetting))
          {
            ValvivexContainer.LogException(ex, nameof (PocetNeodeslanychStr), new StackTrace(true), null);
            xmlPoctyText = "<result><pocetNeodeslanych>0</pocetNeodeslanych><pocetBlokovanych>0</pocetBlokovanych></result>";
          }
          else
            throw;
        }
        StreamConventor.ToIStream(new MemoryStream(Encoding.UTF8.GetBytes(xmlPoctyText)).ToArray(), xmlPocty);
      }
      catch (Exception ex) when (ComStarter.Core.AutoShowExceptions)
      {
        ValvivexContainer.FailException(ex, nameof (PocetNeodeslanychXml), new StackTrace(true), null, null);
      }
    }

    [ComVisible(true)]
    public void PocetNeodeslanychStr(out string xmlPocty)
    {
      int pocetNeodeslanych;
      // The two counts come from two separate calls, each on its own WsServices built with 1500; a
      // failure in either call propagates to the caller.
      using (WsServices wsServices1 = new WsServices(1500))
        pocetNeodeslanych = wsServices1.PocetNeodeslanych(this.starter.ModulCore.GetUrl());
      int pocetBlokovanych;
      using (WsServices wsServices2 = new WsServices(1500))
        pocetBlokovanych = wsServices2.PocetZablokovanych(this.starter.ModulCore.GetUrl());
      // Example: 3 unsent and 1 blocked give
      // <result><pocetNeodeslanych>3</pocetNeodeslanych><pocetBlokovanych>1</pocetBlokovanych></result>.
      XDocument xdocument = new XDocument(new XElement[1]
      {
        new XElement("result", new XElement("pocetNeodeslanych", pocetNeodeslanych), new XElement("pocetBlokovanych", pocetBlokovanych))
      });
      xmlPocty = xdocument.ToString();
    }

    [ComVisible(true)]
    public void ZobrazNeodeslaneStr(string filtr, string xmlUser = "")
    {
      // Turns on automatic exception display on both the global core and the starter's core before
      // the list is shown.
      ComStarter.Core.AutoShowExceptions = true;
      this.starter.ModulCore.AutoShowExceptions = true;
      this.ZobrazNeodeslaneInt(filtr, xmlUser);
    }

    [ComVisible(true)]
    public void ZobrazNeodeslaneXml(IStream filtr, IStream xmlUser = null)
    {
      // A null user stream falls back to the default empty user XML.
      if (xmlUser != null)
        this.ZobrazNeodeslaneInt(StreamConventor.ToStr(filtr), StreamConventor.ToStr(xmlUser));
      else
        this.ZobrazNeodeslaneInt(StreamConventor.ToStr(filtr));
    }

    [ComVisible(true)]
    public void VratStavPodaniStr(int idProtokolu, out string xmlDetailPodani)
    {
      Logger.MethodAndTrace();
      xmlDetailPodani = string.Empty;
      try
      {
        // The submission from DejPodani is wrapped in a podani property before conversion to XML.
        // Any failure is reported as VALVIVEXCommunicationFailed, whatever AutoShowExceptions
        // says.
        using (WsServices wsServices = new WsServices())
          xmlDetailPodani = JsonTool.JsonToXml(new JObject(new JProperty("podani", wsServices.DejPodani(idProtokolu, true, false).SelectToken(""))), "").OuterXml;
      }
      catch (Exception ex)
      {
        CsszException.FailException(ex, (int)CsszErrors.VALVIVEXCommunicationFailed, "VALVIVEXCommunicationFailed", new StackTrace(true), null, null, null);
      }
      Logger.ResultAndTrace();
    }

    [ComVisible(true)]
    public void VratStavPodaniXml(int idProtokolu, IStream xmlDetailPodani)
    {
      Logger.MethodAndTrace();
      try
      {
        // Same conversion as VratStavPodaniStr, with the XML written to the stream as UTF-8.
        using (WsServices wsServices = new WsServices())
        {
          string outerXml = JsonTool.JsonToXml(new JObject(new JProperty("podani", wsServices.DejPodani(idProtokolu, true, false).SelectToken(""))), "").OuterXml;
          StreamConventor.ToIStream(new MemoryStream(Encoding.UTF8.GetBytes(outerXml)).ToArray(), xmlDetailPodani);
        }
      }
      catch (Exception ex)
      {
        CsszException.FailException(ex, (int)CsszErrors.VALVIVEXCommunicationFailed, "VALVIVEXCommunicationFailed", new StackTrace(true), null, null, null);
      }
      Logger.ResultAndTrace();
    }

    [ComVisible(true)]
    public void StartQueueStr(int TimeoutInMinute, string pUserXml)
    {
      Logger.MethodAndTrace();
      try
      {
        // Errors from starting the queue are only logged, so the COM caller cannot tell whether a
        // queue is running.
        this.StartQueueInt(TimeoutInMinute, pUserXml);
      }
      catch (Exception ex)
      {
        Logger.Exception(ex, false);
      }
      Logger.ResultAndTrace();
    }

    [ComVisible(true)]
    public void StartQueueXml(int TimeoutInMinute, IStream pUserXml)
    {
      Logger.MethodAndTrace();
      try
      {
        // The user XML arrives as an MSXML DOMDocument and is saved and reloaded the same way as
        // in VratSeznamPodaniXml.
        using (MemoryStream memoryStream = new MemoryStream())
        {
          ((DOMDocument) pUserXml).save(new UnmanagedStreamWrapper(memoryStream));
          memoryStream.Seek(0L, SeekOrigin.Begin);
          using (XmlReader xmlReader = XmlReader.Create(memoryStream))
          {
            XmlDocument xmlDocument = new XmlDocument()
            {
              XmlResolver = null
            };
            xmlDocument.Load(xmlReader);
            this.StartQueueInt(TimeoutInMinute, xmlDocument.OuterXml);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Exception(ex, false);
      }
      Logger.ResultAndTrace();
    }

    [ComVisible(true)]
    public void StopQueue()
    {
      Logger.MethodAndTrace();
      try
      {
        // A missing timer means no queue was started; returning here also skips the result log.
        if (this.QueueTimer == null)
          return;
        this.AutoEvent.Set();
        this.QueueTimer.Dispose();
        this.fronta.Dispose();
        Logger.ResultAndTrace();
      }
      catch (Exception ex)
      {
        Logger.Exception(ex, false);
      }
    }

    /// <summary>
    /// The offline switches are global flags on ComStarter.Core, read and written directly.
    /// </summary>
    [ComVisible(true)]
    public bool GetCsszOffline() => ComStarter.Core.CsszOffline;

    [ComVisible(true)]
    public void SetCsszOffline(bool status) => ComStarter.Core.CsszOffline = status;

    [ComVisible(true)]
    public bool GetValvivexOffline() => ComStarter.Core.ValvivexOffline;

    [ComVisible(true)]
    public void SetValvivexOffline(bool status) => ComStarter.Core.ValvivexOffline = status;

    [ComVisible(false)]
    private void StartQueueInt(int TimeoutInMinute, string pUserXml)
    {
      Logger.Method(new LoggerParams("IsNeschopenkaEnabled", ComStarter.Core.IsNeschopenkaEnabled));
      // When the module is disabled nothing is started and the call only logs.
      if (ComStarter.Core.IsNeschopenkaEnabled)
      {
        // Values below 5 minutes are raised to 5 minutes; other values are converted from minutes
        // to milliseconds. Example: 2 gives 300000 and 10 gives 600000. For values above 35791
        // minutes the product no longer fits in an int.
        int timeout = TimeoutInMinute < 5 ? 300000 : TimeoutInMinute * 60000;
        try
        {
          UserXml userXml = new UserXml(pUserXml);
          // Only the two CSSZ storage server types start a queue; any other ServerID returns
          // without starting one.
          if (userXml.ServerID == (int)CsszServerType.OSTRE_ULOZISTE || userXml.ServerID == (int)CsszServerType.TESTOVACI_ULOZISTE)
          {
            // Any existing queue is stopped first, while AutoEvent still refers to its event, so
            // the old loop's event is signaled before the field is replaced.
            this.StopQueue();
            this.AutoEvent = new AutoResetEvent(false);
            // Allocates a SOAP consumer for IkreDpnTestService, which the queue's User receives.
            ISoapConsumerContract consumerContract = ConsumerManager.AllocationSoap(CsszFunctionID.IkreDpnTestService, false);
            this.fronta = new Fronta(userXml, new User(userXml, consumerContract, ComStarter.Core.InitializeXml), true)
            {
              Timeout = timeout
            };
            // The first tick comes after 30000 ms and later ticks come once per timeout, with
            // AutoEvent passed as the callback state.
            this.QueueTimer = new System.Threading.Timer(new TimerCallback(this.fronta.Loop), this.AutoEvent, 30000, timeout);
          }
        }
        catch (Exception ex)
        {
          // Exceptions are logged and swallowed; objects created before the failure stay in the
          // fields.
          Logger.Exception(ex, false);
        }
      }
      Logger.Result();
    }

    [ComVisible(false)]
    internal void ZobrazNeodeslaneInt(string filtr, string xmlUser = "")
    {
      // Sets the same flags as ZobrazNeodeslaneStr, so the Xml entry point also gets automatic
      // exception display.
      ComStarter.Core.AutoShowExceptions = true;
      this.starter.ModulCore.AutoShowExceptions = true;
      // A positive CurrentWarVersion is treated as the module being available on the server;
      // otherwise a message explains why the list cannot be shown.
      if (this.starter.ModulCore.CurrentWarVersion > 0)
      {
        XmlDocument xmlDocument = new XmlDocument();
        try
        {
          xmlDocument.LoadXml(filtr);
          using (SeznamFrm seznamFrm = new SeznamFrm(xmlUser))
          {
            seznamFrm.Uri = this.starter.ModulCore.GetUrl();
            // The dialog gets the server URL, user id 0 and the parsed filter before it is shown
            // modally.
            seznamFrm.UserId = 0;
            seznamFrm.Filtr(xmlDocument);
            seznamFrm.ShowDialog();
          }
        }
        catch (CsszException ex) when (!ComStarter.Core.AutoShowExceptions)
        {
          // This handler runs only if AutoShowExceptions is false when the exception arrives;
          // otherwise the exception leaves the method.
          InformationMessageBox.ShowModal(null, string.Format("Error {0}: Messsage '{1}'", ex.ErrorCode, ex.ErrorMessage), "eNeschopenka");
        }
      }
      else
      {
        // If the module is enabled in the initialisation XML but not reachable now, the module
        // version is reported and a warning is logged and shown. Otherwise the module is treated
        // as not installed.
        if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
        {
          this.starter.InfoModuleVersion();
          Logger.Warning("Přehled nelze zobrazit.\nModul eNeschopenka není aktuálně na VALVIVEX Server dostupný.\n\nZkuste to znovu za několik minut. V případě, že problém přetrvává, obraťte se na zákaznickou podporu.");
          InformationMessageBox.ShowModal(null, "Přehled nelze zobrazit.\nModul eNeschopenka není aktuálně na VALVIVEX Server dostupný.\n\nZkuste to znovu za několik minut. V případě, že problém přetrvává, obraťte se na zákaznickou podporu.", "Upozornění");
        }
        else
          InformationMessageBox.ShowModal(null, "Na VALVIVEX Serveru není instalovaný modul eNeschopenka\nPřehled nelze zobrazit.", "Upozornění");
      }
    }

    /// <summary>
    /// Lower-cases tag names so any casing of uzivatel/serverid matches, and reports BIS when
    /// serverid is 2 or -2. Example:
    /// &lt;Uzivatel&gt;&lt;ServerID&gt;-2&lt;/ServerID&gt;&lt;/Uzivatel&gt; gives true. When the
    /// node is missing it returns false and leaves ComStarter.Core.BIS unchanged.
    /// </summary>
    internal bool IsBis(ref IStream xmlUser)
    {
      bool isBis = false;
      using (MemoryStream memoryStream = new MemoryStream())
      {
        XmlDocument xmlDocument = StreamConventor.ToXmlDocument(xmlUser);
        XmlDocument xml = XmlHelper.TagNameToLower(xmlDocument);
        if (xml.SelectSingleNode("uzivatel/serverid") != null)
        {
          isBis = xml.SelectSingleNode("uzivatel/serverid").InnerText == "2" || xml.SelectSingleNode("uzivatel/serverid").InnerText == "-2";
          ComStarter.Core.BIS = isBis;
        }
      }
      return isBis;
    }

    /// <summary>
    /// Reads the version from the starter's CsszCaller, not from the one this instance created.
    /// </summary>
    [ComVisible(true)]
    public string InfoXsdVersion() => this.starter.CsszCaller.XsdValidationVersion;

    [ComVisible(true)]
    public void SelectCertificateFromServerStore(
      int dlgOwner,
      IStream pMessageXml,
      IStream pReturnXml,
      string caption = null)
    {
      // Each certificate call uses a new Certificate; only the server-store variant also receives
      // ComStarter.Core.
      new Certificate().SelectCertificateFromServerStore(dlgOwner, pMessageXml, pReturnXml, ComStarter.Core, caption);
    }

    [ComVisible(true)]
    public void SelectPersonalCertificateFromLocalStore(
      int dlgOwner,
      IStream pMessageXml,
      IStream pReturnXml,
      string caption = null)
    {
      new Certificate().SelectPersonalCertificateFromLocalStore(dlgOwner, pMessageXml, pReturnXml, caption);
    }

    [ComVisible(true)]
    public void SelectCsszCertificateFromLocalStore(
      int dlgOwner,
      IStream pMessageXml,
      IStream pReturnXml,
      string caption = null)
    {
      new Certificate().SelectCsszCertificateFromLocalStore(dlgOwner, pMessageXml, pReturnXml, caption);
    }
  }
}
