/*
 * Shows a borderless notification bubble that pages through a list of HTML documents in an
 * embedded browser, one at a time. SetDocument is the single entry point: paging, closing one
 * document or closing all of them edits the shared list or index and calls it again. It then picks
 * the skin, hyperlink, counter and HTML, and closes the form once the list is empty. A user-chosen
 * size step is read from the preferences persistor on first show, multiplied into the scaling
 * factor and browser zoom, and written back on close. Links clicked inside the HTML are cancelled
 * and handed to the shell, and dragging the header moves the window.
 */
namespace VALVIVEX.Tools.UI.Bubble.Version2
{
  #region << using >>

  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Drawing;
  using System.Windows.Forms;
  using VALVIVEX.Tools.UI.Common;
  using VALVIVEX.Tools.UI.Properties;

  #endregion

  /// <summary>
  /// Okno "bubliny" pro zobrazení uživatelských notifikací.
  /// </summary>
  internal partial class BubbleForm2 : BubbleFormBase
  {
    /// <summary>
    /// Box of SystemInformation.DragSize centred on the header press point; Rectangle.Empty means
    /// no press is pending.
    /// </summary>
    private Rectangle _dragBoxFromMouseDown = Rectangle.Empty;
    /// <summary>
    /// Set once the mouse leaves the drag box with the left button down, and cleared on mouse up.
    /// </summary>
    private bool _isDragging;
    /// <summary>
    /// -1 means no document is shown; SetDocument otherwise keeps it within 0..count-1.
    /// </summary>
    private int _currentDocumentIndex = -1;
    /// <summary>
    /// Holds the caller's list itself, so Close_Click and CloseAll_Click remove items from that
    /// same list object.
    /// </summary>
    private List<IBubbleDocument> _documents = null;
    /// <summary>
    /// True only while SetHtmlContent assigns DocumentText, so webBrowser_Navigating lets that load
    /// through.
    /// </summary>
    private bool _settingHtml = false;
    /// <summary>
    /// Starts at Default, so a first SetSkin(BubbleSkin.Default) changes nothing and the designer
    /// look stays.
    /// </summary>
    private BubbleSkin _currentSkin = BubbleSkin.Default;

    /// <summary>
    /// Stays null until the first OnShowing; OnClosed, btnSettings_Click and
    /// contextMenuStrip_ItemClicked read .Value and rely on that call having run.
    /// </summary>
    private UserScalingEnum? _userScaling = null;

    public BubbleForm2() : base()
    {
      InitializeComponent();
      // Bounds persistence stays off until OnShowing finds the window has no explicit start
      // position.
      this.AutoPersistBounds = false;
      this.lblTitle.Text = Resources.INFORMATION;
      this.btnCloseAll.Text = Resources.CLOSE_ALL;
      this.lblHyperlink.Text = Resources.MORE_INFORMATION;
      this.miSmall.Text = Resources.SMALLER_BUBBLE_SIZE;
      this.miNormal.Text = Resources.NORMAL_BUBBLE_SIZE;
      this.miBig.Text = Resources.BIGGER_BUBBLE_SIZE;
      this.miExtraBig.Text = Resources.BIGGEST_BUBBLE_SIZE;
      // The designer colours of the hide and close buttons are kept here so
      // SetButtonsOriginalColors can restore them after a news skin recolours the buttons.
      org_btnHide_BackColor = this.btnHide.BackColor;
      org_btnHide_MouseOverBackColor = this.btnHide.FlatAppearance.MouseOverBackColor;
      org_btnHide_MouseDownBackColor = this.btnHide.FlatAppearance.MouseDownBackColor;
      org_btnClose_BackColor = this.btnClose.BackColor;
      org_btnClose_MouseOverBackColor = this.btnClose.FlatAppearance.MouseOverBackColor;
      org_btnClose_MouseDownBackColor = this.btnClose.FlatAppearance.MouseDownBackColor;
    }

    #region << Base Methods >>

    protected override void OnShowing(EventArgs e)
    {
      base.OnShowing(e);
      // The stored scaling is loaded only once per form instance, so later shows keep whatever the
      // user picked from the settings menu.
      if (!_userScaling.HasValue)
      {
        _userScaling = UserScalingEnum.Normal;
        var persistor = UserPreferencesPersistor;
        if (persistor != null)
        {
          var key = this.CustomPreferencesKey;
          // A missing key is created and stored back on the form, so OnClosed later writes to the
          // same key.
          if (String.IsNullOrEmpty(key))
            key = this.CustomPreferencesKey = this.CreatePreferencesKey();
          var value = persistor[key, "UserScaling"];
          UserScalingEnum parsed;
          // Normal needs no rescaling, so PerformCustomScaling runs only for a stored non-Normal
          // value that parses.
          if (value != null && Enum.TryParse(value, out parsed) && parsed != UserScalingEnum.Normal)
          {
            _userScaling = parsed;
            this.PerformCustomScaling();
          }
        }
      }
      // Only a window with no explicit position gets restored or default bounds; callers that set
      // a position keep it.
      if (this.StartPosition == FormStartPosition.WindowsDefaultLocation)
      {
        this.AutoPersistBounds = true;
        this.RestoreUserPreferences();
        // Still WindowsDefaultLocation means RestoreUserPreferences did not set a position, so the
        // bubble goes 50 px in from the bottom-right of the primary working area, e.g. area
        // 1920x1040 and form 500x340 give (1370, 650).
        if (this.StartPosition == FormStartPosition.WindowsDefaultLocation)
        {
          Rectangle area = Screen.PrimaryScreen.WorkingArea;
          this.Location = new Point(area.Right - this.Width - 50, area.Bottom - this.Height - 50);
          this.StartPosition = FormStartPosition.Manual;
        }
      }
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      var persistor = UserPreferencesPersistor;
      if (persistor != null)
      {
        var key = this.CustomPreferencesKey;
        if (key != null)
        {
          // Normal is written as null and any other step by its enum name, which OnShowing parses
          // back.
          persistor[key, "UserScaling"] = _userScaling.Value == UserScalingEnum.Normal
            ? null
            : _userScaling.Value.ToString();
          persistor.Save();
        }
      }
    }

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
      base.ScaleControl(factor, specified);
      // The field is null until InitializeComponent assigns it, so scaling calls before that are
      // skipped.
      if (this.webBrowser != null)
      {
        var sysDpi = UIHelper.GetCurrentSystemDpi().Width;
        var dpiFactor = sysDpi / 96f;
        var udf = this.CustomScalingFactor;
        // Zoom percent is 100 times the system DPI ratio times the custom factor, rounded by
        // adding 0.5 before truncation: 144 DPI gives 1.5, with factor 1.2 that is 180 plus 0.5,
        // truncated to 180.
        this.webBrowser.ZoomLevel = (int)(0.5f + 100f * dpiFactor * udf);
      }
    }

    protected override Boolean ProcessDialogKey(Keys keyData)
    {
      Boolean handled = false;
      var keyCode = keyData & Keys.KeyCode;
      // Alt+Z is queued with BeginInvoke so key handling finishes before the list is cleared and
      // the form closes.
      if (keyData == (Keys.Z | Keys.Alt))
      {
        this.BeginInvoke((MethodInvoker) this.btnCloseAll.PerformClick);
        handled = true;
      }
      else if (keyData == Keys.Left || keyCode == Keys.Oemcomma)
      {
        btnPrev.PerformClick();
        handled = true;
      }
      else if (keyData == Keys.Right || keyCode == Keys.OemPeriod)
      {
        btnNext.PerformClick();
        handled = true;
      }
      if (!handled)
        handled = base.ProcessDialogKey(keyData);
      return handled;
    }

    protected override Single CustomScalingFactor
    {
      // The integer value of the user step is read as a percent of the base factor, e.g. base 1.0
      // and a value of 150 give 1.5; with no step loaded Normal is used.
      get { return base.CustomScalingFactor*(int)(_userScaling ?? UserScalingEnum.Normal)/100f; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Int32 CurrentDocumentIndex
    {
      get { return _currentDocumentIndex; }
      // Setting goes through SetDocument, which clamps, so paging past either end leaves the same
      // document shown.
      protected set { this.SetDocument(_documents, value); }
    }

    public string ConfigurationKey
    {
      get { return this.GetType().Name; }
    }

    public override void SetDocument(List<IBubbleDocument> documents, Int32 documentIndex)
    {
      var docsCount = documents?.Count ?? 0;
      // Clamps into 0..count-1: with 3 documents, 5 becomes 2 and -1 becomes 0; with none, Min(0,
      // -1) gives -1 and the empty branch runs.
      documentIndex = Math.Min(Math.Max(documentIndex, 0), docsCount - 1);
      _documents = documents;
      if (documentIndex >= 0)
      {
        var doc = documents[documentIndex];
        SetSkin(doc.Skin);
        if (String.IsNullOrWhiteSpace(doc.Hyperlink))
        {
          this.lblHyperlink.Tag = null;
          this.lblHyperlink.Visible = false;
        }
        else
        {
          this.lblHyperlink.Tag = doc.Hyperlink;
          this.lblHyperlink.Visible = true;
        }
        // The hyperlink is stored in the label's Tag, where Hyperlink_LinkClicked reads it.
        this.SetHtmlContent(doc.HtmlContent);
      }
      else
      {
        this.SetSkin(BubbleSkin.Default);
        this.lblHyperlink.Tag = null;
        this.lblHyperlink.Visible = false;
        this.SetHtmlContent(String.Empty);
      }
      // The field must be set before the counter text is built, because that text reads the
      // CurrentDocumentIndex property; an empty list shows "0/0".
      _currentDocumentIndex = documentIndex;
      this.lblRecNum.Text = $"{CurrentDocumentIndex + 1}/{docsCount}";
      // Close-all is only offered with two or more documents; otherwise its text is blanked and
      // the button disabled.
      if (docsCount > 1)
      {
        this.btnCloseAll.Text = Resources.CLOSE_ALL;
        this.btnCloseAll.Enabled = true;
      }
      else
      {
        this.btnCloseAll.Text = String.Empty;
        this.btnCloseAll.Enabled = false;
      }
      // An empty or null list ends the bubble with DialogResult.Cancel.
      if (docsCount < 1)
      {
        this.DialogResult = DialogResult.Cancel;
        this.Close();
      }
      else if (this.ContainsFocus)
        this.BeginInvoke((MethodInvoker)(() => { this.webBrowser.Focus(); this.webBrowser.Document?.Focus(); }));
    }

    private void SetHtmlContent(String html)
    {
      html = html ?? String.Empty;
      // Identical HTML is not reassigned, so paging to equal content does not reload the browser.
      if (this.webBrowser.DocumentText != html)
      {
        try
        {
          _settingHtml = true;
          this.webBrowser.AllowNavigation = false;
          this.webBrowser.DocumentText = html;
        }
        finally
        {
          _settingHtml = false;
          this.webBrowser.AllowNavigation = true;
        }
      }
    }

    #endregion

    #region << Events >>

    private void Hide_Click(Object sender, EventArgs e)
    {
      // Hiding closes the window but leaves the document list untouched.
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void Close_Click(Object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // Removes the shown document and shows the same index again, which SetDocument clamps: at
        // index 2 of 3, removal leaves 2 documents and index 1 is shown; removing the last one
        // closes the form.
        _documents?.RemoveAt(_currentDocumentIndex);
        this.SetDocument(_documents, _currentDocumentIndex);
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
      Cursor.Current = Cursors.Default;
    }

    private void CloseAll_Click(Object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        _documents?.Clear();
        // After Clear the count is 0, so SetDocument takes the empty branch and closes the form.
        this.SetDocument(_documents, -1);
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
      Cursor.Current = Cursors.Default;
    }

    private void Hyperlink_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        var href = this.lblHyperlink.Tag as string;
        // Only absolute http, https or mailto addresses are opened; after opening, the bubble
        // closes.
        if (href != null && !String.IsNullOrWhiteSpace(href) && IsOpenableUrl(href))
        {
          ShellUtility.OpenUrl(href);
          this.Close();
        }
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
      Cursor.Current = Cursors.Default;
    }

    private void Header_MouseDown(Object sender, MouseEventArgs e)
    {
      // Remember the point where mouse down occurred. 
      // The DragSize indicates the size that the mouse can move before a drag event should be started.                
      Size dragSize = SystemInformation.DragSize;
      // Create a rectangle using the DragSize, with the mouse position being at the center of the rectangle.
      _dragBoxFromMouseDown = new Rectangle(
        new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
    }

    private void Header_MouseMove(Object sender, MouseEventArgs e)
    {
      // Comparing against the flag handles e.Button holding several buttons at once.
      var ml = MouseButtons.Left;
      // mezi stiskem levého tlačítka myši a pohybem myši po jednotlivých pixelech       
      // je obvykle o několik pixelů posunu víc, zde zaznamenáme delší odstup myši
      if (!_isDragging && ((e.Button & ml) == ml) && (_dragBoxFromMouseDown != Rectangle.Empty) &&
          !_dragBoxFromMouseDown.Contains(e.X, e.Y))
        _isDragging = true;
      if (_isDragging)
      {
        // The box centre is the press point, so the offset from it to the cursor moves the form
        // and keeps the grabbed point under the mouse: DragSize 4x4 pressed at (100,20) gives box
        // (98,18), centre (100,20), and a move to (107,22) shifts the form by (7,2).
        var mousePos = this.Mid(_dragBoxFromMouseDown);
        var pt = new Size(e.Location) - new Size(mousePos);
        this.Location += pt;
      }
    }

    private void Header_MouseUp(Object sender, MouseEventArgs e)
    {
      // Clearing the box stops a later move without a new press from starting a drag.
      _isDragging = false;
      _dragBoxFromMouseDown = Rectangle.Empty;
    }

    private void Prev_Click(Object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        this.CurrentDocumentIndex = this.CurrentDocumentIndex - 1;
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
      Cursor.Current = Cursors.Default;
    }

    private void Next_Click(Object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        this.CurrentDocumentIndex = this.CurrentDocumentIndex + 1;
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
      Cursor.Current = Cursors.Default;
    }

    private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
      // Loads started by SetHtmlContent pass; any other navigation except about:blank is cancelled
      // and opened outside the browser.
      if (!_settingHtml)
      {
        if (!"about:blank".Equals(e?.Url?.ToString(), StringComparison.OrdinalIgnoreCase))
        {
          try
          {
            e.Cancel = true;
            this.webBrowser.Stop();
            var url = e.Url.ToString();
            // The docportal openurlextern prefix is stripped so the address after it can be
            // checked and opened.
            if (url.StartsWith("docportal://dpbrowserplugin/openurlextern?"))
              url = url.Substring("docportal://dpbrowserplugin/openurlextern?".Length);
            // Any address that is not absolute http, https or mailto is dropped after being
            // cancelled.
            if (IsOpenableUrl(url))
              ShellUtility.OpenUrl(url);
          }
          catch (Exception ex)
          {
            this.ShowErrorEx(ex);
          }
        }
      }
    }

    private void webBrowser_DocumentCompletedExceptionOccurred(Object sender, ExceptionEventArgs e)
    {
      // Marking it handled stops further handling of the exception; the user sees it with the
      // stack of its source.
      e.Handled = true;
      this.ShowErrorEx(e.Exception, e.SourceStackTrace);
    }

    private void webBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      try
      {
        // The designer turns off browser shortcuts, so Ctrl+C is mapped to a copy here.
        if (e.KeyData == (Keys.C | Keys.Control))
          this.webBrowser.ExecCopy(true);
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
    }

    /// <summary>
    /// Context menu nastavení velikostí bublin.
    /// </summary>
    private void btnSettings_Click(Object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // The menu check marks mirror the current step; exactly one item is checked for the four
        // known steps.
        var scaling = _userScaling.Value;
        this.miSmall.Checked = (scaling == UserScalingEnum.Smaller);
        this.miNormal.Checked = (scaling == UserScalingEnum.Normal);
        this.miBig.Checked = (scaling == UserScalingEnum.Bigger);
        this.miExtraBig.Checked = (scaling == UserScalingEnum.Biggest);
        // The menu opens at the cursor, converted to button coordinates because the button is
        // passed as the owner.
        this.contextMenuStrip.Show(btnSettings, this.btnSettings.PointToClient(Cursor.Position));
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
      Cursor.Current = Cursors.Default;
    }

    private void contextMenuStrip_ItemClicked(Object sender, ToolStripItemClickedEventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        this.contextMenuStrip.Close(ToolStripDropDownCloseReason.ItemClicked);
        var oldScaling = _userScaling.Value;
        // Item tags map to scaling steps; any unknown tag falls back to Normal.
        switch (e.ClickedItem.Tag.ToString())
        {
          case  "SMALL":
            _userScaling = UserScalingEnum.Smaller;
            break;
          case "NORMAL":
            _userScaling = UserScalingEnum.Normal;
            break;
          case "BIG":
            _userScaling = UserScalingEnum.Bigger;
            break;
          case "EXTRA_BIG":
            _userScaling = UserScalingEnum.Biggest;
            break;
          default:
            _userScaling = UserScalingEnum.Normal;
            break;
        }
        // Rescaling runs only when the step actually changed, so choosing the checked item does
        // nothing.
        if (_userScaling.Value != oldScaling)
          this.PerformCustomScaling();
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Context menu WebBrowsera.
    /// </summary>
    private void cmWebBrowser_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      try
      {
        // The DOM is read late-bound; copy is enabled only when a selection exists and its Type is
        // not "None".
        dynamic domDocument = this.webBrowser.Document?.DomDocument;
        dynamic selection = domDocument?.selection;
        this.miCopy.Enabled = ((object)selection != null) && !"None".Equals(selection.Type, StringComparison.OrdinalIgnoreCase);
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
    }

    private void cmWebBrowser_Closed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      // Copy is re-enabled after each close; Opening sets it again the next time the menu opens.
      this.miCopy.Enabled = true;
    }

    private void cmWebBrowser_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        this.cmWebBrowser.Close(ToolStripDropDownCloseReason.ItemClicked);
        // The cancel item has no tag, so it matches no case and only closes the menu.
        switch (e.ClickedItem.Tag?.ToString())
        {
          case "COPY":
            this.webBrowser.ExecCopy(true);
            break;
          case "SELECT_ALL":
            this.webBrowser.Document.ExecCommand("SelectAll", true, null);
            break;
        }
      }
      catch (Exception ex)
      {
        this.ShowErrorEx(ex);
      }
      Cursor.Current = Cursors.Default;
    }

    #endregion

    #region << Methods >>

    private Point Mid(Rectangle rc)
    {
      // Integer division rounds the centre down for even-sized boxes.
      return new Point((rc.Left + rc.Right) / 2, (rc.Top + rc.Bottom) / 2);
    }

    private static bool IsOpenableUrl(string url)
    {
      Uri uri;
      // Relative or unparsable strings are rejected before the scheme is checked.
      if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
        return false;
      return String.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
        || String.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
        || String.Equals(uri.Scheme, Uri.UriSchemeMailto, StringComparison.OrdinalIgnoreCase);
    }

    private void ShowErrorEx(Exception ex, StackTrace sourceStack = null)
    {
      // Auto-hide and hide-on-deactivate are turned off while the error is shown, since the error
      // window takes focus and the bubble would otherwise hide; both are restored afterwards.
      this.StopAutoHideProcess();
      var autoHideDelay = this.AutoHideDelay;
      this.AutoHideDelay = 0;
      var hideOnDeactivate = this.HideOnDeactivate;
      this.HideOnDeactivate = false;
      if (sourceStack == null)
        ShowError(this, ex);
      else
        ShowError(this, ex, sourceStack);
      this.HideOnDeactivate = hideOnDeactivate;
      this.AutoHideDelay = autoHideDelay;
      // The timer restarts only for a positive delay; a delay of 0 leaves auto-hide off.
      if (this.AutoHideDelay > 0)
        this.StartAutoHideProcess();
    }

    private void SetSkin(BubbleSkin skin)
    {
      // A call with the current skin does nothing, so paging between documents of the same skin
      // keeps the images.
      if (_currentSkin != skin)
      {
        // The images on the icon and title before the switch are collected first and disposed only
        // after the new skin is applied and _currentSkin is set.
        var toDispose = new List<IDisposable>();
        if (this.pbIcon.Image != null)
          toDispose.Add(this.pbIcon.Image);
        if (this.lblTitle.Image != null)
          toDispose.Add(this.lblTitle.Image);
        switch (skin)
        {
          case BubbleSkin.RssMessage:
            this.pnlHeader.BackgroundImage = null;
            this.pbIcon.Image = Resources.icon_rss_zprava_64x32px;
            this.lblTitle.Image = Resources.txt_valvivex_svet_informuje_161x32px;
            this.lblTitle.Text = String.Empty;
            this.pbIcon.Visible = this.lblTitle.Visible = true;
            this.pnlButtons.ForeColor = lblHyperlink.LinkColor = Color.FromArgb(145, 145, 145);
            this.BackColor = Color.FromArgb(0, 51, 102);
            this.SetButtonsOriginalColors();
            break;
          case BubbleSkin.eKontrol:
            this.pnlHeader.BackgroundImage = null;
            this.pbIcon.Image = Resources.icon_b2b_kontrola_64x32px;
            this.lblTitle.Image = Resources.txt_ekontrol_220x32px;
            this.lblTitle.Text = String.Empty;
            this.pbIcon.Visible = this.lblTitle.Visible = true;
            this.pnlButtons.ForeColor = lblHyperlink.LinkColor = Color.FromArgb(145, 145, 145);
            this.BackColor = Color.FromArgb(0, 51, 102);
            this.SetButtonsOriginalColors();
            break;
          case BubbleSkin.ClickBox:
            this.pnlHeader.BackgroundImage = null;
            this.pbIcon.Image = Resources.icon_clickbox_64x32px;
            this.lblTitle.Image = Resources.txt_clickbox_150x32px;
            this.lblTitle.Text = String.Empty;
            this.pbIcon.Visible = this.lblTitle.Visible = true;
            this.pnlButtons.ForeColor = lblHyperlink.LinkColor = Color.FromArgb(145, 145, 145);
            this.BackColor = Color.FromArgb(0, 51, 102);
            this.SetButtonsOriginalColors();
            break;
          case BubbleSkin.InternalInfo:
            this.pnlHeader.BackgroundImage = null;
            this.pbIcon.Image = Resources.icon_interni_informace_w_64x32px;
            this.lblTitle.Image = null;
            this.lblTitle.Text = Resources.INTERNAL_INFORMATION;
            this.pbIcon.Visible = this.lblTitle.Visible = true;
            this.pnlButtons.ForeColor = lblHyperlink.LinkColor = Color.FromArgb(145, 145, 145);
            this.BackColor = Color.FromArgb(100, 100, 100);
            this.SetButtonsOriginalColors();
            break;
          case BubbleSkin.PartnerMessage:
            this.pnlHeader.BackgroundImage = null;
            this.pbIcon.Image = Resources.icon_reklama_w_64x32px;
            this.lblTitle.Image = null;
            this.lblTitle.Text = Resources.PARTNER_MESSAGE;
            this.pbIcon.Visible = this.lblTitle.Visible = true;
            this.pnlButtons.ForeColor = lblHyperlink.LinkColor = Color.FromArgb(7, 55, 104);
            this.BackColor = Color.FromArgb(145, 145, 145);
            this.SetButtonsOriginalColors();
            break;
          // News skins replace the header with a full-width image and hide the icon and title;
          // red, green and yellow recolour the hide and close buttons, while blue keeps the
          // designer colours.
          case BubbleSkin.ValvivexNewsRed:
            this.pnlHeader.BackgroundImage = Resources.title_news_red_500x40px;
            this.pbIcon.Visible = this.lblTitle.Visible = false;
            this.BackColor = Color.FromArgb(244, 244, 244);
            this.btnHide.BackColor = this.btnClose.BackColor = Color.FromArgb(191, 15, 23);
            this.btnHide.FlatAppearance.MouseDownBackColor = this.btnClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(166, 13, 20);
            this.btnHide.FlatAppearance.MouseOverBackColor = this.btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 80, 80);
            break;
          case BubbleSkin.ValvivexNewsGreen:
            this.pnlHeader.BackgroundImage = Resources.title_news_green_500x40px;
            this.pbIcon.Visible = this.lblTitle.Visible = false;
            this.BackColor = Color.FromArgb(244, 244, 244);
            this.btnHide.BackColor = this.btnClose.BackColor = Color.FromArgb(116, 152, 22);
            this.btnHide.FlatAppearance.MouseDownBackColor = this.btnClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(101, 132, 19);
            this.btnHide.FlatAppearance.MouseOverBackColor = this.btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(181, 230, 29);
            break;
          case BubbleSkin.ValvivexNewsBlue:
            this.pnlHeader.BackgroundImage = Resources.title_news_blue_500x40px;
            this.pbIcon.Visible = this.lblTitle.Visible = false;
            this.BackColor = Color.FromArgb(244, 244, 244);
            this.SetButtonsOriginalColors();
            break;
          case BubbleSkin.ValvivexNewsYellow:
            this.pnlHeader.BackgroundImage = Resources.title_news_yellow_500x40px;
            this.pbIcon.Visible = this.lblTitle.Visible = false;
            this.BackColor = Color.FromArgb(244, 244, 244);
            this.btnHide.BackColor = this.btnClose.BackColor = Color.FromArgb(202, 152, 0);
            this.btnHide.FlatAppearance.MouseDownBackColor = this.btnClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(159, 120, 0);
            this.btnHide.FlatAppearance.MouseOverBackColor = this.btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 202, 40);
            break;
          // Covers BubbleSkin.Default and any value not listed above, returning to the plain grey
          // look with the text title.
          default:
            this.pnlHeader.BackgroundImage = null;
            this.pbIcon.Image = this.lblTitle.Image = null;
            this.lblTitle.Text = Resources.INFORMATION;
            this.pbIcon.Visible = this.lblTitle.Visible = true;
            this.pnlButtons.ForeColor = lblHyperlink.LinkColor = Color.FromArgb(7, 55, 104);
            this.BackColor = Color.FromArgb(145, 145, 145);
            this.SetButtonsOriginalColors();
            break;
        }
        _currentSkin = skin;
        toDispose.ForEach(D => D.Dispose());
      }
    }

    /// <summary>
    /// Assigned once in the constructor from the designer's button colours.
    /// </summary>
    private readonly Color org_btnHide_BackColor;
    private readonly Color org_btnHide_MouseOverBackColor;
    private readonly Color org_btnHide_MouseDownBackColor;
    private readonly Color org_btnClose_BackColor;
    private readonly Color org_btnClose_MouseOverBackColor;
    private readonly Color org_btnClose_MouseDownBackColor;

    /// <summary>
    /// Undoes the button recolouring done by the red, green and yellow news skins; every other skin
    /// branch calls it.
    /// </summary>
    private void SetButtonsOriginalColors()
    {
      btnHide.BackColor = org_btnHide_BackColor;
      btnHide.FlatAppearance.MouseOverBackColor = org_btnHide_MouseOverBackColor;
      btnHide.FlatAppearance.MouseDownBackColor = org_btnHide_MouseDownBackColor;
      btnClose.BackColor = org_btnClose_BackColor;
      btnClose.FlatAppearance.MouseOverBackColor = org_btnClose_MouseOverBackColor;
      btnClose.FlatAppearance.MouseDownBackColor = org_btnClose_MouseDownBackColor;

    }
    #endregion << Methods >>
  }
}
