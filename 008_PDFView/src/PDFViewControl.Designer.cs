using System;
using System.Drawing;
using System.Windows.Forms;

namespace PDFView
{
    public class PDFViewControl : System.Windows.Forms.UserControl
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
            if (disposing && (this != null))
            {
                // vymazat Design - Member
                try
                {
                    this.pdfDocument.Close();
                }
                catch
                {
                }

                // vymazat pomocné Member
                try
                {
                    if (this.processArray != null)
                    {
                        foreach (System.Diagnostics.Process s in this.processArray)
                        {
                            if (s == null)
                            {
                                continue;
                            }
                            if (!s.HasExited)
                            {
                                s.CloseMainWindow();
                                s.WaitForExit(5000);
                            }
                            s.Close();
                            try
                            {
                                System.IO.File.Delete(s.StartInfo.FileName);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFViewControl));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPagePage = new System.Windows.Forms.TabPage();
            this.btnTabSplitter1 = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.listStranky = new System.Windows.Forms.ListBox();
            this.labTabSplitter1 = new System.Windows.Forms.Label();
            this.tabPageThumbnail = new System.Windows.Forms.TabPage();
            this.btnTabSplitter2 = new System.Windows.Forms.Button();
            this.labTabSplitter2 = new System.Windows.Forms.Label();
            this.pdfPageThumbnailView = new PDFView.PDFPageThumbnailView2();
            this.pdfDocument = new O2S.Components.PDFView4NET.PDFDocument(this.components);
            this.tabPageBookmar = new System.Windows.Forms.TabPage();
            this.btnTabSplitter3 = new System.Windows.Forms.Button();
            this.labTabSplitter3 = new System.Windows.Forms.Label();
            this.pdfBookmarksView = new PDFView.PDFBookmarksView2();
            this.pdfPageView = new PDFView.PDFPageView2();
            this.tabPageAttachment = new System.Windows.Forms.TabPage();
            this.btnTabSplitter4 = new System.Windows.Forms.Button();
            this.pdfFileAttachmentsView = new PDFView.PDFFileAttachmentsView2();
            this.colfilename = new System.Windows.Forms.ColumnHeader();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colModDate = new System.Windows.Forms.ColumnHeader();
            this.colSize = new System.Windows.Forms.ColumnHeader();
            this.labTabSplitter4 = new System.Windows.Forms.Label();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripPrint = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripFirst = new System.Windows.Forms.ToolStripButton();
            this.toolStripPrevious = new System.Windows.Forms.ToolStripButton();
            this.toolStripNext = new System.Windows.Forms.ToolStripButton();
            this.toolStripLast = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextAkt = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabCount = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripComboZoom = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripWidth = new System.Windows.Forms.ToolStripButton();
            this.toolStripVisible = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripPDFReader = new System.Windows.Forms.ToolStripButton();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPagePage.SuspendLayout();
            this.tabPageThumbnail.SuspendLayout();
            this.tabPageBookmar.SuspendLayout();
            this.tabPageAttachment.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.splitContainer);
            this.toolStripContainer.ContentPanel.Margin = new System.Windows.Forms.Padding(4);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(648, 348);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Margin = new System.Windows.Forms.Padding(4);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(648, 385);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolStrip);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.tabControl);
            this.splitContainer.Panel1.SizeChanged += new System.EventHandler(this.OnSizeChanged_splitContainer);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.pdfPageView);
            this.splitContainer.Size = new System.Drawing.Size(648, 348);
            this.splitContainer.SplitterDistance = 150;
            this.splitContainer.SplitterWidth = 5;
            this.splitContainer.TabIndex = 99;
            this.splitContainer.TabStop = false;
            this.splitContainer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp_splitContainer);
            // 
            // tabControl
            // 
            this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Left;
            this.tabControl.Controls.Add(this.tabPagePage);
            this.tabControl.Controls.Add(this.tabPageThumbnail);
            this.tabControl.Controls.Add(this.tabPageBookmar);
            this.tabControl.Controls.Add(this.tabPageAttachment);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.tabControl.ImageList = this.imageList;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl.Multiline = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.ShowToolTips = true;
            this.tabControl.Size = new System.Drawing.Size(150, 348);
            this.tabControl.TabIndex = 99;
            this.tabControl.TabStop = false;
            this.tabControl.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnDrawItem_tabControl);
            this.tabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.OnSelecting_tabControl);
            this.tabControl.Click += new System.EventHandler(this.OnClick_tabControl);
            // 
            // tabPagePage
            // 
            this.tabPagePage.BackColor = System.Drawing.SystemColors.Control;
            this.tabPagePage.Controls.Add(this.btnTabSplitter1);
            this.tabPagePage.Controls.Add(this.listStranky);
            this.tabPagePage.Controls.Add(this.labTabSplitter1);
            this.tabPagePage.Location = new System.Drawing.Point(25, 4);
            this.tabPagePage.Margin = new System.Windows.Forms.Padding(4);
            this.tabPagePage.Name = "tabPagePage";
            this.tabPagePage.Size = new System.Drawing.Size(121, 340);
            this.tabPagePage.TabIndex = 0;
            this.tabPagePage.Text = "Stránky";
            this.tabPagePage.ToolTipText = "Seznam stránek:";
            // 
            // btnTabSplitter1
            // 
            this.btnTabSplitter1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTabSplitter1.FlatAppearance.BorderSize = 0;
            this.btnTabSplitter1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTabSplitter1.ImageKey = "ARW01LT.ICO";
            this.btnTabSplitter1.ImageList = this.imageList;
            this.btnTabSplitter1.Location = new System.Drawing.Point(88, 2);
            this.btnTabSplitter1.Margin = new System.Windows.Forms.Padding(4);
            this.btnTabSplitter1.Name = "btnTabSplitter1";
            this.btnTabSplitter1.Size = new System.Drawing.Size(21, 21);
            this.btnTabSplitter1.TabIndex = 99;
            this.btnTabSplitter1.TabStop = false;
            this.btnTabSplitter1.UseVisualStyleBackColor = true;
            this.btnTabSplitter1.Click += new System.EventHandler(this.OnClick_btnTabSplitter);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "ARW01LT.ICO");
            // 
            // listStranky
            // 
            this.listStranky.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listStranky.FormattingEnabled = true;
            this.listStranky.ItemHeight = 16;
            this.listStranky.Location = new System.Drawing.Point(1, 29);
            this.listStranky.Margin = new System.Windows.Forms.Padding(4);
            this.listStranky.Name = "listStranky";
            this.listStranky.Size = new System.Drawing.Size(110, 292);
            this.listStranky.TabIndex = 98;
            this.listStranky.TabStop = false;
            this.listStranky.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged_listStranky);
            this.listStranky.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown_listStranky);
            // 
            // labTabSplitter1
            // 
            this.labTabSplitter1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labTabSplitter1.Location = new System.Drawing.Point(4, 5);
            this.labTabSplitter1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labTabSplitter1.Name = "labTabSplitter1";
            this.labTabSplitter1.Size = new System.Drawing.Size(107, 16);
            this.labTabSplitter1.TabIndex = 99;
            this.labTabSplitter1.Text = "Seznam stránek";
            // 
            // tabPageThumbnail
            // 
            this.tabPageThumbnail.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageThumbnail.Controls.Add(this.btnTabSplitter2);
            this.tabPageThumbnail.Controls.Add(this.labTabSplitter2);
            this.tabPageThumbnail.Controls.Add(this.pdfPageThumbnailView);
            this.tabPageThumbnail.Location = new System.Drawing.Point(25, 4);
            this.tabPageThumbnail.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageThumbnail.Name = "tabPageThumbnail";
            this.tabPageThumbnail.Size = new System.Drawing.Size(121, 340);
            this.tabPageThumbnail.TabIndex = 1;
            this.tabPageThumbnail.Text = "Náhledy";
            this.tabPageThumbnail.ToolTipText = "Seznam stránek: Přejdete na určitou stránku pomocí obrazů miniatur";
            // 
            // btnTabSplitter2
            // 
            this.btnTabSplitter2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTabSplitter2.FlatAppearance.BorderSize = 0;
            this.btnTabSplitter2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTabSplitter2.ImageKey = "ARW01LT.ICO";
            this.btnTabSplitter2.ImageList = this.imageList;
            this.btnTabSplitter2.Location = new System.Drawing.Point(88, 2);
            this.btnTabSplitter2.Margin = new System.Windows.Forms.Padding(4);
            this.btnTabSplitter2.Name = "btnTabSplitter2";
            this.btnTabSplitter2.Size = new System.Drawing.Size(21, 21);
            this.btnTabSplitter2.TabIndex = 99;
            this.btnTabSplitter2.TabStop = false;
            this.btnTabSplitter2.UseVisualStyleBackColor = true;
            this.btnTabSplitter2.Click += new System.EventHandler(this.OnClick_btnTabSplitter);
            this.btnTabSplitter2.Enter += new System.EventHandler(this.OnEnter_btnTabSplitter2);
            // 
            // labTabSplitter2
            // 
            this.labTabSplitter2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labTabSplitter2.Location = new System.Drawing.Point(4, 5);
            this.labTabSplitter2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labTabSplitter2.Name = "labTabSplitter2";
            this.labTabSplitter2.Size = new System.Drawing.Size(107, 16);
            this.labTabSplitter2.TabIndex = 99;
            this.labTabSplitter2.Text = "Seznam miniatur";
            // 
            // pdfPageThumbnailView
            // 
            this.pdfPageThumbnailView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pdfPageThumbnailView.AutoScroll = true;
            this.pdfPageThumbnailView.BackColor = System.Drawing.SystemColors.Control;
            this.pdfPageThumbnailView.Document = this.pdfDocument;
            this.pdfPageThumbnailView.Location = new System.Drawing.Point(1, 29);
            this.pdfPageThumbnailView.Margin = new System.Windows.Forms.Padding(5);
            this.pdfPageThumbnailView.Name = "pdfPageThumbnailView";
            this.pdfPageThumbnailView.SelectedPages = new int[0];
            this.pdfPageThumbnailView.ShowPageNumbers = false;
            this.pdfPageThumbnailView.Size = new System.Drawing.Size(111, 289);
            this.pdfPageThumbnailView.TabIndex = 98;
            this.pdfPageThumbnailView.TabStop = false;
            this.pdfPageThumbnailView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseClick_pdfPageThumbnailView);
            // 
            // pdfDocument
            // 
            this.pdfDocument.DelayedLoadForFileAttachments = true;
            this.pdfDocument.Metadata = null;
            this.pdfDocument.PageLayout = O2S.Components.PDFView4NET.PDFPageLayout.SinglePage;
            this.pdfDocument.PageMode = O2S.Components.PDFView4NET.PDFPageMode.UseNone;
            // 
            // tabPageBookmar
            // 
            this.tabPageBookmar.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageBookmar.Controls.Add(this.btnTabSplitter3);
            this.tabPageBookmar.Controls.Add(this.labTabSplitter3);
            this.tabPageBookmar.Controls.Add(this.pdfBookmarksView);
            this.tabPageBookmar.Location = new System.Drawing.Point(25, 4);
            this.tabPageBookmar.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageBookmar.Name = "tabPageBookmar";
            this.tabPageBookmar.Size = new System.Drawing.Size(121, 340);
            this.tabPageBookmar.TabIndex = 2;
            this.tabPageBookmar.Text = "Záložky";
            this.tabPageBookmar.ToolTipText = "Záložky: Přejděte na určitý bod pomocí seznamu záložek";
            // 
            // btnTabSplitter3
            // 
            this.btnTabSplitter3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTabSplitter3.FlatAppearance.BorderSize = 0;
            this.btnTabSplitter3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTabSplitter3.ImageKey = "ARW01LT.ICO";
            this.btnTabSplitter3.ImageList = this.imageList;
            this.btnTabSplitter3.Location = new System.Drawing.Point(88, 2);
            this.btnTabSplitter3.Margin = new System.Windows.Forms.Padding(4);
            this.btnTabSplitter3.Name = "btnTabSplitter3";
            this.btnTabSplitter3.Size = new System.Drawing.Size(21, 21);
            this.btnTabSplitter3.TabIndex = 99;
            this.btnTabSplitter3.TabStop = false;
            this.btnTabSplitter3.UseVisualStyleBackColor = true;
            this.btnTabSplitter3.Click += new System.EventHandler(this.OnClick_btnTabSplitter);
            // 
            // labTabSplitter3
            // 
            this.labTabSplitter3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labTabSplitter3.Location = new System.Drawing.Point(4, 5);
            this.labTabSplitter3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labTabSplitter3.Name = "labTabSplitter3";
            this.labTabSplitter3.Size = new System.Drawing.Size(107, 16);
            this.labTabSplitter3.TabIndex = 99;
            this.labTabSplitter3.Text = "Záložky";
            // 
            // pdfBookmarksView
            // 
            this.pdfBookmarksView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pdfBookmarksView.Document = this.pdfDocument;
            this.pdfBookmarksView.Location = new System.Drawing.Point(1, 29);
            this.pdfBookmarksView.Margin = new System.Windows.Forms.Padding(4);
            this.pdfBookmarksView.Name = "pdfBookmarksView";
            this.pdfBookmarksView.PageView = this.pdfPageView;
            this.pdfBookmarksView.Size = new System.Drawing.Size(110, 293);
            this.pdfBookmarksView.TabIndex = 98;
            this.pdfBookmarksView.TabStop = false;
            // 
            // pdfPageView
            // 
            this.pdfPageView.AutoScroll = true;
            this.pdfPageView.BackColor = System.Drawing.SystemColors.Control;
            this.pdfPageView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pdfPageView.DefaultEllipseAnnotationBorderWidth = 1D;
            this.pdfPageView.DefaultInkAnnotationWidth = 1D;
            this.pdfPageView.DefaultRectangleAnnotationBorderWidth = 1D;
            this.pdfPageView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pdfPageView.Document = this.pdfDocument;
            this.pdfPageView.DownscaleLargeImages = false;
            this.pdfPageView.EnableRepeatedKeys = false;
            this.pdfPageView.GraphicEngine = O2S.Components.PDFView4NET.PDFGraphicEngine.GdiPlus;
            this.pdfPageView.Location = new System.Drawing.Point(0, 0);
            this.pdfPageView.Margin = new System.Windows.Forms.Padding(4);
            this.pdfPageView.Name = "pdfPageView";
            this.pdfPageView.PageDisplayLayout = O2S.Components.PDFView4NET.PDFPageDisplayLayout.OneColumn;
            this.pdfPageView.PageNumber = 0;
            this.pdfPageView.RenderingProgressColor = System.Drawing.Color.Empty;
            this.pdfPageView.RenderingProgressDisplay = O2S.Components.PDFView4NET.PDFRenderingProgressDisplayMode.None;
            this.pdfPageView.RequiredFormFieldHighlightColor = System.Drawing.Color.Empty;
            this.pdfPageView.ScrollPosition = new System.Drawing.Point(0, 0);
            this.pdfPageView.Size = new System.Drawing.Size(493, 348);
            this.pdfPageView.SnapRectanglesToGrid = true;
            this.pdfPageView.SubstituteFonts = null;
            this.pdfPageView.TabIndex = 1;
            this.pdfPageView.VerticalPageSpacing = 2;
            this.pdfPageView.WorkMode = O2S.Components.PDFView4NET.UserInteractiveWorkMode.Selection;
            this.pdfPageView.PageNumberChanged += new System.EventHandler<System.EventArgs>(this.OnPageNumberChanged_pdfPageView);
            this.pdfPageView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown_pdfPageView);
            this.pdfPageView.Resize += new System.EventHandler(this.OnResize_pdfPageView);
            // 
            // tabPageAttachment
            // 
            this.tabPageAttachment.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageAttachment.Controls.Add(this.btnTabSplitter4);
            this.tabPageAttachment.Controls.Add(this.pdfFileAttachmentsView);
            this.tabPageAttachment.Controls.Add(this.labTabSplitter4);
            this.tabPageAttachment.Location = new System.Drawing.Point(25, 4);
            this.tabPageAttachment.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageAttachment.Name = "tabPageAttachment";
            this.tabPageAttachment.Size = new System.Drawing.Size(121, 340);
            this.tabPageAttachment.TabIndex = 4;
            this.tabPageAttachment.Text = "Přílohy";
            this.tabPageAttachment.ToolTipText = "Přílohy: Zobrazit přiložené soubory";
            // 
            // btnTabSplitter4
            // 
            this.btnTabSplitter4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTabSplitter4.FlatAppearance.BorderSize = 0;
            this.btnTabSplitter4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTabSplitter4.ImageKey = "ARW01LT.ICO";
            this.btnTabSplitter4.ImageList = this.imageList;
            this.btnTabSplitter4.Location = new System.Drawing.Point(88, 2);
            this.btnTabSplitter4.Margin = new System.Windows.Forms.Padding(4);
            this.btnTabSplitter4.Name = "btnTabSplitter4";
            this.btnTabSplitter4.Size = new System.Drawing.Size(21, 21);
            this.btnTabSplitter4.TabIndex = 99;
            this.btnTabSplitter4.TabStop = false;
            this.btnTabSplitter4.UseVisualStyleBackColor = true;
            this.btnTabSplitter4.Click += new System.EventHandler(this.OnClick_btnTabSplitter);
            // 
            // pdfFileAttachmentsView
            // 
            this.pdfFileAttachmentsView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pdfFileAttachmentsView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colfilename,
            this.colDescription,
            this.colModDate,
            this.colSize});
            this.pdfFileAttachmentsView.Document = this.pdfDocument;
            this.pdfFileAttachmentsView.FullRowSelect = true;
            this.pdfFileAttachmentsView.HideSelection = false;
            this.pdfFileAttachmentsView.Location = new System.Drawing.Point(1, 29);
            this.pdfFileAttachmentsView.Margin = new System.Windows.Forms.Padding(4);
            this.pdfFileAttachmentsView.Name = "pdfFileAttachmentsView";
            this.pdfFileAttachmentsView.SelectedFileAttachment = null;
            this.pdfFileAttachmentsView.Size = new System.Drawing.Size(110, 287);
            this.pdfFileAttachmentsView.TabIndex = 98;
            this.pdfFileAttachmentsView.TabStop = false;
            this.pdfFileAttachmentsView.UseCompatibleStateImageBehavior = false;
            this.pdfFileAttachmentsView.View = System.Windows.Forms.View.Details;
            // 
            // colfilename
            // 
            this.colfilename.Tag = "filename";
            this.colfilename.Text = "Jméno souboru";
            this.colfilename.Width = 160;
            // 
            // colDescription
            // 
            this.colDescription.Tag = "description";
            this.colDescription.Text = "Popis";
            this.colDescription.Width = 150;
            // 
            // colModDate
            // 
            this.colModDate.Tag = "moddate";
            this.colModDate.Text = "Datum změny";
            this.colModDate.Width = 105;
            // 
            // colSize
            // 
            this.colSize.Tag = "size";
            this.colSize.Text = "Velikost";
            this.colSize.Width = 100;
            // 
            // labTabSplitter4
            // 
            this.labTabSplitter4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labTabSplitter4.Location = new System.Drawing.Point(4, 5);
            this.labTabSplitter4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labTabSplitter4.Name = "labTabSplitter4";
            this.labTabSplitter4.Size = new System.Drawing.Size(107, 16);
            this.labTabSplitter4.TabIndex = 99;
            this.labTabSplitter4.Text = "Přílohy";
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPrint,
            this.toolStripSeparator1,
            this.toolStripFirst,
            this.toolStripPrevious,
            this.toolStripNext,
            this.toolStripLast,
            this.toolStripTextAkt,
            this.toolStripLabel1,
            this.toolStripLabCount,
            this.toolStripSeparator2,
            this.toolStripOut,
            this.toolStripIn,
            this.toolStripComboZoom,
            this.toolStripSeparator3,
            this.toolStripWidth,
            this.toolStripVisible,
            this.toolStripSeparator4,
            this.toolStripPDFReader});
            this.toolStrip.Location = new System.Drawing.Point(4, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(555, 37);
            this.toolStrip.TabIndex = 99;
            // 
            // toolStripPrint
            // 
            this.toolStripPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPrint.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPrint.Image")));
            this.toolStripPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPrint.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.toolStripPrint.Name = "toolStripPrint";
            this.toolStripPrint.Size = new System.Drawing.Size(29, 34);
            this.toolStripPrint.ToolTipText = "Tisk dokumentu (Alt+T)";
            this.toolStripPrint.Click += new System.EventHandler(this.OnClick_toolStripPrint);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 37);
            // 
            // toolStripFirst
            // 
            this.toolStripFirst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripFirst.Image = ((System.Drawing.Image)(resources.GetObject("toolStripFirst.Image")));
            this.toolStripFirst.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripFirst.Name = "toolStripFirst";
            this.toolStripFirst.Size = new System.Drawing.Size(29, 34);
            this.toolStripFirst.ToolTipText = "Zobraz první stránku (Ctrl+Home)";
            this.toolStripFirst.Click += new System.EventHandler(this.OnClick_toolStripFirst);
            // 
            // toolStripPrevious
            // 
            this.toolStripPrevious.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPrevious.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPrevious.Image")));
            this.toolStripPrevious.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPrevious.Name = "toolStripPrevious";
            this.toolStripPrevious.Size = new System.Drawing.Size(29, 34);
            this.toolStripPrevious.ToolTipText = "Zobraz předchozí stránku (Ctrl+šipka)";
            this.toolStripPrevious.Click += new System.EventHandler(this.OnClick_toolStripPrevious);
            // 
            // toolStripNext
            // 
            this.toolStripNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripNext.Image = ((System.Drawing.Image)(resources.GetObject("toolStripNext.Image")));
            this.toolStripNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripNext.Name = "toolStripNext";
            this.toolStripNext.Size = new System.Drawing.Size(29, 34);
            this.toolStripNext.ToolTipText = "Zobraz následující stránku (Ctrl+šipka)";
            this.toolStripNext.Click += new System.EventHandler(this.OnClick_toolStripNext);
            // 
            // toolStripLast
            // 
            this.toolStripLast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripLast.Image = ((System.Drawing.Image)(resources.GetObject("toolStripLast.Image")));
            this.toolStripLast.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripLast.Name = "toolStripLast";
            this.toolStripLast.Size = new System.Drawing.Size(29, 34);
            this.toolStripLast.ToolTipText = "Zobraz poslední stránku (Ctrl+End)";
            this.toolStripLast.Click += new System.EventHandler(this.OnClick_toolStripLast);
            // 
            // toolStripTextAkt
            // 
            this.toolStripTextAkt.HideSelection = false;
            this.toolStripTextAkt.Margin = new System.Windows.Forms.Padding(1, 5, 1, 5);
            this.toolStripTextAkt.MaxLength = 10;
            this.toolStripTextAkt.Name = "toolStripTextAkt";
            this.toolStripTextAkt.Size = new System.Drawing.Size(30, 27);
            this.toolStripTextAkt.Text = "1";
            this.toolStripTextAkt.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.toolStripTextAkt.ToolTipText = "Aktuální stránka";
            this.toolStripTextAkt.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress_toolStripTextAkt);
            this.toolStripTextAkt.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating_toolStripTextAkt);
            this.toolStripTextAkt.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown_toolStripTextAkt);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Margin = new System.Windows.Forms.Padding(1, 1, 0, 2);
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(15, 34);
            this.toolStripLabel1.Text = "/";
            // 
            // toolStripLabCount
            // 
            this.toolStripLabCount.Name = "toolStripLabCount";
            this.toolStripLabCount.Size = new System.Drawing.Size(17, 34);
            this.toolStripLabCount.Text = "1";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 37);
            // 
            // toolStripOut
            // 
            this.toolStripOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripOut.Image = ((System.Drawing.Image)(resources.GetObject("toolStripOut.Image")));
            this.toolStripOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripOut.Name = "toolStripOut";
            this.toolStripOut.Size = new System.Drawing.Size(29, 34);
            this.toolStripOut.Text = "-";
            this.toolStripOut.ToolTipText = "Zmenšení celé stránky (Ctrl+Minus)";
            this.toolStripOut.Click += new System.EventHandler(this.OnClick_toolStripOut);
            // 
            // toolStripIn
            // 
            this.toolStripIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripIn.Image = ((System.Drawing.Image)(resources.GetObject("toolStripIn.Image")));
            this.toolStripIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripIn.Name = "toolStripIn";
            this.toolStripIn.Size = new System.Drawing.Size(29, 34);
            this.toolStripIn.Text = "-";
            this.toolStripIn.ToolTipText = "Zvětšení celé stránky (Ctrl+Plus)";
            this.toolStripIn.Click += new System.EventHandler(this.OnClick_toolStripIn);
            // 
            // toolStripComboZoom
            // 
            this.toolStripComboZoom.AutoSize = false;
            this.toolStripComboZoom.Margin = new System.Windows.Forms.Padding(3, 0, 1, 0);
            this.toolStripComboZoom.MaxLength = 5;
            this.toolStripComboZoom.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.toolStripComboZoom.Name = "toolStripComboZoom";
            this.toolStripComboZoom.Size = new System.Drawing.Size(65, 28);
            this.toolStripComboZoom.Tag = "";
            this.toolStripComboZoom.Text = "100%";
            this.toolStripComboZoom.ToolTipText = "NastavenÍ velikosti zobrazení stránky";
            this.toolStripComboZoom.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChaged_toolStripComboZoom);
            this.toolStripComboZoom.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress_toolStripComboZoom);
            this.toolStripComboZoom.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating_toolStripComboZoom);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 37);
            // 
            // toolStripWidth
            // 
            this.toolStripWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripWidth.Image = ((System.Drawing.Image)(resources.GetObject("toolStripWidth.Image")));
            this.toolStripWidth.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripWidth.Name = "toolStripWidth";
            this.toolStripWidth.Size = new System.Drawing.Size(29, 34);
            this.toolStripWidth.ToolTipText = "Vyplnit okno stránkou a rolovat stránkami průběžně";
            this.toolStripWidth.Click += new System.EventHandler(this.OnClick_toolStripWidth);
            // 
            // toolStripVisible
            // 
            this.toolStripVisible.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripVisible.Image = ((System.Drawing.Image)(resources.GetObject("toolStripVisible.Image")));
            this.toolStripVisible.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripVisible.Name = "toolStripVisible";
            this.toolStripVisible.Size = new System.Drawing.Size(29, 34);
            this.toolStripVisible.ToolTipText = "Vyplnit okno celou stránkou a rolovat po stránkách.";
            this.toolStripVisible.Click += new System.EventHandler(this.OnClick_toolStripVisible);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 37);
            // 
            // toolStripPDFReader
            // 
            this.toolStripPDFReader.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPDFReader.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPDFReader.Image")));
            this.toolStripPDFReader.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPDFReader.Margin = new System.Windows.Forms.Padding(0, 1, 10, 2);
            this.toolStripPDFReader.Name = "toolStripPDFReader";
            this.toolStripPDFReader.Size = new System.Drawing.Size(29, 34);
            this.toolStripPDFReader.ToolTipText = "Externí prohlížeč PDF dokumentů";
            this.toolStripPDFReader.Click += new System.EventHandler(this.OnClick_toolStripPDFReader);
            // 
            // printDialog
            // 
            this.printDialog.AllowCurrentPage = true;
            this.printDialog.UseEXDialog = true;
            // 
            // PDFViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.toolStripContainer);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "PDFViewControl";
            this.Size = new System.Drawing.Size(648, 385);
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPagePage.ResumeLayout(false);
            this.tabPageThumbnail.ResumeLayout(false);
            this.tabPageBookmar.ResumeLayout(false);
            this.tabPageAttachment.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        public enum ControlView
        {
            All = 0,
            AllPrinting = 1,
            TabControl = 2,
            ToolStripPrinting = 3,
            ToolStrip = 4,
            None = 5
        }

        public enum DefaultView
        {
            FitWidth = 0,
            FitVisible = 1,
            Custom = 2
        }

        enum zoomStep
        {
            Zoom_MIN = 10,
            Zoom__25 = 25,
            Zoom__50 = 50,
            Zoom__75 = 75,
            Zoom_100 = 100,
            Zoom_125 = 125,
            Zoom_150 = 150,
            Zoom_175 = 175,
            Zoom_200 = 200,
            Zoom_250 = 250,
            Zoom_300 = 300,
            Zoom_400 = 400,
            Zoom_600 = 600,
            Zoom_800 = 800,
            Zoom_MAX = 1000
        }

        #region Member
        int slitterDistanceAkt { get; set; }

        int slitterAkt { get; set; } = -1;

        bool pageChange { get; set; } = true;

        bool tabCancel { get; set; }

        ControlView viewControl { get; set; } = ControlView.AllPrinting;

        ControlView f8ViewControl { get; set; }

        DefaultView viewDefault { get; set; } = DefaultView.FitVisible;

        System.Diagnostics.Process[] processArray;

        string fileNamePDF { get; set; } = "";
        #endregion
        #region Prop

        /// <summary>
        /// Zadaná XML služebna (musí mít strukturu třídy PrintSettingsTemplate z API Poskytovatele)
        /// </summary>
        public System.Xml.XmlDocument PrintSettingsTemplate { get; set; } = new System.Xml.XmlDocument();
        #endregion

        #region Designer Prop *****************************************
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPagePage;
        private System.Windows.Forms.TabPage tabPageThumbnail;
        private PDFView.PDFPageView2 pdfPageView;
        private O2S.Components.PDFView4NET.PDFDocument pdfDocument;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ListBox listStranky;
        private System.Windows.Forms.Button btnTabSplitter1;
        private System.Windows.Forms.TabPage tabPageBookmar;
        private PDFView.PDFBookmarksView2 pdfBookmarksView;
        private System.Windows.Forms.Button btnTabSplitter2;
        private System.Windows.Forms.Button btnTabSplitter3;
        private System.Windows.Forms.TabPage tabPageAttachment;
        private PDFView.PDFFileAttachmentsView2 pdfFileAttachmentsView;
        private System.Windows.Forms.ColumnHeader colfilename;
        private System.Windows.Forms.Button btnTabSplitter4;
        private System.Windows.Forms.Label labTabSplitter1;
        private System.Windows.Forms.Label labTabSplitter2;
        private System.Windows.Forms.Label labTabSplitter3;
        private System.Windows.Forms.Label labTabSplitter4;
        private PDFView.PDFPageThumbnailView2 pdfPageThumbnailView;
        private System.Windows.Forms.ColumnHeader colDescription;
        private System.Windows.Forms.ColumnHeader colModDate;
        private System.Windows.Forms.ColumnHeader colSize;
        private System.Windows.Forms.PrintDialog printDialog;
        private System.Windows.Forms.ToolStripButton toolStripPrint;
        private System.Windows.Forms.ToolStripButton toolStripFirst;
        private System.Windows.Forms.ToolStripButton toolStripPrevious;
        private System.Windows.Forms.ToolStripButton toolStripNext;
        private System.Windows.Forms.ToolStripButton toolStripLast;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripTextBox toolStripTextAkt;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripLabel toolStripLabCount;
        private System.Windows.Forms.ToolStripComboBox toolStripComboZoom;
        private System.Windows.Forms.ToolStripButton toolStripOut;
        private System.Windows.Forms.ToolStripButton toolStripIn;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripWidth;
        private System.Windows.Forms.ToolStripButton toolStripVisible;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolStripPDFReader;
        #endregion

        #region Designer Such

        /// <summary>
        /// Neaktivní child Zóna
        /// </summary>
        [System.ComponentModel.DefaultValue(ControlView.AllPrinting)]
        public ControlView ViewControl
        {
            get
            {
                return this.viewControl;
            }
            set
            {
                this.viewControl = value;
                if (this.viewControl == ControlView.All || this.viewControl == ControlView.ToolStrip)
                {
                    this.toolStripPrint.Enabled = false;
                    this.toolStripPrint.Visible = false;
                    this.toolStripSeparator1.Visible = false;
                }
                else
                {
                    this.toolStripPrint.Enabled = true;
                    this.toolStripPrint.Visible = true;
                    this.toolStripSeparator1.Visible = true;
                }
                switch (this.viewControl)
                {
                    case ControlView.None:
                        this.tabControl.Enabled = false;
                        this.tabControl.Visible = false;
                        this.splitContainer.Panel1Collapsed = true;
                        this.toolStrip.Enabled = false;
                        this.toolStrip.Visible = false;
                        break;
                    case ControlView.All:
                    case ControlView.AllPrinting:
                        this.splitContainer.Panel1Collapsed = false;
                        this.tabControl.Enabled = true;
                        this.tabControl.Visible = true;
                        this.toolStrip.Enabled = true;
                        this.toolStrip.Visible = true;
                        break;
                    case ControlView.TabControl:
                        this.splitContainer.Panel1Collapsed = false;
                        this.tabControl.Enabled = true;
                        this.tabControl.Visible = true;
                        this.toolStrip.Enabled = false;
                        this.toolStrip.Visible = false;
                        break;
                    case ControlView.ToolStripPrinting:
                    case ControlView.ToolStrip:
                        this.splitContainer.Panel1Collapsed = true;
                        this.tabControl.Enabled = false;
                        this.tabControl.Visible = false;
                        this.toolStrip.Enabled = true;
                        this.toolStrip.Visible = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Defaultní provedení zobrazení stránky
        /// </summary>
        [System.ComponentModel.DefaultValue(DefaultView.FitVisible)]
        public DefaultView ViewDefault
        {
            get
            {
                return this.viewDefault;
            }
            set
            {
                this.viewDefault = value;
            }
        }

        /// <summary>
        /// Zjištění a nastavení zvětšení zobrazení stránky v %
        /// </summary>
        public double Zoom
        {
            get
            {
                return Convert.ToInt32(Math.Floor(this.pdfPageView.Zoom));
            }
            set
            {
                if (this.viewDefault == DefaultView.Custom &&
                    value >= (int)Enum.Parse(typeof(zoomStep), zoomStep.Zoom_MIN.ToString()) &&
                    value <= (int)Enum.Parse(typeof(zoomStep), zoomStep.Zoom_MAX.ToString()))
                {
                    this.pdfPageView.Zoom = value;
                }
            }
        }
        #endregion

        public PDFViewControl()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();
            this.splitContainer.SplitterDistance = this.splitContainer.Panel1MinSize;
            this.f8ViewControl = this.viewControl;
            System.Windows.Forms.ToolTip tToolTip = new System.Windows.Forms.ToolTip();
            tToolTip.SetToolTip(this.btnTabSplitter1, "Sbalit panel");
            tToolTip.SetToolTip(this.btnTabSplitter2, "Sbalit panel");
            tToolTip.SetToolTip(this.btnTabSplitter3, "Sbalit panel");
            tToolTip.SetToolTip(this.btnTabSplitter4, "Sbalit panel");
            foreach (zoomStep value in Enum.GetValues(typeof(zoomStep)))
            {
                int step = (int)Enum.Parse(typeof(zoomStep), value.ToString());
                this.toolStripComboZoom.Items.Add(step.ToString() + "%");
            }
        }

        /// <summary>
        /// Setup parametrů Služebny
        /// </summary>
        /// <param name="xml">Služebna</param>
        public void SetPrintSettingsTemplate(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            this.PrintSettingsTemplate.LoadXml(xml);
        }

        /// <summary>
        /// Zobrazí dokument
        /// </summary>
        /// <param name="fileNamePDF">Plný název</param>
        public void ShowView(string fileNamePDF)
        {
            this.fileNamePDF = fileNamePDF;
            try
            {
                if (string.IsNullOrEmpty(fileNamePDF) || !System.IO.File.Exists(fileNamePDF))
                {
                    throw new ApplicationException("Nebyl nalezen požadovaný soubor.", new Exception("Nebyl nalezen požadovaný soubor (" + fileNamePDF + ")."));
                }
                this.BeforeShowViewPrivate();
                this.pdfDocument.Load(this.fileNamePDF);
                this.ShowViewPrivate();
            }
            catch (Exception ex)
            {
                this.pdfPageView.Enabled = true;
                this.pdfPageView.Visible = true;
                System.Windows.Forms.MessageBox.Show("Načtení dokumentu se nezdařilo." + "\n" + ex.Message.ToString(), "PDF", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Zobrazí dokument
        /// </summary>
        /// <param name="streamPDF">Obsah dokumentu</param>
        public void ShowView(System.IO.Stream streamPDF)
        {
            this.fileNamePDF = "";
            try
            {
                if (streamPDF != null && streamPDF.Length > 0)
                {
                    this.BeforeShowViewPrivate();
                    this.pdfDocument.Load(streamPDF);
                }
                else
                {
                    throw new ApplicationException("Blok paměti neobsahuje PDF soubor.");
                }
                this.ShowViewPrivate();
            }
            catch (Exception ex)
            {
                this.pdfPageView.Enabled = true;
                this.pdfPageView.Visible = true;
                System.Windows.Forms.MessageBox.Show("Načtení dokumentu se nezdařilo." + "\n" + ex.Message.ToString(), "PDF", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Vytiskne dokument
        /// </summary>
        /// <param name="settings">Eventuální nastavení tisku</param>
        public void PDFPrintDocument(O2S.Components.PDFView4NET.Printing.PDFPrintSettings settings)
        {
            try
            {
                if (this.pdfDocument.PageCount <= 0)
                {
                    throw new ApplicationException("Není načtený žádný dokument.");
                }
                if (settings == null)
                {
                    using (PDFView.PrinterSettingsFactory pPrintSet = new PDFView.PrinterSettingsFactory(this.pdfDocument, this.printDialog, this.PrintSettingsTemplate))
                    {
                        if (!pPrintSet.Canceled)
                        {
                            settings = pPrintSet.PDFPrinterSettings;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                this.pdfDocument.Print(settings);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Tisk dokumentu se nezdařil." + "\n" + ex.Message.ToString(), "PDF", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Independent KeyEvent pages
        /// </summary>
        public void MyKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                this.myKeyDownView(sender, e);
                this.myKeyDownList(sender, e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tato metoda by měla být spuštěna ještě pžed zobrazním dokumentu.
        /// </summary>
        private void BeforeShowViewPrivate()
        {
            this.pdfPageView.Visible = false;
            this.pdfPageView.Enabled = false;
            this.pdfPageView.RenderPageOnZoomOut = true;
            this.pdfPageView.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.NoZoom;
            this.pdfDocument.PageLayout = O2S.Components.PDFView4NET.PDFPageLayout.OneColumn;
        }

        /// <summary>
        /// Plní komponenty po načtení dokumentu.
        /// </summary>
        private void ShowViewPrivate()
        {
            try
            {
                this.pdfPageView.AnnotationToolTips = new O2S.Components.PDFView4NET.PDFAnnotationToolTip();
                this.pdfPageView.AnnotationToolTips.Title = "{Author} - {Subject} - {CreationDate}";
                this.listStranky.Items.Clear();
                for (int i = 1; i <= this.pdfDocument.PageCount; i++)
                {
                    this.listStranky.Items.Add("Stránka:  " + i.ToString());
                }
                this.listStranky.SelectedIndex = this.pdfPageView.PageNumber;

                foreach (TabPage item in this.tabControl.TabPages)
                {
                    if (item.Name == "tabPageBookmar")
                    {
                        item.Enabled = (this.pdfDocument.Bookmarks.Count > 0);
                    }
                    if (item.Name == "tabPageAttachment")
                    {
                        item.Enabled = (this.pdfDocument.FileAttachments.Count > 0);
                    }
                }
                this.tabControl.Refresh();
                this.tabControl.SelectedIndex = 0;
                this.slitterAkt = this.tabControl.SelectedIndex;
                this.toolStripLabCount.Text = this.pdfDocument.PageCount.ToString();
                switch (this.viewDefault)
                {
                    case DefaultView.FitWidth:
                        this.pdfPageView.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.FitToWidth;
                        break;
                    case DefaultView.FitVisible:
                        this.pdfPageView.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.FitVisible;
                        break;
                    default:
                        this.pdfPageView.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.NoZoom;
                        break;
                }
                this.toolStripComboZoom.Text = this.PageViewPercentByString();
                this.numberChanger(false);
                this.pdfPageView.Enabled = true;
                this.pdfPageView.Visible = true;
                this.pdfPageView.Focus();
            }
            catch (Exception ex)
            {
                TraceHelper.WriteLine(this, "*", "PDFViewControl.ShowViewPrivate", ex.Message);
                throw new ApplicationException(ex.Message.ToString());
            }
        }

        private string PageViewPercentByString()
        {
            int z = Convert.ToInt32(Math.Floor(this.pdfPageView.Zoom));
            return z.ToString() + "%";
        }

        private void OnSelecting_tabControl(object sender, TabControlCancelEventArgs e)
        {
            if (!e.TabPage.Enabled)
            {
                e.Cancel = true;
                this.tabCancel = true;
            }
            else
            {
                this.tabCancel = false;
            }
        }

        private void OnDrawItem_tabControl(object sender, DrawItemEventArgs e)
        {
            TabPage page = this.tabControl.TabPages[e.Index];
            Rectangle r = this.tabControl.GetTabRect(e.Index);
            r.Height = r.Height;

            using (SolidBrush brush = new SolidBrush(SystemColors.Control))
            {
                using (SolidBrush textBrush = new SolidBrush(SystemColors.ControlText))
                using (StringFormat stringFormat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    if (Convert.ToBoolean(e.State & DrawItemState.Selected))
                    {
                        brush.Color = SystemColors.ControlLight;
                        r.Inflate(2, 2);
                    }
                    if (!page.Enabled)
                    {
                        brush.Color = SystemColors.InactiveBorder;
                        textBrush.Color = SystemColors.GrayText;
                    }

                    if (this.tabControl.Alignment == TabAlignment.Left || this.tabControl.Alignment == TabAlignment.Right)
                    {
                        float angle = 90;
                        if (this.tabControl.Alignment == TabAlignment.Left)
                            angle = 270;
                        PointF p = new PointF(r.Left + r.Width / 2, r.Top + r.Height / 2);
                        e.Graphics.TranslateTransform(p.X, p.Y);
                        e.Graphics.RotateTransform(angle);
                        r = new Rectangle(-(r.Height / 2), -(r.Width / 2), r.Height, r.Width);
                    }
                    if (this.splitContainer.Panel1MinSize < r.Height)
                    {
                        this.splitContainer.Panel1MinSize = r.Height;
                    }
                    e.Graphics.FillRectangle(brush, r);
                    e.Graphics.DrawString(page.Text, e.Font, textBrush, r, stringFormat);
                    e.Graphics.ResetTransform();
                }
            }
        }

        private void OnClick_btnTabSplitter(object sender, EventArgs e)
        {
            this.splitContainer.SplitterDistance = this.splitContainer.Panel1MinSize;
            this.pdfPageView.Focus();
        }

        private void OnEnter_btnTabSplitter2(object sender, EventArgs e)
        {
            this.pdfPageThumbnailView.Focus();
        }

        private void OnClick_tabControl(object sender, EventArgs e)
        {
            if (!this.tabCancel)
            {
                if (this.splitContainer.SplitterDistance <= this.splitContainer.Panel1MinSize)
                {
                    this.splitContainer.SplitterDistance = this.slitterDistanceAkt;
                }
                else
                {
                    if (this.tabControl.SelectedIndex == this.slitterAkt)
                    {
                        this.splitContainer.SplitterDistance = this.splitContainer.Panel1MinSize;
                        this.pdfPageView.Focus();
                    }
                }
                this.slitterAkt = this.tabControl.SelectedIndex;
                this.numberChanger(true);
            }
            this.tabCancel = false;
        }

        private void OnSizeChanged_splitContainer(object sender, EventArgs e)
        {
            if (this.splitContainer.SplitterDistance > this.splitContainer.Panel1MinSize)
            {
                this.slitterDistanceAkt = this.splitContainer.SplitterDistance;
            }
        }

        private void OnSelectedIndexChanged_listStranky(object sender, EventArgs e)
        {
            this.pdfPageView.PageNumber = this.listStranky.SelectedIndex;
        }

        /// <summary>
        /// Udrzovaní ovládacích prvků v pohodě
        /// </summary>
        /// <param name="focus">Změna TabPage</param>
        private void numberChanger(bool focus)
        {
            if (this.pdfDocument.PageCount > 0)
            {
                if (this.splitContainer.SplitterDistance > this.splitContainer.Panel1MinSize)
                {
                    TabPage page = this.tabControl.TabPages[this.tabControl.SelectedIndex];
                    switch (page.Name)
                    {
                        case "tabPagePage":
                            this.listStranky.SelectedIndex = this.pdfPageView.PageNumber;
                            break;
                        case "tabPageThumbnail":
                            if (this.pageChange)
                            {
                                int[] selPag = new int[1];
                                selPag[0] = this.pdfPageView.PageNumber;
                                this.pdfPageThumbnailView.SelectedPages = selPag;
                            }
                            break;
                        case "tabPageBookmar":
                            break;
                        case "tabPageAttachment":
                            break;
                    }
                    if (focus)
                    {
                        switch (page.Name)
                        {
                            case "tabPagePage":
                                this.listStranky.Focus();
                                break;
                            case "tabPageThumbnail":
                                this.pdfPageThumbnailView.Focus();
                                break;
                            case "tabPageBookmar":
                                this.pdfBookmarksView.Focus();
                                break;
                            case "tabPageAttachment":
                                this.pdfFileAttachmentsView.Focus();
                                break;
                        }
                    }
                }
                if (this.pdfPageView.PageNumber <= 0)
                {
                    this.toolStripFirst.Enabled = false;
                    this.toolStripPrevious.Enabled = false;
                    this.toolStripNext.Enabled = (this.pdfDocument.PageCount > 1);
                    this.toolStripLast.Enabled = (this.pdfDocument.PageCount > 1);
                }
                else
                {
                    if (this.pdfPageView.PageNumber + 1 >= this.pdfDocument.PageCount)
                    {
                        this.toolStripFirst.Enabled = true;
                        this.toolStripPrevious.Enabled = true;
                        this.toolStripNext.Enabled = false;
                        this.toolStripLast.Enabled = false;
                    }
                    else
                    {
                        this.toolStripFirst.Enabled = true;
                        this.toolStripPrevious.Enabled = true;
                        this.toolStripNext.Enabled = true;
                        this.toolStripLast.Enabled = true;
                    }
                }
                this.toolStripTextAkt.Text = (this.pdfPageView.PageNumber + 1).ToString();
            }
        }

        private void OnPageNumberChanged_pdfPageView(object sender, EventArgs e)
        {
            this.numberChanger(false);
            this.pageChange = true;
        }

        private void OnMouseClick_pdfPageThumbnailView(object sender, MouseEventArgs e)
        {
            if (this.pdfPageThumbnailView.SelectedPages.Length > 0)
            {
                this.pageChange = false;
                this.pdfPageView.PageNumber = this.pdfPageThumbnailView.SelectedPages[0];
            }
        }

        private void OnClick_toolStripPrint(object sender, EventArgs e)
        {
            using (PDFView.PrinterSettingsFactory pPrintSet = new PDFView.PrinterSettingsFactory(this.pdfDocument, this.printDialog, this.PrintSettingsTemplate))
            {
                if (!pPrintSet.Canceled)
                {
                    this.PDFPrintDocument(pPrintSet.PDFPrinterSettings);
                }
            }
        }

        private void OnClick_toolStripFirst(object sender, EventArgs e)
        {
            this.pdfPageView.GoToFirstPage();
        }

        private void OnClick_toolStripLast(object sender, EventArgs e)
        {
            this.pdfPageView.GoToLastPage();
        }

        private void OnClick_toolStripPrevious(object sender, EventArgs e)
        {
            this.pdfPageView.GoToPrevPage();
        }

        private void OnClick_toolStripNext(object sender, EventArgs e)
        {
            this.pdfPageView.GoToNextPage();
        }

        private void OnKeyPress_toolStripTextAkt(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                this.pdfPageView.Focus();
            }
        }

        private void OnMouseDown_toolStripTextAkt(object sender, MouseEventArgs e)
        {
            this.toolStripTextAkt.SelectionStart = 0;
            this.toolStripTextAkt.SelectionLength = this.toolStripTextAkt.Text.Length;
        }

        private void OnValidating_toolStripTextAkt(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.pdfDocument.PageCount > 0)
                {
                    int i = int.Parse(this.toolStripTextAkt.Text);
                    if ((i > 0) && (i <= this.pdfDocument.PageCount))
                    {
                        this.pdfPageView.PageNumber = i - 1;
                    }
                    else
                    {
                        this.toolStripTextAkt.Text = (this.pdfPageView.PageNumber + 1).ToString();
                    }
                }
                else
                {
                    this.toolStripTextAkt.Text = "1";
                }
            }
            catch
            {
                this.toolStripTextAkt.Text = (this.pdfPageView.PageNumber + 1).ToString();
            }
            finally
            {
                this.toolStripTextAkt.SelectionLength = 0;
            }
        }

        private void OnSelectedIndexChaged_toolStripComboZoom(object sender, EventArgs e)
        {
            this.pdfPageView.Focus();
        }

        private void OnValidating_toolStripComboZoom(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int myInt;
            string txt = this.toolStripComboZoom.Text.Replace("%","");
            if (int.TryParse(txt, out myInt))
            {
                this.pdfPageView.Zoom = (int)Double.Parse(txt);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Neplatná číselná hodnota.", "PDF", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            this.toolStripComboZoom.Text = this.PageViewPercentByString();
            this.viewDefault = DefaultView.Custom;
        }

        private void OnKeyPress_toolStripComboZoom(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                this.pdfPageView.Focus();
            }
        }

        private void OnMouseUp_splitContainer(object sender, MouseEventArgs e)
        {
            this.pdfPageView.Focus();
        }

        private void OnClick_toolStripOut(object sender, EventArgs e)
        {
            double aktZoom = Math.Round(this.pdfPageView.Zoom, 1);
            double noveZoom = (int)Enum.Parse(typeof(zoomStep), zoomStep.Zoom_MIN.ToString());
            foreach (zoomStep value in Enum.GetValues(typeof(zoomStep)))
            {
                int step = (int)Enum.Parse(typeof(zoomStep), value.ToString());
                if (step >= aktZoom)
                    break;
                noveZoom = step;
            }
            this.pdfPageView.Zoom = (int)noveZoom;
            this.toolStripComboZoom.Text = ((int)noveZoom).ToString() + "%";
            this.viewDefault = DefaultView.Custom;
        }

        private void OnClick_toolStripIn(object sender, EventArgs e)
        {
            double aktZoom = Math.Round(this.pdfPageView.Zoom, 1);
            double noveZoom = (int)Enum.Parse(typeof(zoomStep), zoomStep.Zoom_MAX.ToString());
            foreach (zoomStep value in Enum.GetValues(typeof(zoomStep)))
            {
                int step = (int)Enum.Parse(typeof(zoomStep), value.ToString());
                if (step > aktZoom)
                {
                    noveZoom = step;
                    break;
                }
            }
            this.pdfPageView.Zoom = (int)noveZoom;
            this.toolStripComboZoom.Text = noveZoom.ToString() + "%";
            this.viewDefault = DefaultView.Custom;
        }

        private void OnClick_toolStripWidth(object sender, EventArgs e)
        {
            this.pdfPageView.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.FitToWidth;
            this.viewDefault = DefaultView.FitWidth;
            this.toolStripComboZoom.Text = this.PageViewPercentByString();
        }

        private void OnResize_pdfPageView(object sender, EventArgs e)
        {
            if (this.pdfPageView.ZoomMode != O2S.Components.PDFView4NET.PDFZoomMode.NoZoom)
            {
                this.toolStripComboZoom.Text = this.PageViewPercentByString();
            }
        }

        private void OnClick_toolStripVisible(object sender, EventArgs e)
        {
            this.pdfPageView.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.FitVisible;
            this.viewDefault = DefaultView.FitVisible;
            this.toolStripComboZoom.Text = this.PageViewPercentByString();
        }

        private void OnClick_toolStripPDFReader(object sender, EventArgs e)
        {
            string tmpW = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".pdf";
            try
            {
                if (this.pdfDocument.PageCount <= 0)
                {
                    throw new ApplicationException("Není načtený žádný dokument.");
                }
                else
                {
                    if (string.IsNullOrEmpty(this.fileNamePDF))
                    {
                        this.pdfDocument.Save(tmpW);
                    }
                    else
                    {
                        System.IO.File.Copy(this.fileNamePDF, tmpW);
                    }
                }
                System.Diagnostics.Process pRunProcess = System.Diagnostics.Process.Start(
                                                                                            new System.Diagnostics.ProcessStartInfo(tmpW)
                                                                                            {
                                                                                                Verb = "open",
                                                                                                WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal,
                                                                                                UseShellExecute = true
                                                                                            }
                                                                                            );
                if (this.processArray == null)
                {
                    this.processArray = new System.Diagnostics.Process[1];
                }
                else
                {
                    System.Array.Resize(ref this.processArray, this.processArray.Length + 1);
                }
                this.processArray[this.processArray.Length - 1] = pRunProcess;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Spuštění externího prohlížeče PDF dokumentu se nezdařilo." + "\n" + ex.Message.ToString(), "PDF", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void OnKeyDown_pdfPageView(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.myKeyDownView(sender, e);
        }

        private void myKeyDownView(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (((e.Alt && e.KeyCode == System.Windows.Forms.Keys.T) || (e.Control && e.KeyCode == System.Windows.Forms.Keys.P)) && this.toolStripPrint.Enabled)
            {
                e.SuppressKeyPress = true;
                using (PDFView.PrinterSettingsFactory pPrintSet = new PDFView.PrinterSettingsFactory(this.pdfDocument, this.printDialog, this.PrintSettingsTemplate))
                {
                    if (!pPrintSet.Canceled)
                    {
                        this.PDFPrintDocument(pPrintSet.PDFPrinterSettings);
                    }
                }
            }
            else if ((e.Control || e.Alt) && (e.KeyCode == System.Windows.Forms.Keys.Oemplus || e.KeyValue == (int)System.Windows.Forms.Keys.Add))
            {
                e.SuppressKeyPress = true;
                this.OnClick_toolStripIn(sender, null);
            }
            else if ((e.Control || e.Alt) && (e.KeyCode == System.Windows.Forms.Keys.OemMinus || e.KeyValue == (int)System.Windows.Forms.Keys.Subtract))
            {
                e.SuppressKeyPress = true;
                this.OnClick_toolStripOut(sender, null);
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.F8)
            {
                if (this.ViewControl == ControlView.None)
                {
                    this.ViewControl = this.f8ViewControl;
                }
                else
                {
                    this.f8ViewControl = this.ViewControl;
                    this.ViewControl = ControlView.None;
                }
            }
        }

        private void OnKeyDown_listStranky(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.myKeyDownList(sender, e);
        }

        private void myKeyDownList(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control || e.Alt)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Left)
                {
                    e.SuppressKeyPress = true;
                    this.pdfPageView.GoToPrevPage();
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Right)
                {
                    e.SuppressKeyPress = true;
                    this.pdfPageView.GoToNextPage();
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Home)
                {
                    e.SuppressKeyPress = true;
                    this.pdfPageView.GoToFirstPage();
                }
                if (e.KeyCode == System.Windows.Forms.Keys.End)
                {
                    e.SuppressKeyPress = true;
                    this.pdfPageView.GoToLastPage();
                }
            }
        }
    }
}
