using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using valvivex.eNeschopenka.Tools.Helpers;
using valvivex.eNeschopenka.Tools.UI.Exceptions;
using valvivex.eNeschopenka.UI;

namespace valvivex.eNeschopenka.Tools.UI.Common
{
	/// <summary>
	/// An extension of System.Windows.Forms.Form which provides auto-persist (load/save) of its preferences:
	/// location, size and window state. The preferences keys are formed from the form name and the names
	/// of the owner forms or parent controls; Name is determined from Type if it is not set explicitly.
	/// </summary>
	public class FormBase : Form
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Desired scale factor for GUI (printing is not directly affected). By default 100 (% of original size).
		/// </summary>
		private int _currentScalingFactor = 100;

		private float _performedCustomScalingFactor = 1.0f;

		private bool _autoPersistBounds = true;

		#region constructors & loaded initializations

		/// <summary>
		/// Constructor of FormBase.
		/// </summary>
		public FormBase()
		{
			Icon = UIHelper.GetDefaultIcon();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Constructor of FormBase.
		/// </summary>
		/// <param name="formScalingFactor">The scale factor for GUI (printing is not directly affected) (default 100).</param>
		public FormBase(int formScalingFactor) : this()
		{
			AutoScaleDimensions = new SizeF(120f, 120f);
			AutoScaleMode = AutoScaleMode.Dpi;

			CurrentScalingFactor = formScalingFactor;
		}

		#endregion

		#region public properties: AutoPersistPrefs, CustomPrefsKey

		/// <summary>
		/// Gets or sets a value indicating whether autosave and autorestore of window's
		/// location, size and window state is enabled.
		/// </summary>
		/// <value><c>true</c> if autosave and autorestore of window's position is enabled (default); 
		/// otherwise, <c>false</c>.</value>
		[DefaultValue(true)]
		public bool AutoPersistBounds
		{
			get { return _autoPersistBounds; }
			set { _autoPersistBounds = value; }
		}

		/// <summary>
		/// Gets or sets a custom user prefs key which is used for disctinguishing between shared forms.
		/// </summary>
		[DefaultValue(null)]
		public string CustomPreferencesKey { get; set; }

		/// <summary>
		/// Gets or sets the form scaling factor (between 1% and 1000%); 100 is no change;
		/// must be set before <c>Show()</c>!
		/// </summary>
		/// <value>The scaling factor (default 100).</value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CurrentScalingFactor
		{
			set
			{
				if (value <= 0 || value > 1000)
				{
					throw new ArgumentOutOfRangeException(nameof(value), "must be greater than 0 and less than 1000");
				}
				_currentScalingFactor = value;
			}
			get { return _currentScalingFactor; }
		}

		#endregion

		#region static methods: ShowHelp, ShowError, ExistsOpenFormInThisThread, ToAsciiString

		/// <summary>
		/// Invokes <c>System.Windows.Forms.Help.ShowHelp</c>; if <c>helpTopic</c> is provided, keyword index help is used.
		/// </summary>
		/// <param name="helpUrl">Path/URL to the compiled Help file (.chm, .hlp).</param>
		/// <param name="helpTopic">Null or a keyword within the Help file to be shown.</param>
		protected void ShowHelp(string helpUrl, string helpTopic)
		{
			using (Form dummyForm = new Form())
			{
				if (!string.IsNullOrEmpty(helpUrl) && !string.IsNullOrEmpty(helpTopic))
				{
					Help.ShowHelp(dummyForm, helpUrl, HelpNavigator.KeywordIndex, helpTopic);
				}
				else
				{
					Help.ShowHelp(dummyForm, helpUrl);
				}
			}
		}

		/// <summary>
		/// Shows a message box with given message and information from the exception.
		/// </summary>
		/// <param name="dlgOwner">The owner of the message box.</param>
		/// <param name="e">The exception with the information to be displayed.</param>
		public static void ShowError(IWin32Window dlgOwner, Exception e)
		{
			var sourceStack = new StackTrace(true);
			ShowError(dlgOwner, e, sourceStack);
		}

		/// <summary>
		/// Shows the error.
		/// </summary>
		/// <param name="dlgOwner">The owner of the message box.</param>
		/// <param name="e">The exception with the information to be displayed.</param>
		/// <param name="sourceStack">This information is currently discarded.</param>
		public static void ShowError(IWin32Window dlgOwner, Exception e, StackTrace sourceStack)
		{
			UserException exception = GetUserException(e);
			if (exception != null)
			{
				ShowError(dlgOwner, exception.Message, exception.InnerException, exception.HelpLink, exception.HelpCommand, exception.HelpParam);
			}
			else
			{
				ShowError(dlgOwner, e.Message);
			}
		}

		/// <summary>
		/// Gets the user error description.
		/// </summary>
		/// <param name="e">The exception with the information to be evaluated.</param>
		/// <returns><see cref="UserException"/> or null.</returns>
		public static UserException GetUserException(Exception e)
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

		/// <summary>
		/// Shows the error message box with a help button.
		/// </summary>
		/// <param name="dlgOwner">The owner of the message box.</param>
		/// <param name="message">The message text to be shown.</param>
		/// <param name="helpFilePath">Path/URL to the Help file.</param>
		/// <param name="helpCommand">The <c>Help.ShowHelp</c> command argument.</param>
		/// <param name="helpParam">The help param used for Help.ShowHelp.</param>
		public static void ShowError(IWin32Window dlgOwner, string message, string helpFilePath, HelpNavigator helpCommand, string helpParam)
		{
			if (helpCommand == HelpNavigator.AssociateIndex)
			{
				helpParam = ToAsciiString(helpParam);
			}
			if (dlgOwner == null && !ExistsOpenFormInThisThread())
			{
				using (Form dummyForm = new Form())
				{
					MessageBox.Show(dummyForm, message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0, helpFilePath, helpCommand, helpParam);
				}
			}
			else
			{
				MessageBox.Show(dlgOwner, message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1, 0, helpFilePath, helpCommand, helpParam);
			}
		}

		/// <summary>
		/// Determines whether there is a form, which does not require cross-thread invocation, among all open forms.
		/// </summary>
		/// <returns>true or false.</returns>
		private static bool ExistsOpenFormInThisThread()
		{
			foreach (Form f in Application.OpenForms)
			{
				if (!f.InvokeRequired)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Shows the error message box.
		/// </summary>
		/// <param name="dlgOwner">The owner of the message box.</param>
		/// <param name="message">The message text to be shown.</param>
		public static void ShowError(IWin32Window dlgOwner, string message)
		{
			MessageBox.Show(dlgOwner, message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Shows the error message box.
		/// </summary>
		/// <param name="dlgOwner">The owner of the message box.</param>
		/// <param name="message">The message text to be shown.</param>
		/// <param name="helpParam">The string which is to be searched for in help file (Help.ShowHelp used
		/// with HelpNavigator.AssociateIndex).</param>
		public static void ShowError(IWin32Window dlgOwner, string message, string helpParam)
		{
			ShowError(dlgOwner, message, null, null, HelpNavigator.AssociateIndex, helpParam);
		}

		/// <summary>
		/// Displays an error message box with the messages of the exception chain appended to the message.
		/// </summary>
		/// <param name="dlgOwner">The owner of the message box.</param>
		/// <param name="message">The message to display.</param>
		/// <param name="innerException">
		/// An <see cref="Exception"/> whose exception chain is to be displayed as part of the error message.
		/// </param>
		/// <param name="helpFilePath">
		/// Path/URL to the compiled Help file (.chm, .hlp).
		/// </param>
		/// <param name="helpCommand">The <see cref="HelpNavigator"/> command argument to be used for the help context.
		///  </param>
		/// <param name="helpParam">
		/// An additional string/keyword to be used for the help. When neither it nor <c>helpFilePath</c>
		/// is provided, no help is offered.
		/// </param>
		public static void ShowError(IWin32Window dlgOwner, string message, Exception innerException,
			string helpFilePath, HelpNavigator helpCommand, string helpParam)
		{
			var exceptionsMessages = new StringBuilder();

			while (innerException != null)
			{
				if (exceptionsMessages.Length > 0)
				{
					exceptionsMessages.Append(" - ");
				}

				exceptionsMessages.Append(innerException.Message);
				innerException = innerException.InnerException;
			}

			if (exceptionsMessages.Length > 0)
			{
				message += "\r\n\r\n(" + exceptionsMessages.ToString().TrimEnd('\n', '\r') + ")";
			}

			if (helpFilePath != null || helpParam != null)
			{
				ShowError(dlgOwner, message, helpFilePath, helpCommand, helpParam);
			}
			else
			{
				ShowError(dlgOwner, message);
			}
		}

		/// <summary>
		/// Shows the error message box with the messages of the exception chain appended to the message.
		/// </summary>
		/// <param name="dlgOwner">The owner of the message box.</param>
		/// <param name="message">The message text to be shown.</param>
		/// <param name="innerException">The inner exception containing info on (e.g. thrown by some library),
		/// which will be appended to <c>message</c>.</param>
		public static void ShowError(IWin32Window dlgOwner, string message, Exception innerException)
		{
			ShowError(dlgOwner, message, innerException, null, HelpNavigator.AssociateIndex, null);
		}

		/// <summary>
		/// Packs the Windows-1250 bytes of a string pairwise into characters.
		/// </summary>
		/// <param name="unicodeString">A string possibly containing arbitraty characters, including Unicode ones.</param>
		/// <returns>The converted string.</returns>
		private static string ToAsciiString(string unicodeString)
		{
			var bytes = Encoding.GetEncoding(1250).GetBytes(unicodeString);
			var sb = new StringBuilder();
			for (int i = 0; i < (bytes.Length + 1) / 2; i++)
			{
				int c = bytes[i * 2];
				if (2 * i + 1 < bytes.Length)
				{
					c += bytes[2 * i + 1] * 256;
				}
				sb.Append((char)c);
			}
			return sb.ToString();
		}

		#endregion

		#region event handlers & relevant methods: SetVisibleCore, OnLoad, OnClosed

		/// <summary>
		/// Shows (sets the visibility to <c>true</c>) or hides the control.
		/// Responsible for the custom form scaling (only for shown forms).
		/// </summary>
		/// <param name="value">The desired visibility state.</param>
		[Obsolete("Override OnShowing instead", true)]
		protected override void SetVisibleCore(bool value)
		{
			if (value && !DesignMode)
			{
				PerformCustomScaling(null);
			}
			if (value)
			{
				OnShowing(EventArgs.Empty);
			}
			base.SetVisibleCore(value);
		}

		/// <summary>
		/// Overriden Application.OnLoad in order to select the first control for initial keyboard focus.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			SelectNextControl(this, true, true, true, false); // fokus do prvního tabstoppu
			base.OnLoad(e);
		}

		/// <summary>
		/// Raises the <see cref="Showing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnShowing(EventArgs e)
		{
			if (!DesignMode)
			{
				RestoreUserPreferences();
			}
			Showing?.Invoke(this, e);
		}

		/// <summary>
		/// The <see cref="Showing"/> event is raised from <see cref="OnShowing"/> which
		/// is called before the form becomes visible (before Show() returns after having
		/// called <see cref="Form.OnLoad"/> and then SetVisibleCore().
		/// Also note that it might not get raised if overriden SetVisibleCore() does something funny.
		/// </summary>
		public event EventHandler Showing;

		/// <summary>
		/// Overriden Application.OnClosed in order persist location, size and window state.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (!DesignMode)
			{
				SaveUserPreferences();
			}
		}

		#endregion

		#region methods related to custom form scaling: PerformCustomScaling, ScaleFont

		/// <summary>
		/// Scales control (including font) using the operation <c>scale(),</c> also possibly taking
		/// the custom scaling factor into account.
		/// </summary>
		/// <param name="cntrl">The control to be scaled (this form is used when <c>cntrl</c> = null).</param>
		public void PerformCustomScaling(Control cntrl)
		{
			float factor = CurrentScalingFactor / 100.0f;
			float scaleFactor = factor;
			if (cntrl == null)
			{
				cntrl = this;
				scaleFactor = factor / _performedCustomScalingFactor;
			}
			if (Math.Round(scaleFactor, 4) == 1 && cntrl == null)
			{
				return; // no scaling
			}
			cntrl.Scale(new SizeF(scaleFactor, scaleFactor));
			ScaleFont(cntrl, scaleFactor);
			if (cntrl == this)
			{
				_performedCustomScalingFactor = factor;
			}
		}

		/// <summary>
		/// Scales controls' fonts forcefully.
		/// </summary>
		/// <param name="cntrl">The control whose font is to be scaled.</param>
		/// <param name="factor">The scaling factor.</param>
		private void ScaleFont(Control cntrl, float factor)
		{
			// can't simply do	cntrl.Font = GetScaledFont(cntrl.Font,scaleFactor,scaleFactor);
			// because this leads to scaling each font multiple times
			// must make list with visual controls and each font size in advance
			var ht = new HybridDictionary();
			FillHashtableOfFontSizes(ht, cntrl);
			// now do the scaling using list
			ScaleControlFont(ht, cntrl, factor);
		}

		/// <summary>
		/// Puts a control and its child controls to the given hashtable along with control's current font size.
		/// </summary>
		/// <param name="ht">The <see cref="IDictionary"/> where to put controls and font sizes to (hashtable).</param>
		/// <param name="ctl">The control whose font as well as child controls are to be put to the hashtable.</param>
		private void FillHashtableOfFontSizes(IDictionary ht, Control ctl)
		{
			ht[ctl] = ctl.Font.Size;
			foreach (Control innerControl in ctl.Controls)
			{
				FillHashtableOfFontSizes(ht, innerControl);
			}
		}

		/// <summary>
		/// Performs the font scaling assuming original font sizes are stored in a given hashtable.
		/// </summary>
		/// <param name="ht">The hashtable with controls and original font sizes.</param>
		/// <param name="ctl">The control which is to be font scaled (recursively).</param>
		/// <param name="factor">The font scaling factor.</param>
		private void ScaleControlFont(IDictionary ht, Control ctl, float factor)
		{
			if (ht[ctl] != null && ctl.Font.Size == (float)ht[ctl])
			{
				ctl.Font = GetScaledFont(ctl.Font, factor);
			}

			foreach (Control innerControl in ctl.Controls)
			{
				ScaleControlFont(ht, innerControl, factor);
			}
		}

		/// <summary>
		/// Takes one font and performs the scaling.
		/// </summary>
		/// <param name="fontOrg">The original font.</param>
		/// <param name="factor">The scaling factor.</param>
		/// <returns>A new - scaled font.</returns>
		private Font GetScaledFont(Font fontOrg, float factor)
		{
			return new Font(fontOrg.FontFamily, fontOrg.Size * factor, fontOrg.Style, fontOrg.Unit, fontOrg.GdiCharSet, fontOrg.GdiVerticalFont);
		}

		#endregion

		#region getting DPI and combining it with an assumption of the scaling factor

		/// <summary>
		/// Gets the DPI settings of the system.
		/// </summary>
		/// <returns>The system's DPI.</returns>
		public static Size GetCurrentSystemDpi()
		{
			using (var frm = new Form())
			{
				frm.AutoScaleMode = AutoScaleMode.Dpi;
				SizeF autoScaleDimensions = frm.CurrentAutoScaleDimensions;
				return autoScaleDimensions.ToSize();
			}
		}

		/// <summary>
		/// Gets the DPI taking into accont the assumed zoom factor.
		/// </summary>
		public SizeF GetCombinedDpi()
		{
			SizeF dpi = GetCurrentSystemDpi();
			float factor = CurrentScalingFactor / 100.0f;
			dpi.Width *= factor;
			dpi.Height *= factor;
			return dpi;
		}

		#endregion

		#region methods performing saving and restoring the preferences: Save/RestoreUserPreferences, etc.

		/// <summary>
		/// Saves preferences.
		/// </summary>
		protected virtual FormPreferencesWrapper SaveUserPreferences()
		{
			if (AutoPersistBounds)
			{
				return SaveWindowStateSizeAndLocation();
			}
			return null;
		}

		/// <summary>
		/// Restores preferences.
		/// </summary>
		protected virtual FormPreferencesWrapper RestoreUserPreferences()
		{
			if (AutoPersistBounds)
			{
				return RestoreWindowStateSizeAndLocation();
			}
			return null;
		}

		/// <summary>
		/// Defines unique storage key. The key is completly formed automatically from
		/// the control's type names if no names are specified explicitly.
		/// </summary>
		private string CreatePreferencesKey()
		{
			// use controls' Name properties if set, otherwise the type name
			StringBuilder key = new StringBuilder();

			string delimiter = "";
			Control cntrl = this;
			while (cntrl != null)
			{
				key.Append(delimiter);
				if (string.IsNullOrEmpty(cntrl.Name))
				{
					key.Append(cntrl.GetType().Name);
				}
				else
				{
					key.Append(cntrl.Name);
				}
				delimiter = "@";
				if (cntrl is Form form && form.Owner != null)
				{
					cntrl = form.Owner;
				}
				else
				{
					cntrl = cntrl.Parent;
				}
				// if the owner forms has user prefs key, use it to distinguish the user prefs
				// from other possible users of the same form (do not use type name, use
				// custom user prefs key instead), and finish the iteration
				if (cntrl is FormBase formBase && !string.IsNullOrEmpty(formBase.CustomPreferencesKey))
				{
					key.Append(delimiter);
					key.Append(formBase.CustomPreferencesKey);
					break;
				}
			}
			return key.ToString();
		}

		/// <summary>
		/// Saves the window state, location and size to the the user preferences.
		/// </summary>
		private FormPreferencesWrapper SaveWindowStateSizeAndLocation()
		{
			// if store is null, do nothing
			IUserPreferencesPersistor store = UIHelper.GetUserPreferencesPersistor();
			if (store == null)
			{
				return null;
			}
			string key = CustomPreferencesKey;
			if (string.IsNullOrEmpty(key))
			{
				key = CreatePreferencesKey();
			}
			// use the handling wrapper
			FormPreferencesWrapper prefs = new FormPreferencesWrapper(key, store);

			// get Normal bounds if not normal state
			Rectangle bounds;
			if (WindowState == FormWindowState.Normal)
			{
				bounds = Bounds;
			}
			else
			{
				bounds = RestoreBounds;
			}

			// if there is an owner form, convert the save/restored location to the owner coordinates
			if (Owner != null && !IsMdiChild && Parent == null)
			{
				bounds.Location -= (Size)Owner.Location;
			}

			// also save the DPI settings for consistency
			SizeF scaleSizeTempCurrentDpi = GetCurrentSystemDpi();
			SizeF scaleSizeTemp = scaleSizeTempCurrentDpi;
			float factor = CurrentScalingFactor;
			scaleSizeTemp.Width *= factor;
			scaleSizeTemp.Height *= factor;

			// save the data to the preferences by wrapper
			prefs["WindowState"] = ConversionHelper.ToString(WindowState);
			prefs["RelativeBounds"] = ConversionHelper.ToString(bounds);
			prefs["DPI"] = ConversionHelper.ToString(scaleSizeTemp);

			// store the data
			prefs.Save();

			return prefs;
		}

		/// <summary>
		/// Restores the window state, location and size from the the user preferences.
		/// </summary>
		private FormPreferencesWrapper RestoreWindowStateSizeAndLocation()
		{
			IUserPreferencesPersistor store = UIHelper.GetUserPreferencesPersistor();
			if (store == null)
			{
				return null;
			}
			string key = CustomPreferencesKey;
			if (string.IsNullOrEmpty(key))
			{
				key = CreatePreferencesKey();
			}
			FormPreferencesWrapper prefs = new FormPreferencesWrapper(key, store);

			// restore also the location and the size individually, if present; restore then also the windowstate

			string geometry = prefs["RelativeBounds"];
			if (!string.IsNullOrEmpty(geometry))
			{
				Rectangle rect = ConversionHelper.ToRectangle(geometry);
				// if the system DPI does not match the previous one, the bounds are rescaled
				bool scale = false;
				geometry = prefs["DPI"];
				if (!string.IsNullOrEmpty(geometry))
				{
					SizeF storedDpi = ConversionHelper.ToSizeF(geometry);

					SizeF scaleSizeTempCurrentDpi = GetCurrentSystemDpi();
					SizeF scaleSizeTemp = scaleSizeTempCurrentDpi;
					float factor = CurrentScalingFactor;
					scaleSizeTemp.Width *= factor;
					scaleSizeTemp.Height *= factor;

					if (scaleSizeTemp != storedDpi)
					{
						scale = true;
						float ratioX = scaleSizeTemp.Width / storedDpi.Width;
						float ratioY = scaleSizeTemp.Height / storedDpi.Height;
						rect.X = (int)(rect.X * ratioX + 0.5f);
						rect.Y = (int)(rect.Y * ratioY + 0.5f);
						rect.Width = (int)(rect.Width * ratioX + 0.5f);
						rect.Height = (int)(rect.Height * ratioY + 0.5f);
					}
				}

				// if there is an owner form, convert the save/restored location to the owner coordinates
				if (Owner != null && !IsMdiChild && Parent == null)
				{
					rect.Location += (Size)Owner.Location;
				}

				if (scale)
				{
					// we can not Bounds=rect here since it would not keep the ratio;
					// we only take the size into account
					Size = rect.Size;
				}
				else if (rect != Bounds)
				{
					// do not change size and location if the visible part is too small (50x50 pixels)
					Rectangle inter = Screen.FromRectangle(rect).Bounds;
					inter.Intersect(rect);
					if (inter.Width > 50 && inter.Height > 50)
					{
						Bounds = rect;
						// also force manual positioning due to the subsequent display
						StartPosition = FormStartPosition.Manual;
					}
				}
			}

			// independently, restore the window state, unless this is a maximized MDI child
			if (!IsMdiChild || WindowState != FormWindowState.Maximized)
			{
				geometry = prefs["WindowState"];
				if (!string.IsNullOrEmpty(geometry))
				{
					FormWindowState fws = ConversionHelper.ToFormWindowState(geometry);
					if (fws != FormWindowState.Minimized)
					{ // do not restore to minimized state, it could be bad during next start of a process
						WindowState = fws;
					}
				}
			}

			return prefs;
		}

		/// <summary>
		/// Deletes the window state, location and size from the the user preferences.
		/// </summary>
		private FormPreferencesWrapper DeleteWindowStateSizeAndLocation()
		{
			IUserPreferencesPersistor store = UIHelper.GetUserPreferencesPersistor();
			if (store == null)
			{
				return null;
			}
			string key = CustomPreferencesKey;
			if (string.IsNullOrEmpty(key))
			{
				key = CreatePreferencesKey();
			}
			FormPreferencesWrapper prefs = new FormPreferencesWrapper(key, store);

			// delete the data from the prefs storage
			prefs["WindowState"] = null;
			prefs["RelativeBounds"] = null;
			prefs["DPI"] = null;

			prefs.Save();

			return prefs;
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FormBase
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Name = "FormBase";
			this.Text = "FormBase";
			this.ResumeLayout(false);

		}
		#endregion

	}
}
