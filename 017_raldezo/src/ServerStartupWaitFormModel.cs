/*
 * Combines a running-services monitor and a server-initialization progress model, either of which
 * may be null, into one bindable model for a startup wait form. A property change from either
 * source is raised again under the same name, and CancelButtonText is raised with it, so a bound
 * view refreshes both the changed value and the button caption. Init must run before Load, any
 * tick, the cancel click or closing, because those invoke the delegates it stores. Each timer tick
 * drives the services monitor and closes the form once both sources report CanClose; closing stops
 * the timer, sets isClosing and disposes both sources.
 */
using raldezo.Startup;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using valvivex.lib;

namespace raldezo
{
    public class ServerStartupWaitFormModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Close delegate for the hosting form, stored by Init. timer_Tick invokes it once CanClose
        /// holds, and CancelButtonClick invokes it on every click.
        /// </summary>
        Action close;
        Action disableTimer;
        Action enableTimer;
        /// <summary>
        /// Set by the closing handler and passed to the services monitor on every later tick.
        /// </summary>
        bool isClosing = false;
        RunningServicesMonitorModel runningServicesMonitorModel;
        ServerInitProgressModel serverInitProgressModel;

        #region Trace
        /// <summary>
        /// Switch named after the lowercased form type name, with a default of "1", so the
        /// constructor trace lines are written unless configuration turns the switch off.
        /// </summary>
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ServerStartupWaitForm).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ServerStartupWaitForm).ToString(), "1");
        #endregion Trace

        public ServerStartupWaitFormModel(RunningServicesMonitorModel runningServicesMonitorModel, ServerInitProgressModel serverInitProgressModel)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+{1}|{2:o}|{3}|{4}", ssIntf.DisplayName, nameof(ServerStartupWaitFormModel), DateTime.Now, runningServicesMonitorModel, serverInitProgressModel));
            this.runningServicesMonitorModel = runningServicesMonitorModel;
            if (this.runningServicesMonitorModel != null)
            {
                // Raises the source's own property name and then CancelButtonText, because the
                // caption depends on shouldGiveUp, which reads the sources. These handlers are
                // never unsubscribed.
                this.runningServicesMonitorModel.PropertyChanged += (s, e) =>
                {
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(e.PropertyName));
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.CancelButtonText)));
                    }
                };
            }
            this.serverInitProgressModel = serverInitProgressModel;
            if (this.serverInitProgressModel != null)
            {
                this.serverInitProgressModel.PropertyChanged += (s, e) =>
                {
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(e.PropertyName));
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.CancelButtonText)));
                    }
                };
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-{1}|{2:o}|{3}|{4}", ssIntf.DisplayName, nameof(ServerStartupWaitFormModel), DateTime.Now, runningServicesMonitorModel, serverInitProgressModel));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static bool IsIgnored => ServerInitProgressModel.IsIgnored;

        /// <summary>
        /// True when the services monitor reports ShouldGiveUp, or whenever an init progress model
        /// is present. With both sources null it is false. Example: monitor null and progress model
        /// set gives true, so the button reads "_Ignorovat".
        /// </summary>
        bool shouldGiveUp
        {
            get
            {
                bool s = false;
                if (!s && runningServicesMonitorModel != null)
                {
                    s = runningServicesMonitorModel.ShouldGiveUp;
                }
                if (!s && serverInitProgressModel != null)
                {
                    s = true;
                }
                return s;
            }
        }

        public string CancelButtonText
        {
            get
            {
                string s;
                // The caption follows shouldGiveUp; the underscore marks the access key in each
                // label.
                if (this.shouldGiveUp)
                {
                    s = "_Ignorovat";
                }
                else
                {
                    s = "_Přerušit";
                }
                return s;
            }
        }

        /// <summary>
        /// A missing source counts as ready, so with both sources null the form closes on the first
        /// tick.
        /// </summary>
        public bool CanClose => (runningServicesMonitorModel == null || runningServicesMonitorModel.CanClose) && (serverInitProgressModel == null || serverInitProgressModel.CanClose);

        /// <summary>
        /// Builds a new array on every read, with monitor items first and then init progress items.
        /// It is empty when both sources are null.
        /// </summary>
        public Item[] Items
        {
            get
            {
                var a = new System.Collections.Generic.List<Item>();
                if (this.runningServicesMonitorModel != null)
                {
                    a.AddRange(this.runningServicesMonitorModel.Items);
                }
                if (this.serverInitProgressModel != null)
                {
                    a.AddRange(this.serverInitProgressModel.Items);
                }
                return a.ToArray();
            }
        }

        /// <summary>
        /// Only the services monitor supplies a result; without it the value is an empty string,
        /// never null.
        /// </summary>
        public string LastResult
        {
            get
            {
                string s;
                if (this.runningServicesMonitorModel != null)
                {
                    s = this.runningServicesMonitorModel.LastResult;
                }
                else
                {
                    s = string.Empty;
                }
                return s;
            }
        }

        public string Product
        {
            get
            {
                string s = null;
                if (this.serverInitProgressModel != null)
                {
                    s = this.serverInitProgressModel.AisType;
                }
                // s stays null when there is no init progress model, and ProductIconResolver
                // produces the name for that case.
                return ProductIconResolver.GenerateProductName(s);
            }
        }

        /// <summary>
        /// The timer delegates go to the monitor and the scheduler goes only to the init progress
        /// model. close must be set before the first tick or cancel click.
        /// </summary>
        public void Init(Action close, Action enableTimer, Action disableTimer, IScheduler scheduler)
        {
            this.enableTimer = enableTimer;
            this.disableTimer = disableTimer;
            if (this.runningServicesMonitorModel != null)
            {
                this.runningServicesMonitorModel.Init(enableTimer, disableTimer);
            }
            if (this.serverInitProgressModel != null)
            {
                this.serverInitProgressModel.Init(scheduler);
            }
            this.close = close;
        }

        public void ServerStartupWaitForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // The timer is stopped first so no tick runs against the sources being disposed below.
            disableTimer();
            this.isClosing = true;
            if (this.serverInitProgressModel != null)
            {
                this.serverInitProgressModel.Dispose();
            }
            if (this.runningServicesMonitorModel != null)
            {
                this.runningServicesMonitorModel.Dispose();
            }
        }

        /// <summary>
        /// Pushes each source's current state to the view, then starts the timer through the
        /// delegate stored by Init.
        /// </summary>
        public void ServerStartupWaitForm_Load()
        {
            if (this.runningServicesMonitorModel != null)
            {
                this.runningServicesMonitorModel.UpdateGui();
            }
            if (this.serverInitProgressModel != null)
            {
                this.serverInitProgressModel.UpdateGui();
            }
            enableTimer();
        }

        public void timer_Tick()
        {
            if (this.runningServicesMonitorModel != null)
            {
                // The shared ignore flag is passed along with isClosing, so the monitor sees both.
                this.runningServicesMonitorModel.timer_Tick(this.isClosing, ServerInitProgressModel.IsIgnored);
            }
            if (CanClose)
            {
                this.close();
            }
        }

        /// <summary>
        /// When giving up applies, this sets the shared ignore flag that IsIgnored and later ticks
        /// read, then closes. Otherwise it only closes.
        /// </summary>
        internal void CancelButtonClick()
        {
            if (this.shouldGiveUp)
            {
                ServerInitProgressModel.SetIgnored();
            }
            this.close();
        }

        internal void RequestNavigate(Uri requestedUri, object itemDataContext)
        {
            Item item =  itemDataContext as Item;
            // An item that carries an exception is reported through FailException with the current
            // stack trace, and the link is not opened.
            if(item!=null && item.Exception != null)
            {
                ValvivexContainer.FailException(item.Exception, "warmupSubscription", new StackTrace(true), null, null);
                return;
            }
            if(!String.IsNullOrWhiteSpace(requestedUri.AbsoluteUri))
            {
                Process.Start(requestedUri.AbsoluteUri);
            }
        }
    }
}
