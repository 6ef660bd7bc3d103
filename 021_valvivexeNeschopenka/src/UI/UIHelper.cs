using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Properties;
using valvivex.eNeschopenka.Tools.UI.Common;


namespace valvivex.eNeschopenka.UI {
  /// <summary> Application Helpers class</summary>
  [ComVisible(false)]
  static class UIHelper {
    #region DllImport

    [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] String localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

    #endregion DllImport

    #region private fields

    private static IUserPreferencesPersistor userPreferencesPersistor = null;

    private static string helpFile { get; set; } = "eneschopenka.chm";

    #endregion private fields

    #region Public Static Fields
    /// <summary> Provides a scaling percentage (value) for the form</summary>
    public static int FormScalingFactor = 100;
    /// <summary> Return module informations</summary>
    public static string PnModuleVersion = string.Format("{0}", Assembly.GetExecutingAssembly().GetName().Version);
    /// <summary> Product name for which this module is running</summary>
    public static string HostProduct = "";

    #endregion

    #region public static methods
    /// <summary> Enables use of the XP visual styles in the current application.</summary>
    public static void ApplyVisualSettings() {
      Application.EnableVisualStyles();
    }

    /// <summary> Gets User property persist handler.</summary>
    /// <returns>User preferences persist component which provides access for features like "store size and position of the form", "store size of splitter positions on the form", etc.</returns>
    public static IUserPreferencesPersistor GetUserPreferencesPersistor() {
      if (userPreferencesPersistor == null)
        try {
          userPreferencesPersistor = new UserPreferences("UserPreferenceseNeschopenka.xml");
        } catch (Exception ex) {
          Logger.Exception(ex);
        }

      return userPreferencesPersistor;
    }

    /// <summary> Remove user preferences</summary>
    public static void DeleteUserPreferences() {
      try {
        if (userPreferencesPersistor == null)
          userPreferencesPersistor = new UserPreferences("UserPreferenceseNeschopenka.xml");
        userPreferencesPersistor.DeleteAll();
        userPreferencesPersistor = null;
      } catch (Exception ex) {
        Logger.Exception(ex);
      }
    }

    /// <summary> Creates an <see cref="System.Windows.Forms.IWin32Window"/> that represents a Win32 window handle.</summary>
    /// <returns>If handle was not initialized, <c>null</c> is return, otherwise an IWin32Window representation of the handle is return.</returns>
    /// <param name="handle">The handle to create a Win32 window representation of.</param>
    public static IWin32Window WindowFromHandle(IntPtr handle) {
      IWin32Window window = null;
      if (!handle.Equals(IntPtr.Zero)) {
        window = (IWin32Window)Control.FromHandle(handle);
        if (window == null)
          window = NativeWindow.FromHandle(handle);
      }
      return window;
    }

    /// <summary> Gets default application icon.</summary>
    /// <returns>Application icon.</returns>
    public static Icon GetDefaultIcon() {
      if (HostProduct == Resources.PRODUCT_NAME_FOR_AMICUS)
        return Properties.Resources.Amicus;
      if (HostProduct == Resources.PRODUCT_NAME_FOR_PCDOKTOR)
        return Properties.Resources.Pcdoktor;
      if (HostProduct == Resources.PRODUCT_NAME_FOR_PCDENT)
        return Resources.Pcdent;
      if (HostProduct == Resources.PRODUCT_NAME_FOR_DENTIST)
        return Resources.Dentist;
      if (HostProduct == Resources.PRODUCT_NAME_FOR_GALNOBEX)
        return Resources.Galnobex;
      return Properties.Resources.VALVIVEX;
    }

    /// <summary> Draws given icon as DataGridViewCell and fixes GDI+ problem when icon is not drawn in selected row or column.</summary>
    /// <param name="e">Provides data for the DataGridView.CellPainting event.</param>
    /// <param name="icon">The image to draw.</param>
    /// <param name="text">Cell text.</param>
    /// <param name="enabled"><c>true</c> to paint cell with icon enabled, otherwise <c>false</c>.</param>
    public static void PaintDataGridViewCell(DataGridViewCellPaintingEventArgs e, Icon icon, string text, bool enabled) {
      e.Handled = true;
      bool bIsSelected = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);

      // Paint the background
      e.PaintBackground(e.ClipBounds, bIsSelected);

      // Calculate rectangle free for painting
      var paintRect = e.CellBounds;
      paintRect.Width -= 1;
      paintRect.Height -= 1;
      paintRect.Offset(e.CellStyle.Padding.Left, e.CellStyle.Padding.Top);
      paintRect.Width -= e.CellStyle.Padding.Horizontal;
      paintRect.Height -= e.CellStyle.Padding.Vertical;

      var iconRect = paintRect;
      // Draw icon to the center if the alignment is center, otherwise place icon to the left
      if (icon != null) {
        if (e.CellStyle.Alignment == DataGridViewContentAlignment.MiddleCenter) {
          iconRect.Offset(0, 1);
          iconRect.Height -= 2;
          int offset = 1;
          if (iconRect.Width - iconRect.Height > 0) {
            offset = (iconRect.Width - iconRect.Height) / 2;
          }
          iconRect.Offset(offset, 0);
          iconRect.Width = iconRect.Height;
        } else {
          iconRect.Offset(4, 1);
          iconRect.Height -= 2;
          iconRect.Width = iconRect.Height;
        }

        if (enabled) {
          // Draw button icon
          e.Graphics.DrawIcon(icon, iconRect);
        } else {
          // This is low tech way of creating disabled image out of an alpha channel icon, but in our case we do not care how the icon looks like,
          // because most only important is we know it is button for example. 
          // We will use ColocMatrix to "water out" the image to gray scale to indicate that 
          // "even better you won't be able to use the button in the cell if you fool enough to click it" and add transparency as well

          float semi = 0.1f;
          ColorMatrix cm = new ColorMatrix(new[] {
              new[]{(1-semi)*.3086f + semi, (1-semi)*.3086f, (1-semi)*.3086f, 0.0f, 0.0f},
              new[]{(1-semi)*.6094f, (1-semi)*.6094f + semi, (1-semi)*.6094f, 0.0f, 0.0f},
              new[]{(1-semi)*.0820f, (1-semi)*.0820f, (1-semi)*.0820f + semi, 0.0f, 0.0f},
              new[]{0.0f, 0.0f, 0.0f, 0.6f, 0.0f},
              new[]{0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
          using (ImageAttributes ia = new ImageAttributes())
          using (Bitmap bmp = icon.ToBitmap()) {
            ia.SetColorMatrix(cm);

            e.Graphics.DrawImage(bmp, iconRect, 0, 0, icon.Width, icon.Height, GraphicsUnit.Pixel, ia);
          }
        }
      }

      // Draw text as new icon is added to the cell (in our case button icon)
      if (!string.IsNullOrEmpty(text)) {
        Rectangle itemRect = paintRect;
        if (icon != null) {
          itemRect.X = iconRect.Right + 5;
        }
        itemRect.Intersect(paintRect);

        using (SolidBrush bkgr = new SolidBrush(bIsSelected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor))
        using (StringFormat stringFormat = new StringFormat()) {
          stringFormat.Alignment = StringAlignment.Near;
          stringFormat.LineAlignment = StringAlignment.Center;
          stringFormat.FormatFlags = StringFormatFlags.NoWrap;
          stringFormat.Trimming = StringTrimming.EllipsisCharacter;

          e.Graphics.DrawString(text, e.CellStyle.Font, bkgr, itemRect, stringFormat);
        }
      }
    }

    /// <summary> Gets a value indicating whether the control is currently in design-time mode.</summary>
    /// <param name="control">Active control.</param>
    /// <returns><c>true</c> if control is in design-time mode, otherwise <c>false</c>.</returns>
    internal static bool IsDesignMode(Control control) {
      if (control == null)
        throw new ArgumentNullException("ctrl");

      Control parent = control;
      do {
        if (parent.Site != null)
          return parent.Site.DesignMode;
        parent = parent.Parent;
      } while (parent != null);

      if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        return true;

      using (Process pr = Process.GetCurrentProcess()) {
        if (string.Equals(pr.ProcessName.Trim(), "devenv", StringComparison.InvariantCultureIgnoreCase)) {
          return true;
        }
      }
      return false;
    }

    #endregion methods

    #region netwPath
    /// <summary> Provide way how to translate drive letter on the network</summary>
    /// <returns>Store path on network</returns>
    internal static string HelpUrl {
      get {
        string netwPath = helpFile;
        try {
          string curPath = Directory.GetCurrentDirectory();
          string DriveRoot = Directory.GetDirectoryRoot(curPath);
          DriveInfo curDrive = new DriveInfo(DriveRoot);
          if (curDrive.DriveType == DriveType.Network &&
            curPath.Substring(1, 1) == ":" && curPath.Substring(2, 1) == "\\") {
            StringBuilder sb = new StringBuilder(255);
            int sbLen = sb.Capacity;
            WNetGetConnection(DriveRoot.Substring(0, 2), sb, ref sbLen);
            if (sb.Length == 0) {
              throw new Exception("WNetGetConnection asi vratil chybu, par. " + DriveRoot);
            }
            netwPath = sb.ToString() + @"\" + curPath.Substring(3) + (curPath.EndsWith(@"\") ? "" : @"\") + helpFile;
          }
        } catch (Exception ex) {
          Logger.Exception(ex);
        }
        Logger.Result(new LoggerParams("HelpFileName", netwPath));
        return netwPath;
      }
    }
    #endregion
  }

}
