namespace VALVIVEX.Tools.UI.Bubble.Version2
{
  partial class BubbleForm2
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BubbleForm2));
      this.pnlHeader = new System.Windows.Forms.TableLayoutPanel();
      this.lblTitle = new System.Windows.Forms.Label();
      this.pbIcon = new System.Windows.Forms.PictureBox();
      this.btnHide = new System.Windows.Forms.Button();
      this.btnClose = new System.Windows.Forms.Button();
      this.webBrowser = new VALVIVEX.Tools.UI.Bubble.Version2.MyWebBrowser();
      this.cmWebBrowser = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.miSelectAll = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
      this.miCancel = new System.Windows.Forms.ToolStripMenuItem();
      this.pnlButtons = new System.Windows.Forms.TableLayoutPanel();
      this.btnNext = new System.Windows.Forms.Button();
      this.lblRecNum = new System.Windows.Forms.Label();
      this.btnPrev = new System.Windows.Forms.Button();
      this.lblHyperlink = new System.Windows.Forms.LinkLabel();
      this.btnSettings = new System.Windows.Forms.Button();
      this.btnCloseAll = new System.Windows.Forms.Button();
      this.pnlMain = new System.Windows.Forms.Panel();
      this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.miSmall = new System.Windows.Forms.ToolStripMenuItem();
      this.miNormal = new System.Windows.Forms.ToolStripMenuItem();
      this.miBig = new System.Windows.Forms.ToolStripMenuItem();
      this.miExtraBig = new System.Windows.Forms.ToolStripMenuItem();
      this.pnlHeader.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
      this.cmWebBrowser.SuspendLayout();
      this.pnlButtons.SuspendLayout();
      this.pnlMain.SuspendLayout();
      this.contextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlHeader
      // 
      this.pnlHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.pnlHeader.ColumnCount = 4;
      this.pnlHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlHeader.Controls.Add(this.lblTitle, 1, 0);
      this.pnlHeader.Controls.Add(this.pbIcon, 0, 0);
      this.pnlHeader.Controls.Add(this.btnHide, 2, 0);
      this.pnlHeader.Controls.Add(this.btnClose, 3, 0);
      this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlHeader.Location = new System.Drawing.Point(0, 0);
      this.pnlHeader.Name = "pnlHeader";
      this.pnlHeader.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
      this.pnlHeader.RowCount = 1;
      this.pnlHeader.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
      this.pnlHeader.Size = new System.Drawing.Size(500, 40);
      this.pnlHeader.TabIndex = 2;
      this.pnlHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Header_MouseDown);
      this.pnlHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Header_MouseMove);
      this.pnlHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Header_MouseUp);
      // 
      // lblTitle
      // 
      this.lblTitle.Anchor = System.Windows.Forms.AnchorStyles.Left
            | System.Windows.Forms.AnchorStyles.Right;
      this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.lblTitle.ForeColor = System.Drawing.Color.White;
      this.lblTitle.Location = new System.Drawing.Point(72, 4);
      this.lblTitle.Margin = new System.Windows.Forms.Padding(0);
      this.lblTitle.Name = "lblTitle";
      this.lblTitle.Size = new System.Drawing.Size(350, 32);
      this.lblTitle.TabIndex = 0;
      this.lblTitle.Text = "Informace";
      this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Header_MouseDown);
      this.lblTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Header_MouseMove);
      this.lblTitle.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Header_MouseUp);
      // 
      // pbIcon
      // 
      this.pbIcon.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.pbIcon.Location = new System.Drawing.Point(8, 4);
      this.pbIcon.Margin = new System.Windows.Forms.Padding(0, 4, 0, 4);
      this.pbIcon.Name = "pbIcon";
      this.pbIcon.Size = new System.Drawing.Size(64, 32);
      this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.pbIcon.TabIndex = 0;
      this.pbIcon.TabStop = false;
      this.pbIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Header_MouseDown);
      this.pbIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Header_MouseMove);
      this.pbIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Header_MouseUp);
      // 
      // btnHide
      // 
      this.btnHide.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.btnHide.BackColor = System.Drawing.Color.FromArgb(0, 116, 188);
      this.btnHide.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnHide.BackgroundImage")));
      this.btnHide.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
      this.btnHide.FlatAppearance.BorderSize = 0;
      this.btnHide.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 78, 127);
      this.btnHide.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 157, 255);
      this.btnHide.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnHide.Location = new System.Drawing.Point(424, 4);
      this.btnHide.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
      this.btnHide.Name = "btnHide";
      this.btnHide.Size = new System.Drawing.Size(32, 32);
      this.btnHide.TabIndex = 1;
      this.btnHide.TabStop = false;
      this.btnHide.UseVisualStyleBackColor = false;
      this.btnHide.Click += new System.EventHandler(this.Hide_Click);
      // 
      // btnClose
      // 
      this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.btnClose.BackColor = System.Drawing.Color.FromArgb(0, 116, 188);
      this.btnClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnClose.BackgroundImage")));
      this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
      this.btnClose.FlatAppearance.BorderSize = 0;
      this.btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 78, 127);
      this.btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 157, 255);
      this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnClose.Location = new System.Drawing.Point(460, 4);
      this.btnClose.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(32, 32);
      this.btnClose.TabIndex = 2;
      this.btnClose.TabStop = false;
      this.btnClose.UseVisualStyleBackColor = false;
      this.btnClose.Click += new System.EventHandler(this.Close_Click);
      // 
      // webBrowser
      // 
      this.webBrowser.AllowNavigation = false;
      this.webBrowser.AllowWebBrowserDrop = false;
      this.webBrowser.ContextMenuStrip = this.cmWebBrowser;
      this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
      this.webBrowser.IsWebBrowserContextMenuEnabled = false;
      this.webBrowser.Location = new System.Drawing.Point(8, 0);
      this.webBrowser.Margin = new System.Windows.Forms.Padding(0);
      this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
      this.webBrowser.Name = "webBrowser";
      this.webBrowser.ScriptErrorsSuppressed = true;
      this.webBrowser.ScrollBarsEnabled = false;
      this.webBrowser.Size = new System.Drawing.Size(484, 260);
      this.webBrowser.TabIndex = 0;
      this.webBrowser.WebBrowserShortcutsEnabled = false;
      this.webBrowser.DocumentCompletedExceptionOccurred += new VALVIVEX.Tools.UI.Bubble.ExceptionEventHandler(this.webBrowser_DocumentCompletedExceptionOccurred);
      this.webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
      this.webBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser_PreviewKeyDown);
      // 
      // cmWebBrowser
      // 
      this.cmWebBrowser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miCopy,
            this.miSelectAll,
            this.toolStripMenuItem5,
            this.miCancel});
      this.cmWebBrowser.Name = "contextMenuStrip1";
      this.cmWebBrowser.Size = new System.Drawing.Size(181, 98);
      this.cmWebBrowser.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.cmWebBrowser_Closed);
      this.cmWebBrowser.Opening += new System.ComponentModel.CancelEventHandler(this.cmWebBrowser_Opening);
      this.cmWebBrowser.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmWebBrowser_ItemClicked);
      // 
      // miCopy
      // 
      this.miCopy.Image = global::VALVIVEX.Tools.UI.Properties.Resources.Copy_16x16;
      this.miCopy.Name = "miCopy";
      this.miCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
      this.miCopy.Size = new System.Drawing.Size(180, 22);
      this.miCopy.Tag = "COPY";
      this.miCopy.Text = "&Kopírovat";
      // 
      // miSelectAll
      // 
      this.miSelectAll.Image = global::VALVIVEX.Tools.UI.Properties.Resources.SelectAll_16x16;
      this.miSelectAll.Name = "miSelectAll";
      this.miSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
      this.miSelectAll.Size = new System.Drawing.Size(180, 22);
      this.miSelectAll.Tag = "SELECT_ALL";
      this.miSelectAll.Text = "&Vybrat vše";
      // 
      // toolStripMenuItem5
      // 
      this.toolStripMenuItem5.Name = "toolStripMenuItem5";
      this.toolStripMenuItem5.Size = new System.Drawing.Size(177, 6);
      // 
      // miCancel
      // 
      this.miCancel.Name = "miCancel";
      this.miCancel.Size = new System.Drawing.Size(180, 22);
      this.miCancel.Text = "&Storno";
      // 
      // pnlButtons
      // 
      this.pnlButtons.ColumnCount = 6;
      this.pnlButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlButtons.Controls.Add(this.btnNext, 5, 0);
      this.pnlButtons.Controls.Add(this.lblRecNum, 4, 0);
      this.pnlButtons.Controls.Add(this.btnPrev, 3, 0);
      this.pnlButtons.Controls.Add(this.lblHyperlink, 2, 0);
      this.pnlButtons.Controls.Add(this.btnSettings, 0, 0);
      this.pnlButtons.Controls.Add(this.btnCloseAll, 1, 0);
      this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnlButtons.ForeColor = System.Drawing.Color.FromArgb(7, 55, 104);
      this.pnlButtons.Location = new System.Drawing.Point(0, 300);
      this.pnlButtons.Name = "pnlButtons";
      this.pnlButtons.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
      this.pnlButtons.RowCount = 1;
      this.pnlButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlButtons.Size = new System.Drawing.Size(500, 40);
      this.pnlButtons.TabIndex = 1;
      // 
      // btnNext
      // 
      this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.btnNext.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
      this.btnNext.FlatAppearance.BorderSize = 0;
      this.btnNext.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ControlDark;
      this.btnNext.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(178, 178, 178);
      this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.btnNext.Location = new System.Drawing.Point(447, 8);
      this.btnNext.Margin = new System.Windows.Forms.Padding(0, 0, 25, 0);
      this.btnNext.Name = "btnNext";
      this.btnNext.Size = new System.Drawing.Size(20, 24);
      this.btnNext.TabIndex = 5;
      this.btnNext.TabStop = false;
      this.btnNext.Text = ">";
      this.btnNext.UseVisualStyleBackColor = true;
      this.btnNext.Click += new System.EventHandler(this.Next_Click);
      // 
      // lblRecNum
      // 
      this.lblRecNum.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblRecNum.AutoSize = true;
      this.lblRecNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.lblRecNum.Location = new System.Drawing.Point(416, 10);
      this.lblRecNum.Margin = new System.Windows.Forms.Padding(0);
      this.lblRecNum.Name = "lblRecNum";
      this.lblRecNum.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
      this.lblRecNum.Size = new System.Drawing.Size(31, 19);
      this.lblRecNum.TabIndex = 4;
      this.lblRecNum.Text = "0/0";
      // 
      // btnPrev
      // 
      this.btnPrev.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.btnPrev.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
      this.btnPrev.FlatAppearance.BorderSize = 0;
      this.btnPrev.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ControlDark;
      this.btnPrev.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(178, 178, 178);
      this.btnPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnPrev.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.btnPrev.Location = new System.Drawing.Point(396, 8);
      this.btnPrev.Margin = new System.Windows.Forms.Padding(44, 0, 0, 0);
      this.btnPrev.Name = "btnPrev";
      this.btnPrev.Size = new System.Drawing.Size(20, 24);
      this.btnPrev.TabIndex = 3;
      this.btnPrev.TabStop = false;
      this.btnPrev.Text = "<";
      this.btnPrev.UseVisualStyleBackColor = true;
      this.btnPrev.Click += new System.EventHandler(this.Prev_Click);
      // 
      // lblHyperlink
      // 
      this.lblHyperlink.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblHyperlink.AutoSize = true;
      this.lblHyperlink.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.lblHyperlink.LinkColor = System.Drawing.Color.FromArgb(7, 55, 104);
      this.lblHyperlink.Location = new System.Drawing.Point(188, 11);
      this.lblHyperlink.Name = "lblHyperlink";
      this.lblHyperlink.Size = new System.Drawing.Size(128, 18);
      this.lblHyperlink.TabIndex = 2;
      this.lblHyperlink.TabStop = true;
      this.lblHyperlink.Text = "...více informací";
      this.lblHyperlink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Hyperlink_LinkClicked);
      // 
      // btnSettings
      // 
      this.btnSettings.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.btnSettings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSettings.BackgroundImage")));
      this.btnSettings.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
      this.btnSettings.Cursor = System.Windows.Forms.Cursors.Hand;
      this.btnSettings.FlatAppearance.BorderSize = 0;
      this.btnSettings.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
      this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnSettings.Location = new System.Drawing.Point(8, 8);
      this.btnSettings.Margin = new System.Windows.Forms.Padding(0);
      this.btnSettings.Name = "btnSettings";
      this.btnSettings.Size = new System.Drawing.Size(24, 24);
      this.btnSettings.TabIndex = 0;
      this.btnSettings.TabStop = false;
      this.btnSettings.UseVisualStyleBackColor = true;
      this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
      // 
      // btnCloseAll
      // 
      this.btnCloseAll.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.btnCloseAll.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
      this.btnCloseAll.FlatAppearance.BorderSize = 0;
      this.btnCloseAll.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ControlDark;
      this.btnCloseAll.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(178, 178, 178);
      this.btnCloseAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnCloseAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.btnCloseAll.Location = new System.Drawing.Point(37, 8);
      this.btnCloseAll.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
      this.btnCloseAll.Name = "btnCloseAll";
      this.btnCloseAll.Size = new System.Drawing.Size(116, 24);
      this.btnCloseAll.TabIndex = 1;
      this.btnCloseAll.TabStop = false;
      this.btnCloseAll.Text = "&Zavřít vše";
      this.btnCloseAll.UseVisualStyleBackColor = true;
      this.btnCloseAll.Click += new System.EventHandler(this.CloseAll_Click);
      // 
      // pnlMain
      // 
      this.pnlMain.Controls.Add(this.webBrowser);
      this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlMain.Location = new System.Drawing.Point(0, 40);
      this.pnlMain.Name = "pnlMain";
      this.pnlMain.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
      this.pnlMain.Size = new System.Drawing.Size(500, 260);
      this.pnlMain.TabIndex = 0;
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miSmall,
            this.miNormal,
            this.miBig,
            this.miExtraBig});
      this.contextMenuStrip.Name = "contextMenuStrip1";
      this.contextMenuStrip.ShowCheckMargin = true;
      this.contextMenuStrip.ShowImageMargin = false;
      this.contextMenuStrip.Size = new System.Drawing.Size(220, 92);
      this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
      // 
      // miSmall
      // 
      this.miSmall.Name = "miSmall";
      this.miSmall.Size = new System.Drawing.Size(219, 22);
      this.miSmall.Tag = "SMALL";
      this.miSmall.Text = "&Malá velikost bubliny";
      // 
      // miNormal
      // 
      this.miNormal.Name = "miNormal";
      this.miNormal.Size = new System.Drawing.Size(219, 22);
      this.miNormal.Tag = "NORMAL";
      this.miNormal.Text = "&Normální velikost bubliny";
      // 
      // miBig
      // 
      this.miBig.Name = "miBig";
      this.miBig.Size = new System.Drawing.Size(219, 22);
      this.miBig.Tag = "BIG";
      this.miBig.Text = "&Velká velikost bubliny";
      // 
      // miExtraBig
      // 
      this.miExtraBig.Name = "miExtraBig";
      this.miExtraBig.Size = new System.Drawing.Size(219, 22);
      this.miExtraBig.Tag = "EXTRA_BIG";
      this.miExtraBig.Text = "&Extra velká velikost bubliny";
      // 
      // BubbleForm2
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.Color.FromArgb(145, 145, 145);
      this.ClientSize = new System.Drawing.Size(500, 340);
      this.Controls.Add(this.pnlMain);
      this.Controls.Add(this.pnlButtons);
      this.Controls.Add(this.pnlHeader);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "BubbleForm2";
      this.Text = "Notification";
      this.pnlHeader.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
      this.cmWebBrowser.ResumeLayout(false);
      this.pnlButtons.ResumeLayout(false);
      this.pnlButtons.PerformLayout();
      this.pnlMain.ResumeLayout(false);
      this.contextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion
    private System.Windows.Forms.TableLayoutPanel pnlHeader;
    private System.Windows.Forms.PictureBox pbIcon;
    private System.Windows.Forms.Button btnHide;
    private System.Windows.Forms.Button btnClose;
    private MyWebBrowser webBrowser;
    private System.Windows.Forms.Label lblTitle;
    private System.Windows.Forms.TableLayoutPanel pnlButtons;
    private System.Windows.Forms.Button btnCloseAll;
    private System.Windows.Forms.Button btnNext;
    private System.Windows.Forms.Label lblRecNum;
    private System.Windows.Forms.Button btnPrev;
    private System.Windows.Forms.LinkLabel lblHyperlink;
    private System.Windows.Forms.Panel pnlMain;
    private System.Windows.Forms.Button btnSettings;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem miNormal;
    private System.Windows.Forms.ToolStripMenuItem miBig;
    private System.Windows.Forms.ToolStripMenuItem miExtraBig;
    private System.Windows.Forms.ToolStripMenuItem miSmall;
    private System.Windows.Forms.ContextMenuStrip cmWebBrowser;
    private System.Windows.Forms.ToolStripMenuItem miCopy;
    private System.Windows.Forms.ToolStripMenuItem miSelectAll;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
    private System.Windows.Forms.ToolStripMenuItem miCancel;
  }
}
