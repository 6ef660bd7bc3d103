/*
 * Checks for module hotfixes, asks the user about them, and installs them for a client module
 * whose connection details come from an IHotfixUpdaterParent. UpdateModulesFromLocal is the only
 * public entry with an instance behind it: it builds a private HotfixUpdater that resolves an
 * update service from the container. It then gets a hotfix result from the service unless the
 * caller passed a cached one, filters it twice, and optionally shows a confirmation dialog.
 * Finally it runs the install on a background task while a modal wait form is shown. Empty results
 * (a CachedHotfixResult whose HotfixResult is null) mean nothing to install.
 */
using valvivex.update;
using System;


using System.ComponentModel;

using System.Configuration;

using System.Diagnostics;

using System.Linq;

using System.Threading.Tasks;

using System.Windows.Forms;

using System.Xml;

namespace raldezo {
  public class HotfixUpdater {

    /// <summary>
    /// Trace switch named after the lowercased class name with default value "1", so tracing is on
    /// unless configuration sets it otherwise; every method in the class logs through it.
    /// </summary>
    private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(raldezo.HotfixUpdater).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(raldezo.HotfixUpdater).ToString(), "1");

    /// <summary>
    /// Holds whichever service the constructor resolved; it may be the richer
    /// IServerModuleClientUpdate2, which updater2 exposes by casting.
    /// </summary>
    private valvivex.update.IServerModuleClientUpdate updater;


    /// <summary>
    /// Private, so instances exist only inside UpdateModulesFromLocal. Resolution of
    /// IServerModuleClientUpdate2 is tried first; any exception is logged and swallowed so the
    /// constructor can fall back to the base interface instead of failing.
    /// </summary>
    private HotfixUpdater(valvivex.lib.IValvivexContainer container) {

      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+Updater|{1}|{2}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), container));

      try {
        updater = container.Resolve<valvivex.update.IServerModuleClientUpdate2>();

      } catch (Exception ex) {
        Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|FAILED resolving updater2|{1}|{2}"


        ), ssIntf.DisplayName, DateTime.Now.ToString("o"), updater));
        Trace.WriteLine(ex.ToString());

        this.updater = null;
      }

      // Reached both when the first Resolve threw and when it returned null; the fallback Resolve
      // is not guarded, so its exceptions propagate to the caller.
      if (updater == null) {
        Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|IServerModuleClientUpdate2 NOT resolved zkusim IServerModuleClientUpdate|{1}|{2}"


        ), ssIntf.DisplayName, DateTime.Now.ToString("o"), updater));
        updater = container.Resolve<valvivex.update.IServerModuleClientUpdate>();
      }
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|-Updater|{1}|{2}|{3}"
      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), updater, updater2));
    }

    /// <summary>
    /// Yields null when only the base interface was resolved, so callers use a null check to choose
    /// between the newer and older code paths.
    /// </summary>
    private valvivex.update.IServerModuleClientUpdate2 updater2 {

      get {

        return updater as valvivex.update.IServerModuleClientUpdate2;
      }
    }


    /// <summary>
    /// Picks the strategy string passed to IsUpdateHotfixNeeded. Any non-blank DisableDowngrade
    /// setting other than exactly "0" switches to "ClientServerModule": "1" or "true" disable
    /// downgrade, while a missing value or "0" keeps "ClientServerModuleDownGrade". " 0" with
    /// spaces is not equal to "0", so it also disables.
    /// </summary>
    public static string GetUpgradeStrategyForModules() {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+GetUpgradeStrategyForModules|{1}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o")));
      var strategyForModules = "ClientServerModuleDownGrade";
      var strDisableDowngrade = ConfigurationManager.AppSettings["DisableDowngrade"];
      if (!string.IsNullOrWhiteSpace(strDisableDowngrade) && !("0").Equals(strDisableDowngrade)) {
        Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|Disabling downgrade|{1}|{2}"
          , ssIntf.DisplayName, DateTime.Now.ToString("o"), strDisableDowngrade));

        strategyForModules = "ClientServerModule";
      }

      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+GetUpgradeStrategyForModules|{1}|{2}"

      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), strategyForModules));
      return strategyForModules;
    }

    /// <summary>
    /// Returns true when there was nothing to install, or when an install was attempted; it returns
    /// false only when the dialog was shown and not answered Yes. A non-null hotfixresult skips the
    /// server query entirely, but it still passes through both filters.
    /// </summary>
    public static bool UpdateModulesFromLocal(
          IHotfixUpdaterParent parent
        , string[] hotfixes
        , CachedHotfixResult hotfixresult
        , int hwnd
        , System.Xml.XmlElement manifest
        , string uilevel
        , valvivex.lib.ValvivexContainer container) {

      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+UpdateModulesFromLocal|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), parent, string.Join(",", hotfixes), hotfixresult, hwnd, manifest == null ? "" : manifest.OuterXml, uilevel, container));

      bool result = true;

      var updateAuthHelper = new HotfixUpdater(container);

      if (hotfixresult == null) {

        // Only this path contacts the update service; network failures there come back as an empty
        // result rather than an exception.
        hotfixresult = updateAuthHelper.GetHotfixResult(hotfixes, manifest, container, parent);
      }

      // The order matters only for the null case: the Ecommunication filter passes a null result
      // through unchanged, and the DentistPlus filter then reads it.
      hotfixresult = FixHotfixResultBecauseOfEcommunication(hotfixresult);
      hotfixresult = FixHotfixResultBecauseOfDentistPlus(hotfixresult);

      // An empty result, either from the server or produced by a filter, skips the dialog and
      // install, leaving result at true.
      if (hotfixresult.HotfixResult != null) {

        var useform = true;

        // An unparsable or null uilevel leaves useform true. For example, "2" shows the dialog,
        // while "3" or higher installs without asking.
        int uiLevelResult = -1;
        if (int.TryParse(uilevel, out uiLevelResult)) {
          useform = uiLevelResult < 3;

        }


        if (useform) {

          UpdateInfoForm updateInfoForm = new UpdateInfoForm(hotfixresult.HotfixResult, raldezo.ProductIconResolver.GenerateProductName(parent.AisType));

          DialogResult modalResult;
          // A zero handle shows the dialog without an owner; otherwise the native window handle is
          // wrapped so it becomes the modal owner.
          if (hwnd == 0) {
            modalResult = updateInfoForm.ShowDialog();
          } else {
            var handleWrapper = new AuthTest.WindowWrapper(new IntPtr(hwnd));
            modalResult = updateInfoForm.ShowDialog(handleWrapper);
          }

          // Disposed before reading modalResult; the DialogResult value was already captured from
          // ShowDialog.
          updateInfoForm.Dispose();
          result = (modalResult == DialogResult.Yes);
        }

        if (result) {
          updateAuthHelper.PerformUpdate(hotfixresult, uilevel);
        }

      }
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|-UpdateModulesFromLocal|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}"
      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), parent, string.Join(",", hotfixes), hotfixresult, hwnd, manifest == null ? "" : manifest.OuterXml, uilevel, container, result));

      return result;
    }


    /// <summary>
    /// Turns the task's exception into a user message only for one exact shape: an
    /// AggregateException whose first inner exception is an ApplicationException wrapping a
    /// Win32Exception with native code 1223. Every other shape, and null, returns null so the
    /// caller falls through to generic failure reporting.
    /// </summary>
    private static string AnalyzeException(Exception resultEx) {
      string message = null;

      if (resultEx != null) {
        var agEx = resultEx as AggregateException;
        if (agEx != null) {

          var aplEx = agEx.InnerException as ApplicationException;
          if (aplEx != null) {

            var win32Ex = aplEx.InnerException as Win32Exception;

            if (win32Ex != null && win32Ex.NativeErrorCode == 1223) {


              message = "Administrátor odmítl instalaci aktualizace modulu.";
            }
          }
        }
      }

      return message;
    }


    /// <summary>
    /// Looks only at direct hotfixInfo children matching the fixed product code and name
    /// 'ebooking'. If the constant sorts after that entry's lastSaveDateString under
    /// string.CompareTo, the whole result is replaced by an empty one, dropping every hotfix and
    /// not just this entry. A missing attribute leaves the result untouched.
    /// </summary>
    private static CachedHotfixResult FixHotfixResultBecauseOfDentistPlus(CachedHotfixResult hotfixresult) {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+FixHotfixResultBecauseOfDentistPlus|{1}|{2}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixresult.HotfixResult != null));
      if (hotfixresult.HotfixResult != null) {

        var lastDateAttribute = hotfixresult.HotfixResult.SelectSingleNode("hotfixInfo[@productCode='{600362F4-875E-4F3C-80E4-134C8DEE4A4C}' and @name='ebooking']/@lastSaveDateString");
        if (lastDateAttribute != null) {
          var lastDateValue = lastDateAttribute.Value;
          Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|lastSaveDateString|{1}|{2}"


          ), ssIntf.DisplayName, DateTime.Now.ToString("o"), lastDateValue));
          if ("20201014135610".CompareTo(lastDateValue) > 0) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|ignoring this ebooking client package|{1}|{2}"


            ), ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixresult.HotfixResult));
            hotfixresult = new CachedHotfixResult(null);
          }
        }
      }
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|-FixHotfixResultBecauseOfDentistPlus|{1}|{2}|{3}"

      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixresult != null ? (hotfixresult.HotfixResult != null).ToString() : "", hotfixresult));
      return hotfixresult;
    }

    /// <summary>
    /// Works on a deep clone so the caller's XmlElement is never modified. Null input, or input
    /// with a null HotfixResult, is returned as is.
    /// </summary>
    private static CachedHotfixResult FixHotfixResultBecauseOfEcommunication(CachedHotfixResult hotfixresult) {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+FixHotfixResultBecauseOfEcommunication|{1}|{2}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixresult));

      CachedHotfixResult result;
      if (hotfixresult != null && hotfixresult.HotfixResult != null) {

        var hotfixResultElement = (XmlElement)hotfixresult.HotfixResult.CloneNode(true);

        // XPath 1.0 converts lastSaveDateString to a number for the < test, and normalize-space
        // tolerates padded names. The matches are copied with ToList first, so removing nodes does
        // not disturb the live node list being iterated.
        foreach (XmlElement hotfixInfo in hotfixResultElement.SelectNodes("//hotfixInfo[@lastSaveDateString<20160128000000 and normalize-space(@name)='ecommunication']").Cast<XmlElement>().ToList()) {

          Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|remove node|{1}|{2}"


          ), ssIntf.DisplayName, DateTime.Now.ToString("o"), hotfixInfo.OuterXml));
          hotfixInfo.ParentNode.RemoveChild(hotfixInfo);
        }

        // After removal, a result with no named hotfixInfo left anywhere is collapsed to an empty
        // CachedHotfixResult, so the caller treats it as "nothing to install".
        var nodes = hotfixResultElement.SelectNodes("//hotfixInfo[@name]");
        if (nodes == null || nodes.Count == 0) {

          Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|result = new CachedHotfixResult(null)|{1}|{2}"


          ), ssIntf.DisplayName, DateTime.Now.ToString("o"), nodes == null ? -1 : nodes.Count));
          result = new CachedHotfixResult(null);
        } else {

          Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|result = new CachedHotfixResult(hotfixResultElement)|{1}|{2}"


          ), ssIntf.DisplayName, DateTime.Now.ToString("o"), nodes == null ? -1 : nodes.Count));
          result = new CachedHotfixResult(hotfixResultElement);
        }

      } else {

        Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|hotfixresult is empty, bailing out|{1}"


        ), ssIntf.DisplayName, DateTime.Now.ToString("o")));
        result = hotfixresult;
      }
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|-FixHotfixResultBecauseOfEcommunication|{1}|{2}"

      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
      return result;
    }

    /// <summary>
    /// Dispatches on the resolved service: the IServerModuleClientUpdate2 path builds the web
    /// request separately, while the old path goes through ServerModuleClientUpdateWrapper in one
    /// call.
    /// </summary>
    private CachedHotfixResult GetHotfixResult(string[] hotfixes, System.Xml.XmlElement manifest, valvivex.lib.IValvivexContainer container, IHotfixUpdaterParent parent) {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+GetHotfixResult|{1}|{2}|{3}|{4}|{5}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), string.Join(",", hotfixes), container, manifest, parent.ProductCode));
      CachedHotfixResult result;
      if (updater2 != null) {
        result = this.GetHotfixResultNew(hotfixes
        , manifest
        , updater2
        , parent);

      } else {
        result = this.GetHotfixResultOld(hotfixes
        , manifest
        , updater
        , parent);
      }
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|-GetHotfixResult|{1}|{2}|{3}|{4}|{5}"

      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), string.Join(",", hotfixes), container, manifest, result));
      return result;
    }

    private CachedHotfixResult GetHotfixResultNew(string[] hotfixes, System.Xml.XmlElement manifest, valvivex.update.IServerModuleClientUpdate2 updater, IHotfixUpdaterParent parent) {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+GetHotfixResultNew|{1}|{2}|{3}|{4}|{5}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), string.Join(",", hotfixes), updater, manifest, parent.ProductCode));

      System.Xml.XmlElement hotfixresult = null;
      System.Xml.XmlElement webXmlInputElement = null;

      try {
        // Asks the service to build the request XML from the parent's server, port, serial and
        // licence plus the manifest; the check itself happens in IsUpdateHotfixNeeded below.
        webXmlInputElement = updater.GetWebRequest(parent.ServerName, parent.ServerPort, parent.Serial, parent.Licence, true, manifest);
      } catch (Exception ex) {
        Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|updater.GetWebRequest.{6} while getting web request, returning null|{1}"
          + "|{2}|{3}{4}|{5}"


        ), ssIntf.DisplayName, DateTime.Now.ToString("o"), parent.ProductCode, parent.ServerName, parent.ServerPort, ex.ToString(), ex.ToString()));
        // Only WebException and SocketException are treated as "server unreachable" and turn into
        // an empty result; anything else is rethrown to the caller of UpdateModulesFromLocal.
        if (ex is System.Net.WebException || ex is System.Net.Sockets.SocketException) {
          return new CachedHotfixResult(null);
        } else {
          throw;
        }
      }

      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|webXmlInputElementOriginal|{1}|{2}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), webXmlInputElement == null ? "null" : webXmlInputElement.OuterXml));
      // XmlNode.Clone is a deep copy, so IsUpdateHotfixNeeded receives its own copy while the
      // traced original stays as the service returned it.
      var webXmlInputElementCloned = webXmlInputElement != null ? (XmlElement)webXmlInputElement.Clone() : null;

      Trace.WriteLineIf(ssIntf.Enabled, webXmlInputElementCloned == null ? "null" : webXmlInputElementCloned.OuterXml);

      hotfixresult = updater.IsUpdateHotfixNeeded(parent.ProductCode, hotfixes, true, webXmlInputElementCloned, GetUpgradeStrategyForModules());

      // The licence position in this trace line is filled with a fixed mask instead of
      // parent.Licence.
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|isUpdateHotfixNeededResult|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), parent.Serial, "***", parent.ProductCode, string.Join(",", hotfixes), parent.ServerName, parent.ServerPort, hotfixresult == null ? "null" : hotfixresult.OuterXml));

      CachedHotfixResult result = new CachedHotfixResult(hotfixresult);
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|-GetHotfixResultNew|{1}|{2}|{3}|{4}|{5}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), string.Join(",", hotfixes), updater, manifest, result));
      return result;
    }

    private CachedHotfixResult GetHotfixResultOld(string[] hotfixes, System.Xml.XmlElement manifest, valvivex.update.IServerModuleClientUpdate updater, IHotfixUpdaterParent parent) {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+GetHotfixResultOld|{1}|{2}|{3}|{4}|{5}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), string.Join(",", hotfixes), updater, manifest, parent.ProductCode));

      System.Xml.XmlElement webXmlInputElement;
      var wrap = new ServerModuleClientUpdateWrapper(updater);
      // Passes serial, licence, product code, hotfix list, server and manifest in one call; a null
      // return becomes an empty CachedHotfixResult below.
      var hotfixresult = wrap.IsUpdateHotfixNeeded(parent.Serial, parent.Licence, parent.ProductCode, hotfixes, parent.ServerName, parent.ServerPort, manifest, out webXmlInputElement);

      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|updater.IsUpdateHotfixNeeded|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), parent.Serial, "***", parent.ProductCode, string.Join(",", hotfixes), parent.ServerName, parent.ServerPort, hotfixresult == null ? "null" : hotfixresult.OuterXml));

      CachedHotfixResult result = new CachedHotfixResult(hotfixresult);
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|-GetHotfixResultOld|{1}|{2}|{3}|{4}|{5}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), string.Join(",", hotfixes), updater, manifest, result));
      return result;


    }

    /// <summary>
    /// SetUiLevelToXml must run before PerformUpdateInternal because it is applied to the same
    /// HotfixResult element that is then handed to PerformUpdateHotfix. With only the base
    /// interface, or a blank uiLevel, the XML is passed on unchanged.
    /// </summary>
    private void PerformUpdate(CachedHotfixResult hotfixresult, string uiLevel) {

      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|+PerformUpdate|{1}|{2}|{3}"


      ), ssIntf.DisplayName, DateTime.Now.ToString("o"), uiLevel, hotfixresult));
      if (updater2 != null) {
        if (!string.IsNullOrWhiteSpace(uiLevel)) {
          Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|SetUiLevelToXml|{1}|{2}"


           , ssIntf.DisplayName, DateTime.Now.ToString("o"), uiLevel));
          updater2.SetUiLevelToXml(hotfixresult.HotfixResult, uiLevel);
        }

      }
      PerformUpdateInternal(this.updater, hotfixresult.HotfixResult);
      Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|-PerformUpdate|{1}|{2}|{3}")
        , ssIntf.DisplayName, DateTime.Now.ToString("o"), uiLevel, hotfixresult)); ;
    }

    /// <summary>
    /// Does nothing when hotfixresult is null. Otherwise PerformUpdateHotfix runs on a task while
    /// UpdateWaitForm is shown modally over it.
    /// </summary>
    private void PerformUpdateInternal(valvivex.update.IServerModuleClientUpdate updater, System.Xml.XmlElement hotfixresult) {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+PerformUpdateInternal|{1}"


       , ssIntf.DisplayName, DateTime.Now.ToString("o")));

      if (hotfixresult != null) {

        var updateactivity = System.Threading.Tasks.Task.Factory.StartNew(() =>
        {
          Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|task start|{1}"
            , ssIntf.DisplayName, DateTime.Now.ToString("o"))); ;

          // The service returns a string; when it parses as an int it is treated as a process id,
          // and the task stays alive until that process exits.
          var processIdResult = updater.PerformUpdateHotfix(hotfixresult);

          Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|pid: {2}|{1}")
            , ssIntf.DisplayName, DateTime.Now.ToString("o"), processIdResult)); ;

          int processId;
          if (int.TryParse(processIdResult, out processId)) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|getting proces|{1}"
              , ssIntf.DisplayName, DateTime.Now.ToString("o"))); ;
            Process prc = null;
            try {
              // GetProcessById throws ArgumentException when no such process is running, which is
              // treated as already finished.
              prc = Process.GetProcessById(processId);
            } catch (ArgumentException ex) {
              Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|{2}|{1}")
                , ssIntf.DisplayName, DateTime.Now.ToString("o"), ex.ToString())); ;
            }
            if (prc != null) {
              try {

                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|start waiting for process exit|{1}"
                , ssIntf.DisplayName, DateTime.Now.ToString("o"))); ;
                prc.WaitForExit();
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|end waiting|{1}"
                , ssIntf.DisplayName, DateTime.Now.ToString("o"))); ;
              } catch (Exception ex) {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format(("[{0}]|{2}|{1}")
                  , ssIntf.DisplayName, DateTime.Now.ToString("o"), ex.ToString())); ;
              }
            }



          }
          Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|task end|{1}"
            , ssIntf.DisplayName, DateTime.Now.ToString("o"))); ;


        }).ContinueWith<Exception>(t =>
        {
          Exception rexception = null;
          if (t.IsFaulted) {
            rexception = t.Exception;
          }
          return rexception;
        });
        var updateformorg =
        new UpdateWaitForm(updateactivity);

        updateformorg.ShowDialog();
        updateformorg.Dispose();

        // Waiting here guarantees the task has finished before Result is read, whatever state the
        // wait form closed in.
        updateactivity.Wait();

        var updateresultEx = AnalyzeException(updateactivity.Result);

        // A recognised failure shows a message box; any other exception goes to
        // ValvivexContainer.FailException with a captured stack trace. A null Result means success
        // and reports nothing.
        if (!string.IsNullOrWhiteSpace(updateresultEx)) {
          MessageBox.Show(updateresultEx, string.Format("Chyba při aktualizaci modulu"

          ), MessageBoxButtons.OK, MessageBoxIcon.Error);
        } else if (updateactivity.Result != null) {

          valvivex.lib.ValvivexContainer.FailException(updateactivity.Result, _strFunctionName: "raldezo.Client.PerformUpdate, task failed", stackTrace: new System.Diagnostics.StackTrace(true));
        }
      }





      Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-PerformUpdateInternal|{1}"

      , ssIntf.DisplayName, DateTime.Now.ToString("o")));
    }
  }
}
