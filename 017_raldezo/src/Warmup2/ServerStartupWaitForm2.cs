/*
 * Shows a Windows Forms window that hosts a WPF control and reports progress while a server's
 * services start, and lets the user cancel or, for a local server, restart those services. The
 * form's 500 ms timer drives ServerStartupWaitFormModel. The hosted control's own one-second timer
 * pulls the progress value, maximum, label text and restart command from that model. The model
 * derives these from an IProgressModel message and gets its close and timer callbacks through
 * Init, which the form calls in its constructor. RestartCommand is shown only for a local server
 * after 30 seconds. ServicesStartupInfoCgmserverRetriever fetches service status from the server's
 * warmup endpoint and probes the server over HTTPS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using valvivex.lib;
using valvivex.lib.cgmserver;
using raldezo.Startup;
using WinForms = System.Windows.Forms;

namespace raldezo.Warmup2
{
   public class ServerStartupWaitForm2 : WinForms.Form
   {
      /// <summary>
      /// Shared by every instance. When false, a new form starts minimized and off the taskbar
      /// until showNormalTimer restores it; MakeFormVisible sets it back to true.
      /// </summary>
      private static bool isShown = true;

      /// <summary>
      /// The third argument "1" makes the switch enabled by default, so tracing is on unless
      /// configuration turns it off. The model's switch uses the same name, so one setting controls
      /// both.
      /// </summary>
      private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ServerStartupWaitForm2).Name.ToLowerInvariant(),
         "Protokoluje rozhranni " + typeof(ServerStartupWaitForm2), "1");

      private ServerStartupWaitFormModel model;
      private WinForms.Button cancelButton;
      private System.ComponentModel.IContainer components;
      private WinForms.Integration.ElementHost elementHost1;
      private ServerStartupWaitForm2Control serverStartupWaitFormControl1;
      private WinForms.TreeView servicesList;
      private WinForms.Timer showNormalTimer;
      private WinForms.Timer timer;

      public ServerStartupWaitForm2(ServerStartupWaitFormModel model)
      {
         Trace.WriteLineIf(ssIntf.Enabled,
            $"[{ssIntf.DisplayName}]|+AisBackupCancel|{DateTime.Now:o}|{model}");
         this.model = model;

         // The form's icon comes from resources here and is then replaced below by the product
         // icon.
         this.InitializeComponent();
         if (!isShown)
         {
            this.ShowInTaskbar = false;
            this.WindowState = WinForms.FormWindowState.Minimized;
            this.showNormalTimer.Enabled = true;
         }

         this.Icon = ProductIconResolver.GetIcon(model.Product);
         // Forcing the handle now lets InvokeRequired and BeginInvoke work before the form is
         // first shown.
         this.CreateHandle();
         // These callbacks let the model close the form and toggle its timer without holding a
         // reference to the form. The model's close and timer handlers use them, so Init must run
         // before the timer is enabled.
         this.model.Init(() => this.Close(),
            () => this.timer.Enabled = true,
            () => this.timer.Enabled = false);

         // The DataContext must be set before the control's own timer ticks, because its handlers
         // do nothing while the context is not a ServerStartupWaitFormModel.
         this.serverStartupWaitFormControl1.DataContext = this.model;
         this.timer.Enabled = true;
         Trace.WriteLineIf(ssIntf.Enabled,
            $"[{ssIntf.DisplayName}]|-AisBackupCancel|{DateTime.Now:o}|{model}");
      }

      public string LastResult => this.model.LastResult;

      private void MakeFormVisible()
      {
         // The model's CanClose is always false, so this branch always restores the window and
         // puts it back on the taskbar.
         if (!this.model.CanClose)
         {
            this.WindowState = WinForms.FormWindowState.Normal;
            this.ShowInTaskbar = true;
            ServerStartupWaitForm2.isShown = true;
         }
      }

      private void ServerStartupWaitForm_FormClosing(object sender, WinForms.FormClosingEventArgs e)
      {
         this.model.ServerStartupWaitForm_FormClosing(sender, e);
      }

      private void ServerStartupWaitForm_Load(object sender, EventArgs e)
      {
         this.model.ServerStartupWaitForm_Load();
      }

      private void showNormalTimer_Tick(object sender, EventArgs e)
      {
         Trace.WriteLineIf(ssIntf.Enabled,
            $"[{ssIntf.DisplayName}]|+showNormalTimer_Tick|{DateTime.Now:o}|{sender}");
         // Stopping first makes this a one-shot delay: the window is restored once, 2000 ms after
         // construction.
         this.showNormalTimer.Stop();

         // A WinForms timer ticks on the UI thread, so the direct call is the normal path and
         // BeginInvoke only covers other callers.
         if (this.InvokeRequired)
            this.BeginInvoke(new Action(MakeFormVisible));
         else
         {
            this.MakeFormVisible();
         }
      }

      private void timer_Tick(object sender, EventArgs e)
      {
         this.model.timer_Tick();
      }

      protected override void Dispose(bool disposing)
      {
         // Both timers were created with this container, so disposing it also stops and releases
         // them.
         if (disposing && this.components != null)
         {
            this.components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// Sets up a cancel button wired as the form's CancelButton, so Escape triggers its Cancel
      /// result. It also adds a zero-height services tree, a docked ElementHost that fills the
      /// client area with the WPF control, a 500 ms update timer and a 2000 ms show-normal timer,
      /// then hooks FormClosing and Load to the model.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources =
            new System.ComponentModel.ComponentResourceManager(typeof(ServerStartupWaitForm2));
         this.cancelButton = new WinForms.Button();
         this.timer = new WinForms.Timer(this.components);
         this.servicesList = new WinForms.TreeView();
         this.elementHost1 = new WinForms.Integration.ElementHost();
         this.serverStartupWaitFormControl1 = new ServerStartupWaitForm2Control();
         this.showNormalTimer = new WinForms.Timer(this.components);
         this.SuspendLayout();
         // 
         // cancelButton
         // 
         this.cancelButton.Anchor = WinForms.AnchorStyles.Bottom;
         this.cancelButton.DialogResult = WinForms.DialogResult.Cancel;
         this.cancelButton.Location = new System.Drawing.Point(181, 94);
         this.cancelButton.Margin = new WinForms.Padding(4);
         this.cancelButton.Name = "cancelButton";
         this.cancelButton.Size = new System.Drawing.Size(165, 44);
         this.cancelButton.TabIndex = 0;
         this.cancelButton.Text = "&Přerušit";
         this.cancelButton.UseVisualStyleBackColor = true;
         // 
         // timer
         // 
         this.timer.Interval = 500;
         this.timer.Tick += new EventHandler(this.timer_Tick);
         // 
         // servicesList
         // 
         this.servicesList.Anchor = ((WinForms.AnchorStyles)
            ((((WinForms.AnchorStyles.Top | WinForms.AnchorStyles.Bottom)
               | WinForms.AnchorStyles.Left)
              | WinForms.AnchorStyles.Right)));
         this.servicesList.BackColor = System.Drawing.SystemColors.Control;
         this.servicesList.BorderStyle = WinForms.BorderStyle.None;
         this.servicesList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F,
            System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
         this.servicesList.HideSelection = false;
         this.servicesList.Indent = 18;
         this.servicesList.ItemHeight = 30;
         this.servicesList.Location = new System.Drawing.Point(16, 121);
         this.servicesList.Margin = new WinForms.Padding(4);
         this.servicesList.Name = "servicesList";
         this.servicesList.ShowLines = false;
         this.servicesList.Size = new System.Drawing.Size(550, 0);
         this.servicesList.TabIndex = 5;
         // 
         // elementHost1
         // 
         this.elementHost1.Dock = WinForms.DockStyle.Fill;
         this.elementHost1.Location = new System.Drawing.Point(0, 0);
         this.elementHost1.Margin = new WinForms.Padding(4);
         this.elementHost1.Name = "elementHost1";
         this.elementHost1.Size = new System.Drawing.Size(582, 153);
         this.elementHost1.TabIndex = 6;
         this.elementHost1.Text = "elementHost1";
         this.elementHost1.Child = this.serverStartupWaitFormControl1;
         // 
         // showNormalTimer
         // 
         this.showNormalTimer.Interval = 2000;
         this.showNormalTimer.Tick += new EventHandler(this.showNormalTimer_Tick);
         // 
         // ServerStartupWaitForm2
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
         this.AutoScaleMode = WinForms.AutoScaleMode.Font;
         this.CancelButton = this.cancelButton;
         this.ClientSize = new System.Drawing.Size(582, 153);
         this.Controls.Add(this.elementHost1);
         this.Controls.Add(this.servicesList);
         this.Controls.Add(this.cancelButton);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.Margin = new WinForms.Padding(4);
         this.Name = "ServerStartupWaitForm2";
         this.ShowIcon = false;
         this.StartPosition = WinForms.FormStartPosition.CenterScreen;
         this.Text = "Průběh aktivace serveru";
         this.FormClosing +=
            new WinForms.FormClosingEventHandler(this.ServerStartupWaitForm_FormClosing);
         this.Load += new EventHandler(this.ServerStartupWaitForm_Load);
         this.ResumeLayout(false);
      }
   }

   /// <summary>
   /// Interaction logic for ServerStartupWaitForm2Control.xaml
   /// </summary>
   public partial class ServerStartupWaitForm2Control : UserControl
   {
      public ServerStartupWaitForm2Control()
      {
         this.InitializeComponent();
      }

      private void Button_Click(object sender, RoutedEventArgs e)
      {
         // The model is read from the DataContext at click time, so a click before the form sets
         // it does nothing.
         var model = this.DataContext as ServerStartupWaitFormModel;
         model?.CancelButtonClick();
      }

      private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
      {
         try
         {
            var model = this.DataContext as ServerStartupWaitFormModel;
            if (model != null)
            {
               // A hyperlink raises this event from a content element rather than a
               // FrameworkElement, so both base types are tried for the item's DataContext.
               var frameworkElement = e.Source as FrameworkElement;
               object itemDataContext = null;
               if (frameworkElement == null)
                 itemDataContext = (e.Source as FrameworkContentElement).DataContext;
               else
                  itemDataContext = frameworkElement.DataContext;

               model.RequestNavigate(e.Uri, itemDataContext);
            }
         }
         catch (Exception exception)
         {
            // Any exception is routed to FailException instead of propagating into the WPF event
            // system. That includes a source of neither type, which fails on the null cast result.
            ValvivexContainer.FailException(exception, nameof(this.Hyperlink_RequestNavigate),
               new StackTrace(true));
         }
      }

      private void Timer_Tick(object sender, EventArgs e)
      {
         var model = this.DataContext as ServerStartupWaitFormModel;
         if (model != null)
         {
            // Polls the model once per second instead of relying on property-change notifications
            // for these values.
            this.progresBar.Value = model.ProgressBarValue;
            this.progresBar.Maximum = model.ProgressBarMaximum;
            this.progresLabel.Text = model.ProgressBarText;
            // Reassigned on every tick, even though the model returns the same command instance
            // each time.
            this.bRestart.Command = model.Restart;
         }
      }

      private void UserControl_Initialized(object sender, EventArgs e)
      {
         // The timer starts right away, so the first update comes about one second after
         // initialization. Loaded and Unloaded then restart and stop it as the control enters and
         // leaves the visual tree.
         var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.0) };
         timer.Tick += this.Timer_Tick;
         timer.Start();
         this.Loaded += (s, a) => timer.Start();
         this.Unloaded += (s, a) => timer.Stop();
      }
   }

   internal class ServicesStartupInfoCgmserverRetriever : IServicesStartupInfoRetriever
   {
      private readonly ICgmserverInvokerCore core;
      /// <summary>
      /// Window handle passed through to every invoker call made by this retriever.
      /// </summary>
      private readonly int hwnd;

      private static BooleanSwitch ssIntf = new BooleanSwitch(
         typeof(ServicesStartupInfoCgmserverRetriever).Name.ToLowerInvariant(),
         "Protokoluje rozhranni " + typeof(ServicesStartupInfoCgmserverRetriever),
         "1");

      public ServicesStartupInfoCgmserverRetriever(ICgmserverInvokerCore core, int hwnd)
      {
         this.core = core;
         this.hwnd = hwnd;
      }

      public IStartupMessage RetrieveMessage()
      {
         // A new container and invoker are created on each call, so no connection state is kept
         // between polls.
         ICgmserverInvoker invoker = new ValvivexContainer()
            .Resolve<ICgmserverInvokerFactory>()
            .CreateCgmserverInvoker(0, this.core);
         // The request body is an empty JSON object, "{}".
         var request = new global::Newtonsoft.Json.Linq.JObject().ToString();
         // The response must be a JSON object; any other JSON shape or invalid text makes Parse
         // throw to the caller.
         dynamic dynamicResult = global::Newtonsoft.Json.Linq.JObject.Parse(invoker.Invoke(
            this.hwnd, "/servercore/warmup/", "waitservicesstatus",
            request));

         // Written unconditionally, not gated by the switch, so every poll dumps the full indented
         // response.
         Trace.WriteLine((string)dynamicResult.ToString(Newtonsoft.Json.Formatting.Indented));

         return new StartupMessageAdaptor(dynamicResult);
      }

      public bool IsAlive()
      {
         var url = $"https://{this.core.ServerName}:{this.core.ServerPort}/";
         Trace.WriteLineIf(ssIntf.Enabled,
            $"[{ssIntf.DisplayName}]|+IsAlive|{DateTime.Now:o}|{url}");

         bool alive = false;
         try
         {
            var request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;

            request.ContentType = "application/xml; charset=utf-8";
            request.Method = "GET";
            // The whole body is read and discarded; only a completed response counts.
            // HttpWebRequest throws WebException for error statuses, so a 503 lands in the catch
            // and yields false.
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var s = new System.IO.MemoryStream())
               stream.CopyTo(s);

            alive = true;
         }
         catch (Exception e)
         {
            Trace.WriteLineIf(ssIntf.Enabled,
               $"[{ssIntf.DisplayName}]|{DateTime.Now:o}|isAlive request selhal|{e.GetType().Name}|{e.Message}");
         }
         Trace.WriteLineIf(ssIntf.Enabled,
            $"[{ssIntf.DisplayName}]|{DateTime.Now:o}|-IsAlive|{alive}");

         return alive;
      }
   }
}
namespace raldezo.Warmup2
{
   internal class RestartCommand : ICommand
   {
      private const string SERVER_ONLY_HOST = "localhost";
      private const string SERVER_ONLY_IP = "127.0.0.1";
      private const int TIMEOUT = 30; // seconds

      private readonly IValvivexContainer container;
      private readonly ICgmserverInvokerCore3 core;
      private readonly DateTime formLoaded;

      public RestartCommand(IValvivexContainer container, ICgmserverInvokerCore core)
      {
         this.container = container;
         this.formLoaded = DateTime.Now;
         // Cores that lack the extended interface are wrapped, so the rest of the class can rely
         // on AisType and the other extended members.
         if (core is ICgmserverInvokerCore3)
            this.core = (ICgmserverInvokerCore3)core;
         else
            this.core = new CgmserverInvokerCore3Adaptor(core);
      }

      public event EventHandler CanExecuteChanged;

      public static bool IsLocalhost(string serverName)
      {
         return SERVER_ONLY_HOST.Equals(serverName, StringComparison.InvariantCultureIgnoreCase)
            || SERVER_ONLY_IP.Equals(serverName, StringComparison.InvariantCultureIgnoreCase);
      }

      public bool CanExecute(object parameter)
      {
         return true;
      }

      /// <summary>
      /// Exceptions are logged and swallowed, so a failed restart never escapes into the WPF
      /// command binding.
      /// </summary>
      public void Execute(object parameter)
      {
         try
         {
            this.RestartServices(null);
         }
         catch (Exception e)
         {
            ValvivexContainer.LogException(e, "Restart services", new StackTrace(true));
         }
      }

      /// <summary>
      /// True only for a local server once more than 30 seconds have passed since this command was
      /// constructed. The model builds it in its constructor, so for example a check at 31 s
      /// returns true and one at 29 s returns false.
      /// </summary>
      public bool IsButtonVisible()
      {
         return IsLocalhost(this.core.ServerName)
            && !default(DateTime).Equals(this.formLoaded)
            && DateTime.Now.Subtract(this.formLoaded).TotalSeconds > TIMEOUT;
      }

      /// <summary>
      /// Called with a null owner, so the message boxes are not parented to the wait form.
      /// </summary>
      private void RestartServices(WinForms.IWin32Window owner)
      {
         var servicesRestarter =
            new ServicesRestarter(this.container.Resolve<ICgmserverInvokerFactory>(), this.core);
         var restartBaseLevel = 0;
         Trace.WriteLineIf(ssIntf.Enabled,
            $"[{ssIntf.DisplayName}]|+RestartServices|{DateTime.Now:o}|{restartBaseLevel}");

         var exitSuccessfull = false;
         bool? restartWasSuccessfull = null;
         Exception restartException = null;
         try
         {
            restartWasSuccessfull = servicesRestarter.RestartServices(restartBaseLevel);
         }
         catch (Exception e)
         {
            restartException = e;
         }

         // Three outcomes: true shows a success box with the core's AisType as caption, a thrown
         // exception shows its message, and a false result shows a generic failure.
         if (restartWasSuccessfull.HasValue && restartWasSuccessfull.Value
            && restartException == null)
         {
            WinForms.MessageBox.Show(owner, "Služby byly úspěšně restartovány.", this.core.AisType, WinForms.MessageBoxButtons.OK);
         }
         else if (restartException != null)
         {
            WinForms.MessageBox.Show(owner, restartException.Message, "Contoso Health",
               WinForms.MessageBoxButtons.OK, WinForms.MessageBoxIcon.Hand);
         }
         else
         {
            WinForms.MessageBox.Show(owner, "Restart Služeb selhal.", "Contoso Health",
               WinForms.MessageBoxButtons.OK, WinForms.MessageBoxIcon.Hand);
         }

         Trace.WriteLineIf(ssIntf.Enabled,
            $"[{ssIntf.DisplayName}]|-RestartServices|{DateTime.Now:o}|{restartBaseLevel}|{exitSuccessfull}");
      }

      private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(RestartCommand).Name.ToLowerInvariant(),
         "Protokoluje rozhranni " + typeof(RestartCommand), "1");

      private class CgmserverInvokerCore3Adaptor : ICgmserverInvokerCore3
      {
         private readonly ICgmserverInvokerCore inner;

         public CgmserverInvokerCore3Adaptor(ICgmserverInvokerCore inner)
         {
            this.inner = inner;
         }

         public string AisAuthUserId => this.inner.AisAuthUserId;

         public Guid AisDbId => this.inner.AisDbId;

         /// <summary>
         /// Read by reflection from the wrapped object's runtime type. This throws when that type
         /// has no public AisType property or the property returns null; AisUrl below works the
         /// same way.
         /// </summary>
         public string AisType => this.inner.GetType().GetProperty("AisType").GetValue(this.inner).ToString();

         public string AisUrl => this.inner.GetType().GetProperty("AisUrl").GetValue(this.inner).ToString();

         public int AisUserId => this.inner.AisUserId;

         public string ClientId => this.inner.ClientId;

         public string ClientVer => this.inner.ClientVer;

         public string CompName => this.inner.CompName;

         public string ContentType => "application/json; charset=utf-8";

         public string G2ExtendedInfo => this.inner.G2ExtendedInfo;

         /// <summary>
         /// A new empty dictionary is returned on each read, so entries added by a caller are not
         /// kept.
         /// </summary>
         public IDictionary<string, string> Headers => new Dictionary<string, string>();

         public string ResponseAccept => "application/json";

         public string ServerName => this.inner.ServerName;

         public string ServerPort => this.inner.ServerPort;
      }
   }

   /// <summary>
   /// Represents the form for viewing warmup services console outputs.
   /// </summary>
   public class ServerStartupWaitFormModel : INotifyPropertyChanged
   {
      private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ServerStartupWaitForm2).Name.ToLowerInvariant(),
         "Protokoluje rozhranni " + typeof(ServerStartupWaitForm2), "1");

      private readonly RestartCommand restartCommand;

      /// <summary>
      /// Action to force form closure.
      /// </summary>
      private Action close;

      /// <summary>
      /// Action to disable form update timer.
      /// </summary>
      private Action disableTimer;

      /// <summary>
      /// Action to enable form update timer.
      /// </summary>
      private Action enableTimer;

      private bool isClosing;

      /// <summary>
      /// GUI model with dynamic split screen items
      /// </summary>
      private IProgressModel model;

      /// <summary>
      /// The progress model is the only source of the message data used by ProgressBarText and
      /// ProgressBarValue.
      /// </summary>
      public ServerStartupWaitFormModel(IProgressModel model,
         System.Threading.Tasks.Task<WarmupResult> warmupTask, IValvivexContainer container,
         ICgmserverInvokerCore core)
      {
         this.model = model;
         this.restartCommand = new RestartCommand(container, core);
      }

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      public static bool IsIgnored => false;

      /// <summary>
      /// Returns cancel button label based on whether warmup process has been forcefully exited.
      /// </summary>
      public string CancelButtonText => this.shouldGiveUp ? "_Ignorovat" : "_Přerušit";

      public bool CanClose => false;

      /// <summary>
      /// Returns split screen item array.
      /// </summary>
      public Startup.Item[] Items
      {
         get {
            var items = new List<Startup.Item>();

            return items.ToArray();
         }
      }

      public string LastResult => string.Empty;

      /// <summary>
      /// Returns the product name.
      /// </summary>
      public string Product => ProductIconResolver.GenerateProductName(null);

      /// <summary>
      /// Returns the value of upper limit of progress bar.
      /// </summary>
      public int ProgressBarMaximum => 10;

      /// <summary>
      /// Returns the value of progress bar label.
      /// </summary>
      public string ProgressBarText
      {
         get {
            string message = "Čekáme na start webového serveru...";
            // Falls back to the waiting text until the progress model has a message that carries
            // service statuses.
            if (this.model.Message != null && this.model.Message.ServiceStatuses != null)
               message = this.BuildMessage(this.model.Message.ServiceStatuses);

            return message;
         }
      }

      /// <summary>
      /// Returns the current value of progress bar.
      /// </summary>
      public int ProgressBarValue
      {
         get {
            var value = 0;
            if (this.model.Message != null)
            {
               // Counts started services against a fixed maximum of 10, with no clamping here. For
               // example, 3 unstarted gives 7, and 12 unstarted gives -2.
               value = this.ProgressBarMaximum - this.model.Message.UnstartedServiceCount;
               // Reading this value has a side effect: once no services remain unstarted, it marks
               // startup ignored and closes the form. The control's one-second poll is what
               // triggers the close.
               if (this.model.Message.UnstartedServiceCount <= 0)
                  this.CancelButtonClick();
            }

            return value;
         }
      }

      public ICommand Restart => this.restartCommand;

      public Visibility RestartVisibility
      {
         get {
            return this.restartCommand.IsButtonVisible() ? Visibility.Visible : Visibility.Collapsed;
         }
      }

      /// <summary>
      /// Returns true if the business logic was forcefully exited.
      /// </summary>
      private bool shouldGiveUp
      {
         get {
            return true;
         }
      }

      /// <summary>
      /// Initialize actions and form.
      /// </summary>
      /// <param name="close"></param>
      /// <param name="enableTimer"></param>
      /// <param name="disableTimer"></param>
      public void Init(Action close, Action enableTimer, Action disableTimer)
      {
         this.enableTimer = enableTimer;
         this.disableTimer = disableTimer;
         this.close = close;
      }

      public void ServerStartupWaitForm_FormClosing(object sender, WinForms.FormClosingEventArgs e)
      {
         ServerInitProgressModel.SetIgnored();
         this.isClosing = true;
      }

      public void ServerStartupWaitForm_Load()
      {
      }

      public void timer_Tick()
      {
         // The notification is raised only once the button should be visible, so bindings keep the
         // initial Collapsed value for the first 30 seconds.
         if (this.PropertyChanged != null && this.restartCommand.IsButtonVisible())
            this.PropertyChanged(this,
               new PropertyChangedEventArgs(nameof(this.RestartVisibility)));
         // CanClose is always false, so the tick never closes the form itself.
         if (this.CanClose)
            this.close();
      }

      internal void CancelButtonClick()
      {
         // shouldGiveUp is always true, so this marks startup ignored and then closes. Closing
         // raises FormClosing, which calls SetIgnored a second time.
         if (this.shouldGiveUp)
            ServerInitProgressModel.SetIgnored();

         this.close();
      }

      internal void RequestNavigate(Uri requestedUri, object itemDataContext)
      {
         var item = itemDataContext as Item;
         // An item that carries an exception is reported instead of navigated, and the link target
         // is not opened.
         if (item?.Exception != null)
         {
            ValvivexContainer.FailException(item.Exception, "warmupSubscription", new StackTrace(true));

            return;
         }

         if (!string.IsNullOrWhiteSpace(requestedUri.AbsoluteUri))
            Process.Start(requestedUri.AbsoluteUri);
      }

      private string BuildMessage(IServiceStatus[] serviceStatuses)
      {
         // A service counts as failed when its StartWin32Error is nonzero. For example, with Alpha
         // at 0 and Beta nonzero, only Beta is named. An empty array or all-zero errors yields the
         // waiting text.
         var errorServices = serviceStatuses.Where(s => s.StartWin32Error != 0).ToArray();
         var activeServices = serviceStatuses.Where(s => "Running".Equals(s.Status)).ToArray();

         return errorServices.Length > 0
            ? $"Nedaří se spustit {string.Join(", ", errorServices.Select(s => s.ServiceName))}"
            : $"Čekáme na spuštění web serveru";
      }
   }
}
