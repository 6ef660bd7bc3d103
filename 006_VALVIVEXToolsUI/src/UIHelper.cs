/*
 * Small WinForms helpers the forms and COM classes share: a help keyword turned into plain ASCII,
 * a window for a raw handle, the system DPI, whether the cursor is over a control, and the visual
 * style settings applied once per thread.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.UI.CriticalError;

namespace VALVIVEX.Tools.UI
{
    public static class UIHelper
    {
        /// <summary>
        /// Drops the diacritics and every other non-ASCII character, so "Čekání" becomes "Cekani".
        /// </summary>
        public static string ToAsciiString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var sb = new StringBuilder(text.Length);
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;
                if (c < 128)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The control that owns the handle, else a wrapper of the handle; null for a zero handle.
        /// </summary>
        public static IWin32Window WindowFromHandle(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            return (IWin32Window)Control.FromHandle(handle) ?? new WindowWrapper(handle);
        }

        public static Size GetCurrentSystemDpi()
        {
            return BaseFormTemplate<FakeGuiParams>.GetCurrentSystemDpi();
        }

        public static bool IsCursorOver(Control control)
        {
            if (control == null || !control.Visible)
                return false;
            var screenBounds = control is Form ? control.Bounds : control.RectangleToScreen(control.ClientRectangle);
            return screenBounds.Contains(Cursor.Position);
        }

        public static void ApplyVisualSettings(bool enableVisualStyles, bool useCompatibleTextRendering)
        {
            if (enableVisualStyles)
                Application.EnableVisualStyles();
            try
            {
                Application.SetCompatibleTextRenderingDefault(useCompatibleTextRendering);
            }
            catch (InvalidOperationException)
            {
                // Windows already exist on this thread; the setting stays as it was.
            }
        }
    }
}
