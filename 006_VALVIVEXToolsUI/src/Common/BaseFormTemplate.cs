/*
 * Gives derived windows shared behaviour driven by one parameter object of type T: F1 help, error
 * dialogs, custom scaling and per-user window bounds. Just before the form becomes visible,
 * SetVisibleCore scales it by the factor from the parameters and then calls OnShowing. OnShowing
 * restores the saved bounds and window state, and OnClosed writes them back, so a window reopens
 * where it was left. Errors are routed by searching the exception chain for a UserException, whose
 * message and help are shown; anything else goes to the configured resolver. Preferences are
 * stored under a key built from the form's name and its owners, and bounds are rescaled when the
 * stored DPI differs from the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.UI.Properties;

namespace VALVIVEX.Tools.UI.Common
{
    /// <summary>
    /// Custom Form derived from System.Windows.Forms.Form
    /// </summary>
    public class BaseFormTemplate<T> : Form
        where T : IGuiParams, new()
    {
        /// <summary>
        /// Null until set; the HelpUrl and HelpParam getters turn null into an empty string.
        /// </summary>
        private string _helpUrl;
        private string _helpParam;
        /// <summary>
        /// Factor already applied to this form. It starts at 1 because a new form is unscaled, and
        /// PerformCustomScaling divides by it so that it scales only by the difference.
        /// </summary>
        private float _performedCustomScalingFactor = 1;
        private bool _autoPersistBounds = true;

        /// <summary>
        /// C'tor.
        /// </summary>
        public BaseFormTemplate()
        {
            // Lets the form see keys before its focused control, so F1 reaches OnKeyDown from any
            // child.
            KeyPreview = true;
        }

        #region Properties

        [DefaultValue(true)]
        public bool AutoPersistBounds
        {
            get => _autoPersistBounds;
            set => _autoPersistBounds = value;
        }

        [DefaultValue(null)]
        public string CustomPreferencesKey { get; set; }

        /// <summary>
        /// Whether F1 opens the form's help (020's WaitingForm turns it off).
        /// </summary>
        [DefaultValue(true)]
        public bool HelpEnabled { get; set; } = true;

        /// <summary>
        /// Redeclared so the designer default of true matches the value the constructor sets.
        /// </summary>
        [DefaultValue(true)]
        [Description("Determines whether keyboard events for controls on the form are registered with the form.")]
        public new bool KeyPreview
        {
            get { return base.KeyPreview; }
            set { base.KeyPreview = value; }
        }

        #region Help

        [Category("Help")]
        [DefaultValue("")]
        [Description("An associative link on the help file to show on F1 key.")]
        public string HelpParam
        {
            get
            {
                return _helpParam ?? string.Empty;
            }

            set
            {
                _helpParam = value;
            }
        }

        [Category("Help")]
        [DefaultValue("")]
        [Description("URL of the help file.")]
        public string HelpUrl
        {
            get
            {
                return _helpUrl ?? string.Empty;
            }

            set
            {
                _helpUrl = value;
            }
        }

        #endregion Help

        #endregion Properties

        #region Operations

        #region Event Handling

        protected override void OnKeyDown(KeyEventArgs e)
        {
            
            // Handled is checked first, so a control or handler that already processed F1 keeps
            // it. Help opens only when the form or the shared parameters supply a URL, and any
            // failure is shown as an error dialog instead of escaping the key handler.
            if (!e.Handled && e.KeyData == Keys.F1 && HelpEnabled)
            {
                string url = HelpUrl;
                if (string.IsNullOrEmpty(url))
                {
                    url = GuiParams.DefaultHelpUrl;
                }
                if (!string.IsNullOrEmpty(url))
                {
                    // Set before base.OnKeyDown, so KeyDown subscribers receive F1 already marked
                    // as consumed.
                    e.Handled = true;
                    try
                    {
                        ShowHelp();
                    }
                    catch (Exception ex)
                    {
                        ShowError(ex);
                    }
                }
            }
            base.OnKeyDown(e);
        }

        protected void ShowHelp()
        {
            // The form-level HelpUrl wins over the default; HelpParam is an empty string, not
            // null, when unset.
            string url = HelpUrl;
            if (string.IsNullOrEmpty(url))
            {
                url = GuiParams.DefaultHelpUrl;
            }
            string param = HelpParam;
            ShowHelp(this, url, HelpNavigator.AssociateIndex, param);
        }

        #endregion Event Handling


        #region Show Error / Help

        public static void ShowHelp(Control parent, string url, HelpNavigator command, string param)
        {
            // Only AssociateIndex keywords go through UIHelper.ToAsciiString; other navigators get
            // the parameter unchanged.
            if (command == HelpNavigator.AssociateIndex)
            {
                param = UIHelper.ToAsciiString(param);
            }
            Help.ShowHelp(parent, url, command, param);
        }

        public static void ShowHelp(Control parent, string param)
        {
            // Does nothing when no default help URL is configured.
            string url = GuiParams.DefaultHelpUrl;
            if (!string.IsNullOrEmpty(url))
            {
                ShowHelp(parent, url, HelpNavigator.AssociateIndex, param);
            }
        }

        public static void ShowError(IWin32Window dlgOwner, Exception e)
        {
            // Captures the caller's stack with file information, so a resolver receives the point
            // where ShowError was called.
            StackTrace st = new StackTrace(true);
            ShowError(dlgOwner, e, st);
        }

        public static void ShowError(IWin32Window dlgOwner, Exception e, StackTrace sourceStack)
        {
            // A UserException anywhere in the inner-exception chain takes precedence: its message,
            // its own inner exceptions and its help settings are shown. Anything else is treated
            // as critical.
            UserException ue = GetUserException(e);
            if (ue != null)
            {
                ShowError(dlgOwner, ue.Message, ue.InnerException, ue.HelpLink, ue.HelpCommand, ue.HelpParam);
            }
            else
            {
                ICriticalExceptionResolver resolver = GuiParams.CriticalExceptionResolver;
                if (resolver != null)
                {
                    resolver.Resolve(dlgOwner, e, sourceStack);
                }
                else
                {
                    // Without a resolver, the generic critical-error text is shown with the
                    // messages of e and its inner exceptions appended.
                    ShowError(dlgOwner, Resources.CRITICAL_ERROR_OCCURRED, e);
                }
            }
        }

        /// <summary>
        /// Checks recursively the inner exceptions to search for UserException instances.
        /// </summary>
        /// <param name="e">Root exception to search in.</param>
        /// <returns>Returns the found UserException, or null.</returns>
        private static UserException GetUserException(Exception e)
        {
            if (e == null)
            {
                return null;
            }

            if (e is UserException)
            {
                return (UserException)e;
            }

            return GetUserException(e.InnerException);
        }

        public static void ShowError(IWin32Window dlgOwner, string message, string helpFilePath, HelpNavigator helpCommand, string helpParam)
        {
            // An empty path falls back to the default help URL, which may itself be null.
            if (string.IsNullOrEmpty(helpFilePath))
            {
                helpFilePath = GuiParams.DefaultHelpUrl;
            }
            if (helpCommand == HelpNavigator.AssociateIndex)
            {
                helpParam = UIHelper.ToAsciiString(helpParam);
            }

            // With no owner and no form on this thread, a temporary Form serves as owner and is
            // disposed once the box closes.
            if( dlgOwner == null && !ExistsOpenFormInThisThread() )
            {
                using (var dlgBuffer = new Form())
                {
                    MessageBox.Show(dlgBuffer, message, Resources.ERROR,
                        MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0,
                        helpFilePath, helpCommand, helpParam);
                }
            }
            else
            {
                MessageBox.Show(dlgOwner, message, Resources.ERROR,
                    MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, 0,
                    helpFilePath, helpCommand, helpParam);
            }
        }

        /// <summary>
        /// Returns true as soon as one open form reports InvokeRequired as false; that result is
        /// taken to mean the calling thread owns a form.
        /// </summary>
        static bool ExistsOpenFormInThisThread()
        {
            var appOpenForms = Application.OpenForms;
            foreach (Form f in appOpenForms)
            {
                if (!f.InvokeRequired)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A message box with a help button when a help keyword is given (the help file is the default help URL).
        /// </summary>
        public static DialogResult ShowMessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions? options, HelpNavigator navigator, object param)
        {
            string url = GuiParams.DefaultHelpUrl;
            if (param == null || string.IsNullOrEmpty(url))
                return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options ?? 0);
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options ?? 0, url, navigator, param);
        }

        public static void ShowError(IWin32Window dlgOwner, string message)
        {
            // Plain box with no help button.
            MessageBox.Show(dlgOwner, message, Resources.ERROR,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowError(IWin32Window dlgOwner, string message, string helpParam)
        {
            // Passes no inner exception and no help path. A non-null helpParam still leads to the
            // help variant with the default URL.
            ShowError(dlgOwner, message, null, null, HelpNavigator.AssociateIndex, helpParam);
        }

        public static void ShowError(IWin32Window dlgOwner, string message, Exception innerException,
             string helpFilePath, HelpNavigator helpCommand, string helpParam)
        {
            // Flattens the inner chain into one string joined by " - ". For example, inner A with
            // its own inner B gives the message, a blank line and "(A - B)".
            string innerMessage = "";
            while (innerException != null)
            {
                if (innerMessage != "")
                {
                    innerMessage += " - ";
                }
                innerMessage += innerException.Message;
                innerException = innerException.InnerException;
            }

            if (innerMessage != "")
            {
                // Trailing line breaks are trimmed so the closing parenthesis stays on the last
                // line of text.
                message = message + "\r\n\r\n(" + innerMessage.TrimEnd(new char[] { '\n', '\r' }) + ")";
            }

            // The help variant is used as soon as either help value is given, and a missing path
            // falls back to the default URL.
            if (helpFilePath != null || helpParam != null)
            {
                if (helpFilePath == null)
                {
                    helpFilePath = GuiParams.DefaultHelpUrl;
                }
                ShowError(dlgOwner, message, helpFilePath, helpCommand, helpParam);
            }
            else
            {
                ShowError(dlgOwner, message);
            }
        }

        public static void ShowError(IWin32Window dlgOwner, string message, Exception innerException)
        {
            ShowError(dlgOwner, message, innerException, null, HelpNavigator.AssociateIndex, null);
        }

        protected void ShowError(string message, string helpFilePath, HelpNavigator helpCommand, string helpParam)
        {
            // The form is passed as owner only once its window handle exists. Before that, null
            // lets the static overload choose an owner; the same rule holds for the overloads
            // below.
            ShowError(IsHandleCreated ? this : null, message, helpFilePath, helpCommand, helpParam);
        }

        protected void ShowError(string message)
        {
            ShowError(IsHandleCreated ? this : null, message);
        }

        protected void ShowError(string message, string helpParam)
        {
            ShowError(IsHandleCreated ? this : null, message, helpParam);
        }

        protected void ShowError(string message, Exception innerException,
            string helpFilePath, HelpNavigator helpCommand, string helpParam)
        {
            ShowError(IsHandleCreated ? this : null, message, innerException, helpFilePath, helpCommand, helpParam);
        }

        protected void ShowError(string message, Exception innerException)
        {
            ShowError(IsHandleCreated ? this : null, message, innerException);
        }

        protected void ShowError(Exception e)
        {
            ShowError(IsHandleCreated ? this : null, e);
        }

        #endregion Show Error / Help


        #region Managed Window States

        /// <summary>
        /// Sets the form to the specified visible state, applying custom scaling
        /// and raising <see cref="Showing"/> before the form is shown.
        /// </summary>
        /// <param name="value">true to make the form visible; otherwise, false.</param>
        [Obsolete("Override OnShowing instead", true)]
        protected override void SetVisibleCore(bool value)
        {
            // Scaling runs only when the form becomes visible outside the designer, and it runs
            // before OnShowing. Restored bounds are therefore applied to an already scaled form.
            // Each showing repeats both steps, but scaling returns early while the factor is
            // unchanged.
            if (value && !DesignMode)
            {
                PerformCustomScaling();
            }

            if( value )
            {
                OnShowing(EventArgs.Empty);
            }

            base.SetVisibleCore(value);
        }

        /// <summary>
        /// Handles for Form.Load Behavior
        /// </summary>
        /// <param name="e">The event args of the event</param>
        /// <remarks>
        /// Derivatives are encouraged to override this if special behaviour needs to be implemented.</remarks>
        protected override void OnLoad(EventArgs e)
        {
            // Focuses the first tab stop inside the form, descending into containers, without
            // wrapping around.
            SelectNextControl(this, true, true, true, false);
            base.OnLoad(e);
        }

        /// <summary>
        /// Occurs before the form is actually shown or made visible for the first time.
        /// </summary>
        public event EventHandler Showing;

        /// <summary>
        /// Called when the form is about to be shown.
        /// </summary>
        protected virtual void OnShowing(EventArgs e)
        {
            // Saved bounds are applied before the Showing event, so handlers see the restored size
            // and position.
            if( !DesignMode )
            {
                // only restore stuff if not in design mode.
                RestoreUserPreferences();
            }

            if( Showing != null )
            {
                Showing(this, e);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Base runs first, so Closed handlers finish before preferences are written.
            base.OnClosed( e );

            if( !DesignMode )
            {
                SaveUserPreferences();
            }
        }
        #endregion

        #region Scaling

        /// <summary>
        /// Can be overridden per form; by default the shared parameters decide.
        /// </summary>
        protected virtual float CustomScalingFactor
        {
            get
            {
                return GuiParams.CustomScalingFactor;
            }
        }

        /// <summary>
        /// Changes the scale of the control and adjusts proportionally for any other
        /// factors that affect the appearance of the control.
        /// </summary>
        public void PerformCustomScaling()
        {
            // Scales by the ratio of the wanted factor to the factor already applied. With 1
            // applied and 1.5 wanted it scales by 1.5. A later call still at 1.5 gives a ratio of
            // 1 and returns. A change to 2 then scales by 2 / 1.5 ≈ 1.333.
            var relativeChange = CustomScalingFactor / _performedCustomScalingFactor;

            // Rounding to four places absorbs float error, so repeated showings do not rescale by
            // ratios that are almost 1.
            if (Math.Round(relativeChange, 4) == 1.0)
            {
                return;
            }

            Scale(new SizeF(relativeChange, relativeChange));
            ScaleFont(relativeChange);

            // Records the absolute factor, not the ratio, because the next call compares against
            // it.
            _performedCustomScalingFactor = CustomScalingFactor;
        }

        private void ScaleFont(float factor)
        {
            // Every control's font size is recorded before any font changes. A child that inherits
            // its parent's font changes size as soon as the parent's font is set, so it no longer
            // matches the record and is skipped, which keeps it from being scaled twice. Example
            // with factor 1.25: the form goes from 8 to 10 points and an inheriting child follows
            // it. A child with its own 9-point font becomes 11.25.
            var rememberFontSizes = new HybridDictionary();
            FillHashtableOfFontSizes(rememberFontSizes, this);
            ScaleControlFont(rememberFontSizes, this, factor);
        }

        private void FillHashtableOfFontSizes(IDictionary ht, Control ctl)
        {
            ht[ctl] = ctl.Font.Size;
            foreach (Control child in ctl.Controls)
            {
                FillHashtableOfFontSizes(ht, child);
            }
        }

        private void ScaleControlFont(IDictionary ht, Control ctl, float factor)
        {
            // The null check covers controls missing from the recorded sizes.
            if (ht[ctl] != null && ctl.Font.Size == (float)ht[ctl])
            {
                ctl.Font = GetScaledFont(ctl.Font, factor);
            }
            foreach (Control child in ctl.Controls)
            {
                ScaleControlFont(ht, child, factor);
            }
        }

        private Font GetScaledFont(Font fontOrg, float factor)
        {
            // Only the size changes; family, style, unit and GDI settings are kept.
            return new Font(fontOrg.FontFamily, fontOrg.Size * factor, fontOrg.Style,
                            fontOrg.Unit, fontOrg.GdiCharSet, fontOrg.GdiVerticalFont);
        }

        /// <summary>
        /// Gets the system's current DPI.
        /// </summary>
        public static Size GetCurrentSystemDpi()
        {
            // A throwaway form in Dpi mode reports the current DPI, for example 96 x 96 at 100%
            // display scaling.
            using (var form = new Form())
            {
                form.AutoScaleMode = AutoScaleMode.Dpi;
                return form.CurrentAutoScaleDimensions.ToSize();
            }
        }

        /// <summary>
        /// gets a value that represents the combined DPI of the system and CustomScalingFactor 
        /// of the form.
        /// </summary>
        public SizeF GetCombinedDpi()
        {
            // For example, 96 DPI with a factor of 1.25 gives 120 x 120.
            var result =(SizeF)GetCurrentSystemDpi();
            result.Width *= CustomScalingFactor;
            result.Height *= CustomScalingFactor;
            return result;
        }

        #endregion

        #region Preferences

        /// <summary>
        /// Saving and restoring do nothing and return null when AutoPersistBounds is off. Otherwise
        /// they return the section they used, which an override can use to store further values.
        /// </summary>
        protected virtual FormPreferencesWrapper SaveUserPreferences()
        {
            if (AutoPersistBounds)
            {
                return SaveWindowStateSizeAndLocation();
            }

            return null;
        }

        protected virtual FormPreferencesWrapper RestoreUserPreferences()
        {
            if (AutoPersistBounds)
            {
                return RestoreWindowStateSizeAndLocation();
            }

            return null;
        }

        protected string CreatePreferencesKey()
        {
            // Joins names from this form upward with "@", following Owner for owned forms and
            // Parent otherwise, and uses the type name where Name is empty. A form Detail owned by
            // Main gives "Detail@Main". The walk stops at the first ancestor with a
            // CustomPreferencesKey, whose key takes the place of its name: if Main has the key
            // "Orders", the result is "Detail@Orders".
            var result = new StringBuilder();
            var sep = "";
            Control current = this;
            while (current != null)
            {
                result.Append(sep);
                if( string.IsNullOrEmpty(current.Name) )
                {
                    result.Append(current.GetType().Name);
                }
                else
                {
                    result.Append(current.Name);
                }

                sep = "@";

                if (current is Form && ((Form)current).Owner != null)
                {
                    current = ((Form)current).Owner;
                }
                else
                {
                    current = current.Parent;
                }

                // Only ancestors of this same closed generic type are checked. The starting form's
                // own CustomPreferencesKey is handled by the callers.
                if (current is BaseFormTemplate<T>)
                {
                    var frm = (BaseFormTemplate<T>)current;
                    if (!string.IsNullOrEmpty(frm.CustomPreferencesKey))
                    {
                        result.Append(sep);
                        result.Append(frm.CustomPreferencesKey);
                        break;
                    }
                }
            }
            return result.ToString();
        }

        FormPreferencesWrapper SaveWindowStateSizeAndLocation()
        {
            // Without a preferences store, nothing is saved and null is returned.
            var preferences = UserPreferencesPersistor; 
            if (preferences == null)
            {
                return null;
            }

            var key = CustomPreferencesKey;
            if (string.IsNullOrEmpty(key))
            {
                key = CreatePreferencesKey();
            }
            
            var preferencesSection = new FormPreferencesWrapper(key, preferences);

            Rectangle relativeBounds;
            // When the form is maximized or minimized, RestoreBounds holds the normal-state
            // bounds, so the stored size is always the normal one.
            if (WindowState == FormWindowState.Normal)
            {
                relativeBounds = Bounds;
            }
            else
            {
                relativeBounds = RestoreBounds;
            }

            // Owned top-level forms store their location relative to the owner, so they reopen
            // next to it wherever the owner is.
            if (Owner != null && !IsMdiChild && Parent == null)
            {
                relativeBounds.Location -= (Size)Owner.Location;
            }


            
            // The stored DPI includes the custom factor, so a change in either one triggers
            // rescaling on restore.
            var dpi = (SizeF)GetCurrentSystemDpi();
            var customScalingFactor = CustomScalingFactor;

            dpi.Width *= customScalingFactor;
            dpi.Height *= customScalingFactor;

            // Values are stored as strings converted by ConversionHelper.
            preferencesSection["WindowState"] = ConversionHelper.ToString(WindowState);
            preferencesSection["RelativeBounds"] = ConversionHelper.ToString(relativeBounds);
            preferencesSection["DPI"] = ConversionHelper.ToString(dpi);

            preferencesSection.Save();

            return preferencesSection;
        }

        FormPreferencesWrapper RestoreWindowStateSizeAndLocation()
        {
            var preferences = UserPreferencesPersistor; 
            if (preferences == null)
            {
                return null;
            }

            var key = CustomPreferencesKey;
            if (string.IsNullOrEmpty(key))
            {
                key = CreatePreferencesKey();
            }
            var preferencesSection = new FormPreferencesWrapper(key, preferences);

            // Without stored bounds, only the window state below is restored.
            string relativeBoundsAsString = preferencesSection["RelativeBounds"];
            if (!string.IsNullOrEmpty(relativeBoundsAsString))
            {
                var relativeBounds = ConversionHelper.ToRectangle(relativeBoundsAsString);

                bool dpiDiffers = false;
                // The same string variable is reused for the DPI value and later for the window
                // state.
                relativeBoundsAsString = preferencesSection["DPI"];
                if (!string.IsNullOrEmpty(relativeBoundsAsString))
                {
                    var storedDpi = ConversionHelper.ToSizeF(relativeBoundsAsString);
                    var dpi = (SizeF)GetCurrentSystemDpi();
                    var customScalingFactor = CustomScalingFactor;

                    dpi.Width *= customScalingFactor;
                    dpi.Height *= customScalingFactor;

                    // if DPI do not match, we need to scale the bounds as this was
                    // saved using another DPI set than the current.
                    if (dpi != storedDpi)
                    {
                        dpiDiffers = true;
                        // Per-axis ratio with rounding to nearest. Saved at 96 and now at 120
                        // gives 1.25, so a width of 800 becomes 1000 and an X of 101 becomes 126.
                        float xFactor = dpi.Width / storedDpi.Width;
                        float yFactor = dpi.Height / storedDpi.Height;
                        relativeBounds.X = (int)(relativeBounds.X * xFactor + 0.5f);
                        relativeBounds.Y = (int)(relativeBounds.Y * yFactor + 0.5f);
                        relativeBounds.Width = (int)(relativeBounds.Width * xFactor + 0.5f);
                        relativeBounds.Height = (int)(relativeBounds.Height * yFactor + 0.5f);
                    }
                }

                // due to "changing" DPI since the user preferences was saved,
                // we now only know the height/width but not the location. Hence adjust size
                // only and ignore location in this case.
                if (dpiDiffers)
                {
                    // we ignore it also, if FormBorderStyle is not Sizable. 
                    // The position of this window is not likely to make sense.
                    if (FormBorderStyle == FormBorderStyle.Sizable 
                     || FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    {
                        // Fixed-size forms keep their designed size.
                        Size = relativeBounds.Size;
                    }
                }
                else
                {
                    // MDI children are pushed back inside the parent's client area. Right and
                    // bottom overflow is corrected first and left and top are clamped last, so a
                    // window larger than the area ends up aligned to the left and top edges.
                    if (MdiParent != null)
                    {
                        var mdiBounds = MdiParent.ClientRectangle;
                        if (relativeBounds.Right > mdiBounds.Right)
                        {
                            relativeBounds.X -= (relativeBounds.Right - mdiBounds.Right);
                        }
                        if (relativeBounds.Bottom > mdiBounds.Bottom)
                        {
                            relativeBounds.Y -= (relativeBounds.Bottom - mdiBounds.Bottom);
                        }
                        if (relativeBounds.Left < mdiBounds.Left)
                        {
                            relativeBounds.X = mdiBounds.Left;
                        }
                        if (relativeBounds.Top < mdiBounds.Top)
                        {
                            relativeBounds.Y = mdiBounds.Top;
                        }
                    }
                    else if (!IsMdiChild && Parent == null)
                    {
                        if (Owner != null)
                        {
                            // Turns the owner-relative location saved earlier back into screen
                            // coordinates before clamping.
                            relativeBounds.Location += (Size)Owner.Location;
                        }
                        // Clamped to the working area of the screen holding the largest part of
                        // the rectangle, in the same order as for MDI children.
                        var workingArea = Screen.FromRectangle(relativeBounds).WorkingArea;
                        if (relativeBounds.Right > workingArea.Right)
                        {
                            relativeBounds.X -= (relativeBounds.Right - workingArea.Right);
                        }

                        if (relativeBounds.Bottom > workingArea.Bottom)
                        {
                            relativeBounds.Y -= (relativeBounds.Bottom - workingArea.Bottom);
                        }

                        if (relativeBounds.Left < workingArea.Left)
                        {
                            relativeBounds.X = workingArea.Left;
                        }

                        if (relativeBounds.Top < workingArea.Top)
                        {
                            relativeBounds.Y = workingArea.Top;
                        }
                    }
                
                    // Only sizable forms take the saved size; other forms keep their size and are
                    // only moved.
                    if (FormBorderStyle == FormBorderStyle.Sizable
                     || FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    {
                        if (relativeBounds != Bounds)
                        {
                            Bounds = relativeBounds;
                        }
                    }
                    else if (relativeBounds.Location != Location)
                    {
                        Location = relativeBounds.Location;
                    }

                    // Manual start position stops the StartPosition setting from moving the window
                    // away from the restored location when it is shown.
                    StartPosition = FormStartPosition.Manual;
                }
            }

            // Window state is skipped for an MDI child that is already maximized. A stored
            // Minimized is never applied, so a window closed while minimized reopens in its
            // current state.
            if (!IsMdiChild || WindowState != FormWindowState.Maximized)
            {
                relativeBoundsAsString = preferencesSection["WindowState"];
                if (!string.IsNullOrEmpty(relativeBoundsAsString))
                {
                    var state = ConversionHelper.ToFormWindowState(relativeBoundsAsString);
                    if (state != FormWindowState.Minimized
                        && state != WindowState)
                    {
                        WindowState = state;
                    }
                }
            }

            return preferencesSection;
        }

        /// <summary>
        /// Sets the three stored values to null and saves, so the next restore finds no bounds.
        /// </summary>
        FormPreferencesWrapper DeleteWindowStateSizeAndLocation()
        {
            var preferences = UserPreferencesPersistor;
            if (preferences == null)
            {
                return null;
            }

            var key = CustomPreferencesKey;
            if (string.IsNullOrEmpty(key))
            {
                key = CreatePreferencesKey();
            }
            var preferencesSection = new FormPreferencesWrapper(key, preferences);

            preferencesSection["WindowState"] = null;
            preferencesSection["RelativeBounds"] = null;
            preferencesSection["DPI"] = null;

            preferencesSection.Save();

            return preferencesSection;
        }

        /// <summary>
        /// Scopes the store's two-part indexer to one key. The key must be non-empty and the store
        /// non-null, or the constructor throws.
        /// </summary>
        protected class FormPreferencesWrapper
        {
            private string _key;
            private IUserPreferencesPersistor _persistor;

            public FormPreferencesWrapper(string key, IUserPreferencesPersistor persistor)
            {
                if (string.IsNullOrEmpty(key))
                {
                    throw new ArgumentNullException("key");
                }
                if (persistor == null)
                {
                    throw new ArgumentNullException("persistor");
                }

                _key = key;
                _persistor = persistor;
            }

            public string this[string name]
            {
                get
                {
                    return _persistor[_key, name];
                }

                set
                {
                    _persistor[_key, name] = value;
                }
            }

            public void Save()
            {
                _persistor.Save();
            }
        }

        protected static IUserPreferencesPersistor UserPreferencesPersistor
        {
            get
            {
                return GuiParams.UserPreferencesPersistor;
            }
        }

        #endregion

        /// <summary>
        /// This is a static field of a generic class, so each T gets one instance. That instance is
        /// shared by all forms using that T and is created once, on first use of the type.
        /// </summary>
        protected static T GuiParams = new T();

        #endregion Operations
    }
}
