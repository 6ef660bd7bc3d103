/*
 * Looks up a paper size's dimensions from a print queue's capabilities, falling back to an A4
 * page. Sizes are in WPF device-independent units of 1/96 inch.
 */
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Markup;

namespace valvivex.eNeschopenka.UI.Tools.Helpers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class PageSize
  {
    #region Publish
    /// <summary>
    /// 210 mm / 25.4 × 96 = 793.70, and 297 mm gives 1122.52.
    /// </summary>
    private double _width = 793.7007874015748;
    private double _height = 1122.51968503937;
    public Double Width => _width;
    public Double Height => _height;
    #endregion
    #region CTOR
    public PageSize() { }
    public PageSize(double? width, double? height) : this()
    {
      // A null dimension reported by the printer keeps the A4 default.
      _width = width ?? _width;
      _height = height ?? _height;
    }
    #endregion
  }
  [System.Runtime.InteropServices.ComVisible(false)]
  class PageSizeHelper
  {
    internal static PageSize PageSizeBySizeName(PrintQueue printQueue, PageMediaSizeName pageName)
    {
      PageSize page = new PageSize();
      Logger.Method();
      PageMediaSize pageSetup = null;
      try
      {
        // First throws when the queue lists no matching size; the catch logs the exception and the
        // default page is returned.
        pageSetup = printQueue.GetPrintCapabilities()
                              .PageMediaSizeCapability
                              .Where(t => t.PageMediaSizeName == pageName).First();

        if (pageSetup != null)
          page = new PageSize(pageSetup.Width, pageSetup.Height);
      }
      catch (Exception ex)
      {
        Logger.Exception(ex, false);
      }
      return page;
    }
  }
}
