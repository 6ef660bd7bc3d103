/*
 * Shows stacked bubble notifications and an optional tray icon on a dedicated STA UI thread, and
 * exposes them to COM callers. The public Show methods build a document through the GUI factory
 * and pass it to the core ShowBubble, which runs synchronously on the UI thread through its
 * WindowsFormsSynchronizationContext; exceptions raised there come back to the caller wrapped in
 * AggregateException. The thread is started lazily by EnsureThread and stopped by UnInitialize
 * posting a close and exit; when it ends, its cleanup clears the form, context and thread fields
 * so a later call starts a fresh thread. Init must succeed before any bubble or tray icon call.
 * The explicit IBubbleComponent members wrap each call with trace lines, a per-thread
 * last-exception slot and an optional error dialog, then rethrow.
 */
namespace VALVIVEX.Tools.UI.Bubble
{
  using VALVIVEX.Tools.ComTypes;
  using VALVIVEX.Tools.Exceptions;
  using VALVIVEX.Tools.UI.Common;
  using VALVIVEX.Tools.UI.CriticalError;
  using VALVIVEX.Tools.UI.Properties;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Drawing;
  using System.Globalization;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Windows.Forms;

  [ComVisible(true)]
  [Guid("CE7E6BB7-1398-4DEA-8393-3BFDCAC81ABE")]
  [ClassInterface(ClassInterfaceType.None)]
  [Description("Component that controls bubble form")]
  public class BubbleComponent : Component, IBubbleComponent
  {

    /// <summary>
    /// Gates the entry and exit trace lines written by the explicit interface members; its name is
    /// the lowercase class name and its default value string is "1".
    /// </summary>
    private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(BubbleComponent).Name.ToLowerInvariant(), "Protokoluje rozhrani " + typeof(BubbleComponent).ToString(), "1");

    /// <summary>
    /// Assigned on the UI thread just before its message loop starts and reset to null when the
    /// loop ends; volatile because caller threads read it to marshal work.
    /// </summary>
    private volatile WindowsFormsSynchronizationContext _syncContext;
    /// <summary>
    /// Created, replaced and shown only inside UI-thread delegates; the thread's cleanup disposes
    /// it.
    /// </summary>
    private BubbleFormBase _form;
    /// <summary>
    /// StartThread treats a non-null value as the sign that the UI thread is ready; ExitThread on
    /// it ends Application.Run.
    /// </summary>
    private ApplicationContext _appContext;
    /// <summary>
    /// Assigned only after the new thread is known to be alive, and cleared by that thread when it
    /// exits, so EnsureThread starts a new one next time.
    /// </summary>
    private Thread _thread;
    private NotifyIcon _notifyIcon;
    /// <summary>
    /// One slot per calling thread, so GetLastException on a COM caller's thread sees only the
    /// failure of that thread's last interface call.
    /// </summary>
    [ThreadStatic]
    private static Exception _lastException;
    private volatile object _lockObject;
    /// <summary>
    /// Document history with the newest item at the end; it is modified only inside
    /// ExecuteInUiThread delegates, so the UI thread serializes the changes.
    /// </summary>
    private List<IBubbleDocument> _bubbleDocuments;
    private int _autoHideDuration;

    /// <summary>
    /// AutoShowExceptions is set through the interface cast because it is implemented explicitly.
    /// </summary>
    public BubbleComponent()
    {
      this._lockObject = new object();
      this._bubbleDocuments = new List<IBubbleDocument>();
      this._autoHideDuration = 1;
      this.GuiVersion = 2;
      ((IBubbleComponent)this).AutoShowExceptions = true;
    }

    /// <summary>
    /// UnInitialize only posts the shutdown, so the form may still be open when this returns; it
    /// runs whether or not disposing is true, while the tray icon is released only when disposing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      this.UnInitialize();
      
      if (disposing)
      {
        this._notifyIcon?.Dispose();
      }

      base.Dispose(disposing);
    }

    [DefaultValue(1)]
    [Category("Behavior")]
    [Description("Duration of the bubble form auto hide in seconds. Default is 1.")]
    public int AutoHideDuration
    {
      get => this._autoHideDuration;
      set
      {
        // Zero is accepted; a value such as -1 throws before the field changes.
        if (value < 0)
          throw new ArgumentOutOfRangeException(nameof (value), value, "value must be >= 0");
        this._autoHideDuration = value;
      }
    }

    [DefaultValue(100)]
    [Category("Behavior")]
    [Description("Custom scaling factor of the bubble form in percents. Allowed values are from 60 to 160. Default is 100.")]
    public int FormScalingFactor
    {
      get => BubbleGuiParams.FormScalingFactor;
      // Clamped into 60..160, so 200 is stored as 160 and 40 as 60; the value lives in the static
      // BubbleGuiParams and is shared by every instance.
      set => BubbleGuiParams.FormScalingFactor = Math.Min(Math.Max(value, 60), 160);
    }

    [DefaultValue(0)]
    [Category("Behavior")]
    [Description("Maximum number of documents in the list. Default is 0, which means unlimited.")]
    public int MaxDocumentCount { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ICriticalExceptionResolver CriticalExceptionResolver
    {
      get => BubbleGuiParams.CriticalExceptionResolver;
      set => BubbleGuiParams.CriticalExceptionResolver = value;
    }

    /// <summary>
    /// Validates the parameters, applies the scaling factor through the clamping setter, and copies
    /// user and product details only when the resolver is DefaultCriticalExceptionResolver; any
    /// other resolver is left untouched. It does not start the UI thread, which starts on the first
    /// tray icon or bubble call. A repeated call overwrites the same values.
    /// </summary>
    public void Init(IInitParams pars)
    {
      if (pars == null)
        throw new ArgumentNullException(nameof (pars));

      if (string.IsNullOrWhiteSpace(pars.ProductName))
      {
        throw new ArgumentException("ProductName is required", $"{ nameof (pars) }.{ nameof (pars.ProductName) }");
      }

      this.FormScalingFactor = pars.FormScalingFactor;
      if (this.CriticalExceptionResolver is DefaultCriticalExceptionResolver resolver)
      {
        resolver.UserName = pars.EmployeeName;
        resolver.UserEmail = pars.EmployeeEmail;
        resolver.UserHcpCode = pars.HcpCode;
        resolver.UserLicenceSerialNumber = pars.LicenceSerial;
        resolver.ProductName = pars.ProductName;
        resolver.ProductVersion = pars.ProductVersion;
      }
      this.IsInitialized = true;
    }

    internal void Initialize()
    {
      this.EnsureThread(); 
    }

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Post is asynchronous: the close and ExitThread run later on the UI thread, whose finally
    /// block then disposes the form and context and clears the thread field. With no thread
    /// started, _syncContext is null and nothing happens; an InvalidOperationException from Post is
    /// only traced.
    /// </summary>
    internal void UnInitialize()
    {
      try
      {
        this._syncContext?.Post(S =>
        {
          this._form?.Close();
          this._appContext?.ExitThread();
        }, null);
      }
      catch (InvalidOperationException ex)
      {
        Trace.WriteLine(ex.ToString());
      }
    }

    /// <summary>
    /// The NotifyIcon is created and updated on the UI thread so its window messages are pumped by
    /// that thread's loop. A second call reuses the existing NotifyIcon and swaps only its icon and
    /// text. Clicking the tray icon calls ShowBubbleWindow, which reopens the stored documents or
    /// does nothing when the list is empty.
    /// </summary>
    public void CreateNotifyIcon(Icon icon, string textMax63Chars)
    {
      if (!this.IsInitialized)
      {
        throw new InvalidOperationException("The component is not initialized. Call Init, InitByString or InitByXml first.");
      }
      if (icon == null)
      {
        throw new ArgumentNullException(nameof(icon));
      }
      // A null text passes; a text of 63 characters passes, and 64 throws.
      if (textMax63Chars != null && textMax63Chars.Length > 63) // NotifyIcon supports at most 63 characters in the text
      {
        throw new ArgumentOutOfRangeException(nameof(textMax63Chars), textMax63Chars, "Tray icon text is too long. The maximum length is 63 characters.");
      }

      EnsureThread();

      ExecuteInUiThread(delegate
      {
        // First call: build the tray icon and hook the click.
        if (this._notifyIcon == null)
        {
          var notifyIcon = new NotifyIcon()
          {
            Icon = icon,
            Text = textMax63Chars
          };
          notifyIcon.MouseClick += (s, e) => { ShowBubbleWindow(); };

          this._notifyIcon = notifyIcon;
        }
        else
        {
          // The previous Icon is disposed only when a different instance is passed, so passing the
          // same Icon again keeps it usable.
          var oldNotifyIcon = this._notifyIcon.Icon;
          if(icon != oldNotifyIcon)
          {
            this._notifyIcon.Icon = icon;
            oldNotifyIcon.Dispose();
          }
          this._notifyIcon.Text = textMax63Chars;
        }

        this._notifyIcon.Visible = true;
      });
    }

    /// <summary>
    /// With no UICulture, the resource property resolves the icon for the calling thread's current
    /// UI culture; otherwise the lookup uses the configured culture. If the lookup yields null,
    /// CreateNotifyIcon throws ArgumentNullException.
    /// </summary>
    public void CreateValvivexNotifyIcon(string textMax63Chars)
    {
      Icon icon;
      if (this.UICulture == null)
      {
        icon = Resources.VALVIVEX_ICO;
      }
      else
      {//resources are culture dependent
        icon = (Icon)Resources.ResourceManager.GetObject("VALVIVEX_ICO", this.UICulture);
      }
      this.CreateNotifyIcon(icon, textMax63Chars);
    }

    /// <summary>
    /// Core display path. A null message reopens the stored documents. A non-null message first
    /// replaces older entries with the same MessageId, is appended as newest, and the oldest
    /// entries are trimmed. One form is then created, recreated or resurrected, given the delays
    /// and the list, and shown. Example: with MaxDocumentCount 3 and list [A,B,C], adding D gives
    /// [A,B,C,D], trimming removes A, and the form opens at index 2, which is D.
    /// </summary>
    internal void ShowBubble(IBubbleDocument message = null, int autoHideDelay = 10)
    {
      if (!this.IsInitialized)
      {
        throw new InvalidOperationException("The component is not initialized. Call Init, InitByString or InitByXml first.");
      }
      // With nothing new and nothing stored there is nothing to show, so the call returns without
      // starting the UI thread.
      if (message == null && this._bubbleDocuments.Count < 1)
      {
        return;
      }
      EnsureThread();

      ExecuteInUiThread(delegate
      {
        // The culture is applied on each call because UICulture can change after the thread
        // started with its earlier value.
        CultureInfo uiCulture = this.UICulture;
        if (uiCulture != null)
        {
          Thread.CurrentThread.CurrentUICulture = uiCulture;
        }

        if (message != null)
        {
          // Null or empty IDs are never deduplicated, so repeated messages without an ID
          // accumulate.
          if (!string.IsNullOrEmpty(message.MessageId))
          {
            //remove all documents with the same message ID
            this._bubbleDocuments.RemoveAll(
              D => D.MessageId == message.MessageId);
          }
          
          //add message to the end => on the top of the list
          this._bubbleDocuments.Add(message);

          //trim the list from the beginning
          while (this.MaxDocumentCount > 0
            && this._bubbleDocuments.Count > this.MaxDocumentCount)
          {
            this._bubbleDocuments.RemoveAt(0);
          }
        }

        if (this._bubbleDocuments.Count > 0)
        {
          //if the order is preserved, the top item is at the end of the list
          var currentDocumentIndex = checked(this._bubbleDocuments.Count - 1);

          var form = this._form;
          if (form == null)
          {
            //create new form since there is none
            form = this._form = this.GuiVersionFactory.CreateForm();

            // A first form opens at the default location chosen by Windows.
            form.StartPosition = FormStartPosition.WindowsDefaultLocation;
          }
          else if (!form.Visible)
          {
            // A hidden form is replaced by a new one; on a reopen it keeps the page the user was
            // on instead of jumping to the newest.
            if (message == null)
            {
              //preserve position of a hidden form for ShowBubbleWindow
              currentDocumentIndex = form.CurrentDocumentIndex;
            }

            // The location is read before Dispose so the replacement opens where the old one was.
            var formLocation = form.Location;
            form.Dispose();

            //create new form since there is one hidden
            form = this._form = this.GuiVersionFactory.CreateForm();

            form.StartPosition = FormStartPosition.Manual;
            form.Location = formLocation;
          }
          else
          {
            // A visible form is reused in place, and on a reopen its current page is kept.
            if (message == null)
            {
              //preserve position for ShowBubbleWindow
              currentDocumentIndex = form.CurrentDocumentIndex;
            }
            //make the visible form window visible
            form.Resurrect();
          }

          // The delay comes from the caller for each call, while the duration comes from the
          // component property.
          form.AutoHideDelay = autoHideDelay;
          form.AutoHideDuration = this.AutoHideDuration;

          form.SetDocument(this._bubbleDocuments, currentDocumentIndex);

          form.Show();
        }
      });
    }

    /// <summary>
    /// Empty htmlContent gives a null message, so the call acts like ShowBubbleWindow and reopens
    /// stored documents or does nothing.
    /// </summary>
    public void ShowBubble(string htmlContent, string link, BubbleSkin skin = BubbleSkin.Default, int autoHideDelay = 10, string messageId = null)
    {
      IBubbleDocument bubbleMessage = null;
      if (!string.IsNullOrEmpty(htmlContent))
      {
        bubbleMessage = this.GuiVersionFactory.CreateMessage(htmlContent, link, messageId, skin);
      }

      ShowBubble(bubbleMessage, autoHideDelay);
    }

    /// <summary>
    /// Only the description decides whether a new document is made; title, headline and link are
    /// passed on unchecked.
    /// </summary>
    public void ShowRssMessageBubble(string description, string title, string headline, string link, int autoHideDelay = 10, string messageId = null)
    {
      IBubbleDocument bubbleMessage = null;
      if (!string.IsNullOrEmpty(description))
      {
        bubbleMessage = this.GuiVersionFactory.CreateRssMessage(title, headline, description, link, messageId);
      }

      ShowBubble(bubbleMessage, autoHideDelay);
    }

    /// <summary>
    /// An empty description reopens stored documents instead of adding one.
    /// </summary>
    public void ShowInternalInfoBubble(string description, string title, string link, int autoHideDelay = 10, string messageId = null)
    {
      IBubbleDocument bubbleMessage = null;
      if (!string.IsNullOrEmpty(description))
      {
        bubbleMessage = this.GuiVersionFactory.CreateInternalInfo(title, description, link, messageId);
      }

      ShowBubble(bubbleMessage, autoHideDelay);
    }

    /// <summary>
    /// An empty description reopens stored documents instead of adding one.
    /// </summary>
    public void ShowPartnerMessageBubble(string description, string title, string link, int autoHideDelay = 10, string messageId = null)
    {
      IBubbleDocument bubbleMessage = null;
      if (!string.IsNullOrEmpty(description))
      {
        bubbleMessage = this.GuiVersionFactory.CreatePartnerMessage(title, description, link, messageId);
      }

      ShowBubble(bubbleMessage, autoHideDelay);
    }

    /// <summary>
    /// Null parameters reopen the stored documents instead of adding one.
    /// </summary>
    public void ShowEKontrolBubble(IEKontrolBubbleParams bubbleParams, int autoHideDelay = 10, string messageId = null)
    {
      IBubbleDocument bubbleMessage = null;
      if (bubbleParams != null)
      {
        bubbleMessage = GuiVersionFactory.CreateEKontrolMessage(bubbleParams, messageId);
      }

      ShowBubble(bubbleMessage, autoHideDelay);
    }

    /// <summary>
    /// Null parameters reopen the stored documents instead of adding one.
    /// </summary>
    public void ShowClickBoxBubble(IClickBoxBubbleParams bubbleParams, int autoHideDelay = 10, string messageId = null)
    {
      IBubbleDocument bubbleMessage = null;
      if (bubbleParams != null)
      {
        bubbleMessage = GuiVersionFactory.CreateClickBoxMessage(bubbleParams, messageId);
      }

      ShowBubble(bubbleMessage, autoHideDelay);
    }

    /// <summary>
    /// An empty description reopens stored documents; the color is passed to the factory with the
    /// texts.
    /// </summary>
    public void ShowValvivexNewsMessageBubble(string description, string title, string headline, string link, ValvivexNewsColor color, int autoHideDelay = 10, string messageId = null)
    {
      IBubbleDocument bubbleMessage = null;
      if (!string.IsNullOrEmpty(description))
      {
        bubbleMessage = this.GuiVersionFactory.CreateValvivexNewsMessage(title, headline, description, link, color, messageId);
      }

      ShowBubble(bubbleMessage, autoHideDelay);
    }

    /// <summary>
    /// Reopens the stored history without adding a document; it does nothing when the history is
    /// empty.
    /// </summary>
    public void ShowBubbleWindow(int autoHideDelay = 10)
    {
      ShowBubble(null, autoHideDelay);
    }

    [DefaultValue(2)]
    public int GuiVersion { get; set; }

    /// <summary>
    /// Each access creates a new factory carrying the UICulture current at that moment.
    /// </summary>
    private IGuiVersion GuiVersionFactory
    { 
      get
      {
        // Version 2 is the only GUI there is (version 1 is no longer shipped).
        return new Version2.GuiVersion2(this.UICulture);
      }
    }

    /// <summary>
    /// Null leaves the UI thread with the culture copied from the thread that started it.
    /// </summary>
    [DefaultValue(null)]
    public CultureInfo UICulture { get; set; }

    #region private members

    /// <summary>
    /// Double-checked start: the outer test skips the lock once the thread runs, and the inner test
    /// stops two racing callers from both starting a thread.
    /// </summary>
    private void EnsureThread()
    {
      if (_thread == null)
      {
        lock (this._lockObject)
        {
          if (this._thread == null)
          {
            StartThread();
          }
        }
      }
    }

    /// <summary>
    /// WinForms windows and COM need an STA thread; the caller's cultures are copied over, and a
    /// foreground thread keeps the process alive until its message loop exits.
    /// </summary>
    private void StartThread()
    {
      var thread = new Thread(ThreadEntryPoint);
      thread.SetApartmentState(ApartmentState.STA);

      thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
      thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
      thread.IsBackground = false;
      thread.Name = "SafeBubble";
      thread.Start();

      // _syncContext is assigned before _appContext, so once _appContext is non-null,
      // ExecuteInUiThread can rely on the context; if the thread dies first, the loop stops and
      // the start fails.
      while (this._appContext == null && thread.IsAlive)
      {
        Thread.Sleep(1);
      }

      if (!thread.IsAlive)
      {
        throw new InvalidOperationException("Could not start a worker thread.");
      }
      // Assigned only after success, so a failed start leaves the field null and the next call
      // tries again.
      this._thread = thread;
    }

    /// <summary>
    /// Raised on the UI thread when its loop ends with an exception; a handler that sets Handled
    /// suppresses the default error dialog.
    /// </summary>
    public event ExceptionEventHandler ThreadExceptionOccurred;
    protected virtual void OnThreadExceptionOccurred(ExceptionEventArgs e) =>
      this.ThreadExceptionOccurred?.Invoke(this, e);

    /// <summary>
    /// Thread body: the exception mode makes loop exceptions leave Application.Run instead of
    /// showing the WinForms dialog. The context created here is what Send and Post target. Run
    /// blocks until ExitThread; the finally then resets the shared fields so the component can
    /// restart the thread. The outer catch reports failures through the event or the error dialog.
    /// </summary>
    private void ThreadEntryPoint()
    {
      try
      {
        try
        {
          Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException, true);
          Application.ThreadException += Application_ThreadException;

          Application.EnableVisualStyles();
          Application.SetCompatibleTextRenderingDefault(false);

          CultureInfo uiCulture = this.UICulture;
          if (uiCulture != null)
          {
            Thread.CurrentThread.CurrentUICulture = uiCulture;
          }

          this._syncContext = new WindowsFormsSynchronizationContext();

          this._appContext = new ApplicationContext();
          Application.Run(this._appContext);
        }
        finally
        {
          this._syncContext = null;
          // Interlocked.Exchange takes the reference and nulls the field in one step, so this
          // cleanup disposes each object once.
          Interlocked.Exchange(ref this._form, null)?.Dispose();
          Interlocked.Exchange(ref this._appContext, null)?.Dispose();
          this._thread = null;

          Application.ThreadException -= Application_ThreadException;
        }
      }
      catch (Exception ex)
      {
        var stackTrace = new StackTrace(true);
        var args = new ExceptionEventArgs(ex, stackTrace);
        OnThreadExceptionOccurred(args);

        if (!args.Handled)
        {
          // With no owner window, the dialog appears unowned.
          BaseFormTemplate<BubbleGuiParams>.ShowError(null, ex);
        }
      }
    }

    /// <summary>
    /// Converts an exception reported for the UI thread back into a thrown one: a UserException
    /// keeps its type, and any other is wrapped in AggregateException.
    /// </summary>
    private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
      if (e.Exception is UserException)
        throw e.Exception;
      else
        throw new AggregateException(e.Exception);
    }

    /// <summary>
    /// Send blocks the caller until the delegate finishes on the UI thread. An exception is caught
    /// there, stored in the closure and rethrown on the caller's thread wrapped in
    /// AggregateException, with the original as InnerException. Callers run EnsureThread first so
    /// _syncContext is set.
    /// </summary>
    private void ExecuteInUiThread(Action action)
    {
      Exception aggregatedException = null;
      this._syncContext.Send(S =>
      {
        try
        {
          action();
        }
        catch (Exception ex)
        {
          aggregatedException = ex;
        }
      }, null);

      if (aggregatedException != null)
      {
        throw new AggregateException(aggregatedException);
      }
    }

    #endregion private members

    #region IBubbleComponent inplemenation

    /// <summary>
    /// True after construction; while true, ProcessException shows a dialog for each failing
    /// interface call.
    /// </summary>
    bool IBubbleComponent.AutoShowExceptions { get; set; }

    /// <summary>
    /// Returns the failure recorded on the calling thread, which is null after a successful
    /// interface call because each one resets the slot first; this method itself does not reset it.
    /// </summary>
    public Exception GetLastException()
    {
      return _lastException;
    }

    /// <summary>
    /// A null exception is ignored; otherwise the dialog is shown whatever AutoShowExceptions says.
    /// </summary>
    public void ShowException(int hwndOwner, Exception exception)
    {
      if (exception != null)
      {
        this.ResolveException(hwndOwner, exception);
      }
    }
     
    /// <summary>
    /// Every explicit member below follows one pattern: reset the last error, trace entry,
    /// delegate, trace exit; on failure, record the exception, show it if enabled and rethrow. Here
    /// Component.Dispose routes to the Dispose(bool) override above.
    /// </summary>
    void IBubbleComponent.Dispose()
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+Dispose");

        base.Dispose();

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-Dispose");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// Returns a fresh InitParams for the caller to fill and pass to Init.
    /// </summary>
    public IInitParams CreateEmptyInitParams()
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+CreateEmptyInitParams");

        var pars = new InitParams();

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-CreateEmptyInitParams|{pars}");

        return pars;
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.Init(IInitParams pars)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+Init|{pars}");

        if (pars == null) throw new ArgumentNullException(nameof(pars));

        this.Init(pars);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-Init");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// The XML fills a fresh InitParams, so parse failures are recorded and shown like any other
    /// failure.
    /// </summary>
    void IBubbleComponent.InitByXmlString(string xml)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+InitByXmlString|{xml}");

        if (string.IsNullOrWhiteSpace(xml))
          throw new ArgumentException("'xml' cannot be null or whitespace.", nameof(xml));

        var pars = new InitParams();

        pars.FillFromXml(xml);

        this.Init(pars);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-InitByXmlString");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// The stream is read into a fresh InitParams before Init validates it.
    /// </summary>
    void IBubbleComponent.InitByXmlStream(IStream stream)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+InitByXmlStream|{stream}");

        if (stream == null)
          throw new ArgumentNullException(nameof(stream));

        var pars = new InitParams();

        pars.GetXmlPersistor().LoadFromComStream(stream, 65001);

        this.Init(pars);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-InitByXmlStream");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// A negative value makes the class setter throw, and that exception is recorded and rethrown.
    /// </summary>
    int IBubbleComponent.AutoHideDuration
    {
      get => this.AutoHideDuration;
      set
      {
        ResetLastError();
        try
        {
          Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+set_AutoHideDuration|{value}");

          this.AutoHideDuration = value;

          Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-set_AutoHideDuration");
        }
        catch (Exception ex)
        {
          ProcessException(0, ex);
          throw;
        }
      }
    }

    /// <summary>
    /// Skips the reset and tracing; the clamping setter accepts any value, e.g. 30 is stored as 60.
    /// </summary>
    int IBubbleComponent.FormScalingFactor
    {
      get => this.FormScalingFactor;
      set => this.FormScalingFactor = value;
    }

    /// <summary>
    /// The getter returns the culture name or null. The setter maps an empty name to null; an
    /// unknown name throws from GetCultureInfo and is handled like other failures.
    /// </summary>
    string IBubbleComponent.UICulture
    {
      get => this.UICulture?.Name;
      set
      {
        ResetLastError();
        try
        {
          Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+set_UICulture|{value}");

          if (string.IsNullOrEmpty(value))
          {
            this.UICulture = null;
          }
          else
          {
            this.UICulture = CultureInfo.GetCultureInfo(value);
          }

          Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-set_UICulture");
        }
        catch (Exception ex)
        {
          ProcessException(0, ex);
          throw;
        }
      }
    }

    /// <summary>
    /// The Icon is loaded from the file here. If CreateNotifyIcon throws, the Icon is disposed
    /// unless it has already become the tray icon's, so a tray icon is never left holding a
    /// disposed Icon.
    /// </summary>
    void IBubbleComponent.CreateNotifyIcon(string iconFilePath, string textMax63Chars)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+CreateNotifyIcon|{iconFilePath}|{textMax63Chars}");

        var icon = new Icon(iconFilePath);
        try
        {
          this.CreateNotifyIcon(icon, textMax63Chars);
        }
        catch
        {
          if (this._notifyIcon?.Icon != icon)
          {
            icon.Dispose();
          }
          throw;
        }

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-CreateNotifyIcon");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.CreateValvivexNotifyIcon(string textMax63Chars)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+CreateValvivexNotifyIcon|{textMax63Chars}");

        this.CreateValvivexNotifyIcon(textMax63Chars);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-CreateValvivexNotifyIcon");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.ShowBubble(string htmlContent, string link, BubbleSkin skin, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowBubble|{htmlContent}|{link}|{skin}|{autoHideDelay}");

        this.ShowBubble(htmlContent, link, skin, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowBubble");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.ShowRssMessageBubble(string description, string title, string headline, string link, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowRssMessageBubble|{description}|{title}|{headline}|{link}|{autoHideDelay}|{messageId}");

        this.ShowRssMessageBubble(description, title, headline, link, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowRssMessageBubble");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.ShowInternalInfoBubble(string description, string title, string link, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowInternalInfoBubble|{description}|{title}|{link}|{autoHideDelay}|{messageId}");

        this.ShowInternalInfoBubble(description, title, link, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowInternalInfoBubble");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.ShowPartnerMessageBubble(string description, string title, string link, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowPartnerMessageBubble|{description}|{title}|{link}|{autoHideDelay}|{messageId}");

        this.ShowPartnerMessageBubble(description, title, link, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowPartnerMessageBubble");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.ShowEKontrolBubble(IEKontrolBubbleParams bubbleParams, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowEKontrolBubble|{bubbleParams}|{autoHideDelay}|{messageId}");

        this.ShowEKontrolBubble(bubbleParams, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowEKontrolBubble");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// The parameter object is never null on this path, so it always adds a new document rather
    /// than reopening stored ones.
    /// </summary>
    void IBubbleComponent.ShowEKontrolBubbleXml(string xml, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowEKontrolBubbleXml|{xml}|{autoHideDelay}|{messageId}");

        var bubbleParams = new EKontrolBubbleParams();
        bubbleParams.FillFromXml(xml);

        this.ShowEKontrolBubble(bubbleParams, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowEKontrolBubbleXml");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.ShowBubbleWindow(int autoHideDelay)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowBubbleWindow|{autoHideDelay}");

        this.ShowBubbleWindow(autoHideDelay);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowBubbleWindow");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// Returns fresh parameters for the caller to fill and pass to ShowEKontrolBubble.
    /// </summary>
    IEKontrolBubbleParams IBubbleComponent.CreateEmptyEKontrolBubbleParams()
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+CreateEmptyEKontrolBubbleParams");

        var evidenceParams = new EKontrolBubbleParams();

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-CreateEmptyEKontrolBubbleParams");
        return evidenceParams;
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// Returns fresh parameters for the caller to fill and pass to ShowClickBoxBubble.
    /// </summary>
    IClickBoxBubbleParams IBubbleComponent.CreateEmptyClickBoxBubbleParams()
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+CreateEmptyClickBoxBubbleParams");

        var emptyCbparams = new ClickBoxBubbleParams();

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-CreateEmptyClickBoxBubbleParams");
        return emptyCbparams;
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.ShowClickBoxBubble(IClickBoxBubbleParams bubbleParams, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowClickBoxBubble|{bubbleParams}|{autoHideDelay}|{messageId}");

        this.ShowClickBoxBubble(bubbleParams, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowClickBoxBubble");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// The parameter object is never null on this path, so it always adds a new document rather
    /// than reopening stored ones.
    /// </summary>
    void IBubbleComponent.ShowClickBoxBubbleXml(string xml, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowClickBoxBubbleXml|{xml}|{autoHideDelay}|{messageId}");

        var cbParams = new ClickBoxBubbleParams();
        cbParams.FillFromXml(xml);

        this.ShowClickBoxBubble(cbParams, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowClickBoxBubbleXml");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    void IBubbleComponent.ShowValvivexNewsMessageBubble(string description, string title, string headline, string link, ValvivexNewsColor color, int autoHideDelay, string messageId)
    {
      ResetLastError();
      try
      {
        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|+ShowValvivexNewsMessageBubble|{description}|{title}|{headline}|{link}|{color}|{autoHideDelay}|{messageId}");

        this.ShowValvivexNewsMessageBubble(description, title, headline, link, color, autoHideDelay, messageId);

        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{ DateTime.Now:o}|-ShowValvivexNewsMessageBubble");
      }
      catch (Exception ex)
      {
        ProcessException(0, ex);
        throw;
      }
    }

    /// <summary>
    /// Clears only the calling thread's slot, since the field is thread-static.
    /// </summary>
    private void ResetLastError()
    {
      _lastException = null;
    }

    /// <summary>
    /// Records the exception for GetLastException on this thread, traces it, and shows it when
    /// AutoShowExceptions is true; every call shown passes 0 as the owner handle.
    /// </summary>
    private void ProcessException(int dlgOwnerHandle, Exception ex)
    {
      _lastException = ex;

      Trace.WriteLine(ex);

      if (((IBubbleComponent)this).AutoShowExceptions)
      {
        ResolveException(dlgOwnerHandle, ex);
      }
    }

    /// <summary>
    /// Called before each error dialog on the caller's thread; SetCompatibleTextRenderingDefault
    /// throws once windows exist, and that case is ignored.
    /// </summary>
    private void ApplyVisualSettings()
    {
      Application.EnableVisualStyles();

      try
      {
        Application.SetCompatibleTextRenderingDefault(false);
      }
      catch (InvalidOperationException)
      {
        // in some cases calling here directly produces "Application.SetCompatibleTextRenderingDefault must be called before the first IWin32Window object is created in the application."
        // in this case, there are objects already created and the call will throw an exception
      }
    }

    /// <summary>
    /// Runs on the calling thread, not the bubble UI thread; the integer handle becomes the
    /// dialog's owner window.
    /// </summary>
    private void ResolveException(int dlgOwnerHandle, Exception ex)
    {
      ApplyVisualSettings();
      BaseFormTemplate<BubbleGuiParams>.ShowError(UIHelper.WindowFromHandle(new IntPtr(dlgOwnerHandle)), ex);
    }

    #endregion
  }
}
