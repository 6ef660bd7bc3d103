/*
 * Writes pipe-separated trace lines for converter classes, but only when a trace switch named
 * after the lowercased type is turned on; the switch is off by default.
 */
using System.Diagnostics;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts
{
  [System.Runtime.InteropServices.ComVisible(false)]
  internal class XmlConvertBase
  {
    internal static BooleanSwitch ssIntf = new BooleanSwitch(typeof (XmlConvertBase).Name.ToLowerInvariant(),
      string.Format("Protokoluje rozhraní {0}", typeof (XmlConvertBase)), "0");

    internal void WriteLog(string message)
    {
      if (ssIntf.Enabled)
        Trace.WriteLine(string.Format("[valvivex.eNeschopenka.XmlConvert.{0}]|{1:o}|{2}|{3}", ssIntf.DisplayName, System.DateTime.Now, ToString(), message));
    }
  }
}
