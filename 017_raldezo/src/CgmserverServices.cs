/*
 * Shows a wait dialog while server services start, and reports their status as a string.
 * WaitServicesStatus first asks for an initial status through a DCOM or a direct invoker. It
 * builds a services monitor when that result does not pass TestFuncResult, and a warmup progress
 * model when background init is still running and warmup is enabled. If either model exists and
 * the form model cannot close yet, a modal form is shown and its last result is returned;
 * otherwise the first status string is returned. IsWarmupEnabled combines an app setting with an
 * installed product name read through MSI.
 */
namespace raldezo
{
  using System;
  using System.Linq;
  using System.Text;
  using System.Diagnostics;
  using System.Windows.Forms;
  using valvivex.lib;
  using raldezo.Startup;
  using raldezo.DCOM;
  using System.Configuration;
  using raldezo.Warmup2;

  /// <summary>
  /// ComMsmHandle must be set before WaitServicesStatus for the DCOM invoker to be used; while it
  /// is null or Missing.Value, a direct invoker is created instead.
  /// </summary>
  public class CgmserverServices : ICgmserverServices
  {
    [System.Runtime.InteropServices.DllImport("msi")]
    static extern int MsiGetProductInfo(string szProduct, string szProperty, System.Text.StringBuilder lpValueBuf,
      ref int pcchValueBuf);

    /// <summary>
    /// -1 is treated as "no deadline": WaitServicesStatus turns it into DateTime.MaxValue instead
    /// of adding it to the current time.
    /// </summary>
    public const int DEFAULT_STARTUP_TIMEOUT_MILISECONDS = -1;//Timeout.Infinite;

    /// <summary>
    /// Trace switch named after the lowercased class name, on by default ("1"); every entry and
    /// exit trace in this class depends on it.
    /// </summary>
    private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(CgmserverServices).Name.ToLowerInvariant(), String.Concat("Protokoluje rozhranni ", typeof(CgmserverServices).ToString()), "1");

    /// <summary>
    /// Same name with a "Verbose" suffix, off by default ("0"); it only gates the stack trace
    /// dumped on entry to the one-argument WaitServicesStatus.
    /// </summary>
    private static BooleanSwitch ssIntfVerbose = new BooleanSwitch(String.Concat(typeof(CgmserverServices).Name.ToLowerInvariant(), "Verbose"), String.Concat("Protokoluje podrobně rozhranni ", typeof(CgmserverServices).ToString()), "0");

    private Object comMsmHandle = null;

    /// <summary>
    /// Optional; when null, the services status check always runs and no warmup progress model is
    /// ever built.
    /// </summary>
    private IServerInitProgress serverInitProgress;

    public CgmserverServices(IServerInitProgress serverInitProgress = null)
    {
      this.serverInitProgress = serverInitProgress;
    }

    public Object ComMsmHandle
    {
      get
      {
        Object tmp = this.comMsmHandle;

        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+getComMsmHandle|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), tmp));

        return tmp;
      }
      set
      {
        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-setComMsmHandle|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), value));

        this.comMsmHandle = value;
      }
    }

    #region ICgmserverServices Members

    public void Run()
    {
    }

    public String WaitServicesStatus(Int32 parentHwnd)
    {
      Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+WaitServicesStatus|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), parentHwnd));

      Trace.WriteLineIf(ssIntfVerbose.Enabled, new System.Diagnostics.StackTrace(true).ToString());

      String res = this.WaitServicesStatus(parentHwnd, DEFAULT_STARTUP_TIMEOUT_MILISECONDS);

      Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-WaitServicesStatus|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), parentHwnd, res));

      return res;
    }

    /// <summary>
    /// Example: miliseconds 5000 gives a deadline five seconds after the current UTC time, and that
    /// deadline is handed to RunningServicesMonitorModel. A value of -1 gives DateTime.MaxValue.
    /// </summary>
    public String WaitServicesStatus(Int32 parentHwnd, Int32 miliseconds)
    {
      Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+WaitServicesStatus|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), parentHwnd, miliseconds));

      String res = String.Empty;
      DateTime dt;

      if (miliseconds == DEFAULT_STARTUP_TIMEOUT_MILISECONDS)
      {
        dt = DateTime.MaxValue;
      }
      else
      {
        dt = DateTime.UtcNow.AddMilliseconds(miliseconds);
      }

      RunningServicesMonitorModel mon = null;
      String firstLoopRes = String.Empty;

      // The services check runs only without init progress, or when its AisType is exactly
      // "PCDOKTOR"; for any other AisType, mon stays null and only warmup can show the form.
      if ((serverInitProgress == null) || (serverInitProgress.AisType == "PCDOKTOR"))
      {
        IDorrilinSimpleFuncInvoker msm;

        // A handle equal to System.Reflection.Missing.Value counts as unset, the same as null.
        if ((this.comMsmHandle != null) && (!System.Reflection.Missing.Value.Equals(this.comMsmHandle)))
        {
          msm = new DcomDorrilinSimpleFuncInvoker(this.comMsmHandle);
        }
        else
        {
          try
          {
            msm = new DirectDorrilinSimpleFuncInvoker();
          }
          catch (Exception e)
          {
            // Failure to build the direct invoker is logged and then treated like an unimplemented
            // function, so the caller still gets a result instead of an exception.
            msm = null;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|Selhalo vytvoření DirectDorrilinSimpleFuncInvoker|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            valvivex.lib.ValvivexContainer.LogException(e, "Selhalo vytvoření DirectDorrilinSimpleFuncInvoker", new System.Diagnostics.StackTrace(true), null);
          }
        }

        object returnRecordSet = System.Reflection.Missing.Value;
        Boolean notImplemented = false;

        if (msm == null)
        {
          notImplemented = true;
        }
        else
        {
          try
          {
            firstLoopRes = msm.CallFunc("IValvivexServerSupport.GetServicesStatus", ref returnRecordSet);
          }
          catch (System.Reflection.TargetInvocationException ex)
          {
            // Only the cases matched below are absorbed, and each sets notImplemented: one exact
            // COM message text, COM error code -2147417848, and NotImplementedException. Any other
            // inner exception, including other COM exceptions, is rethrown by the bare throw,
            // which keeps the original stack.
            if (ex.InnerException is System.Runtime.InteropServices.COMException)
            {
              System.Runtime.InteropServices.COMException cEx = (ex.InnerException as System.Runtime.InteropServices.COMException);
              if ("<SYNTAX>LABEL^%APISERV".Equals(cEx.Message))
              {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|function GetServicesStatus NOT implemented on Cache|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                notImplemented = true;
              }
              else if (cEx.ErrorCode == -2147417848)
              {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|function GetServicesStatus FAILED because of RPC_E_DISCONNECTED|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                notImplemented = true;
              }
            }
            else
            {
              if (ex.InnerException is NotImplementedException)//v staré verzi COM serveru "VALVIVEX.Server.CacheParrot.DORRILIN.MSQLdp"
              {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|function GetServicesStatus NOT implemented on DCOM - old MSQLdp.dll|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                notImplemented = true;
              }
            }

            if (!notImplemented)
            {
              throw;
            }
          }
        }

        // The monitor is created only when the first call actually ran and its result does not
        // already pass TestFuncResult; a passing first result skips the dialog entirely.
        if (!notImplemented && !RunningServicesMonitorModel.TestFuncResult(firstLoopRes, ServerStartupWaitFormModel.IsIgnored))
        {
          mon = new RunningServicesMonitorModel(msm, dt, firstLoopRes);
        }
      }

      ServerInitProgressModel serverInitProgressModel = null;

      Boolean isWarmupEnabled = IsWarmupEnabled();
      // Warmup progress is shown only when init progress exists, background init is not complete,
      // the wait form is not globally ignored, and IsWarmupEnabled returns true.
      if ((serverInitProgress != null) && (!serverInitProgress.BackgroutInitComplete) && !ServerStartupWaitFormModel.IsIgnored && isWarmupEnabled)
      {
        serverInitProgressModel = new ServerInitProgressModel(serverInitProgress);
      }

      if (mon != null || serverInitProgressModel != null)
      {
        ServerStartupWaitFormModel fm = new ServerStartupWaitFormModel(mon, serverInitProgressModel);

        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|before DelayedShowDialog|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), new System.Diagnostics.StackTrace(true), mon, serverInitProgressModel));

        // The form model may already be closable, for example when both models report completion;
        // the dialog is then skipped, but LastResult is still read.
        if (!fm.CanClose)
        {
          ServerStartupWaitForm ssFrm = new ServerStartupWaitForm(fm);
          System.Diagnostics.Debug.Assert(Application.MessageLoop); // Use ShowDialog if running on the thread with message loop.

          // -1 means "no owner window". Otherwise NativeWindow.FromHandle returns null for handles
          // it does not wrap, so the raw handle is wrapped to give ShowDialog an owner.
          if (parentHwnd != -1)
          {
            System.Windows.Forms.NativeWindow nw = System.Windows.Forms.NativeWindow.FromHandle(new System.IntPtr(parentHwnd));
            ssFrm.ShowDialog((System.Windows.Forms.IWin32Window)nw ?? new AuthTest.WindowWrapper(new System.IntPtr(parentHwnd)));
          }
          else
          {
            ssFrm.ShowDialog();
          }

          ssFrm.Dispose();
        }

        // A null LastResult or firstLoopRes becomes an empty string, so callers never get null.
        res = fm.LastResult ?? String.Empty;
      }
      else
      {
        res = firstLoopRes ?? String.Empty;
      }

      Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-WaitServicesStatus|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), parentHwnd, miliseconds, res));

      return res;
    }

    /// <summary>
    /// Returns false when app setting "warmup" is exactly "0"; a missing setting (null) leaves
    /// warmup on.
    /// </summary>
    private static Boolean IsWarmupEnabled()
    {
      Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+IsWarmupEnabled|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

      var warmupCfg = ConfigurationManager.AppSettings["warmup"];
      var res = !"0".Equals(warmupCfg);
      if (res)
      {
        String productName;
        StringBuilder sb = new StringBuilder(4096);
        int outlen = sb.Capacity;
        int ret = 0;
        // On success (return 0), outlen is updated to the length of the value written, so setting
        // sb.Length to it trims the buffer. Any nonzero code is only traced and leaves warmup
        // enabled.
        ret = MsiGetProductInfo("{81F07A4F-A47E-4E0F-A75D-D24BD09BB2D8}", "InstalledProductName", sb, ref outlen);

        if (ret == 0)
        {
          sb.Length = outlen;
          productName = sb.ToString();
          Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|productname|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), productName));

          // A product name containing this substring turns warmup off regardless of the app
          // setting.
          if ((productName != null) && (productName.IndexOf("Armáda") != -1))
          {
            res = false;
          }
        }
        else
        {
          Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|MsiGetProductInfo selhal|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ret));
        }
      }

      Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-IsWarmupEnabled|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), res));

      return res;
    }
    #endregion
  }
}
