namespace valvivex.eNeschopenka.UI.Forms
{
    partial class CtnSeznam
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            this.pnlZalozky = new System.Windows.Forms.Panel();
            this.layoutHeader = new System.Windows.Forms.TableLayoutPanel();
            this.pnlInfoForm = new System.Windows.Forms.Panel();
            this.lblAboutDll = new System.Windows.Forms.Label();
            this.lblFrontaInfo = new System.Windows.Forms.Label();
            this.lblNeodeslanych = new System.Windows.Forms.Label();
            this.pnlPage = new valvivex.eneschopenka.UI.Tools.UI.Common.RoundCornerPanel();
            this.roundCornerPanel1 = new valvivex.eneschopenka.UI.Tools.UI.Common.RoundCornerPanel();
            this.pbLoad = new System.Windows.Forms.ProgressBar();
            this.pnlLoadInfo = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.gridFronta = new valvivex.eNeschopenka.UI.Components.Grid();
            this.protokolIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.typPodaniDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cinnostDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.stavDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.stavIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rCDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pacientDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.datumPodaniDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cisloDPNDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.csszEvidCisloDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.icoDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.icpeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uzivatelDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.datumOdeslaniDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.iDAisUserDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.csszXmlDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dsNeschopenka = new valvivex.eNeschopenka.UI.Forms.DsNeschopenka();
            this.plnGridInfo = new System.Windows.Forms.Panel();
            this.lblGridCount = new System.Windows.Forms.Label();
            this.pnlInfo = new valvivex.eneschopenka.UI.Tools.UI.Common.RoundCornerPanel();
            this.ctnFrontaSummary = new valvivex.eNeschopenka.UI.Forms.CtnSeznamSummary();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.layoutFilter = new System.Windows.Forms.TableLayoutPanel();
            this.btnLoad = new System.Windows.Forms.Button();
            this.pnlFiltr = new valvivex.eNeschopenka.UI.Forms.CtnSeznamFiltr();
            this.btnClose = new System.Windows.Forms.Button();
            this.btn_BisImport = new System.Windows.Forms.Button();
            this.btnVypnoutOfflineMod = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnOdeslat = new System.Windows.Forms.Button();
            this.btnZablokovat = new System.Windows.Forms.Button();
            this.btn_BisExport = new System.Windows.Forms.Button();
            this.btnDetail = new System.Windows.Forms.Button();
            this.lblCsszInfo = new System.Windows.Forms.Label();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.timeGetStatusCssz = new System.Windows.Forms.Timer(this.components);
            this.pnlZalozky.SuspendLayout();
            this.layoutHeader.SuspendLayout();
            this.pnlInfoForm.SuspendLayout();
            this.pnlPage.SuspendLayout();
            this.roundCornerPanel1.SuspendLayout();
            this.pnlLoadInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridFronta)).BeginInit();
            this.plnGridInfo.SuspendLayout();
            this.pnlInfo.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.layoutFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlZalozky
            // 
            this.pnlZalozky.Controls.Add(this.layoutHeader);
            this.pnlZalozky.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlZalozky.Location = new System.Drawing.Point(0, 0);
            this.pnlZalozky.Name = "pnlZalozky";
            this.pnlZalozky.Padding = new System.Windows.Forms.Padding(2);
            this.pnlZalozky.Size = new System.Drawing.Size(1880, 1135);
            this.pnlZalozky.TabIndex = 0;
            // 
            // layoutHeader
            // 
            this.layoutHeader.ColumnCount = 2;
            this.layoutHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 323F));
            this.layoutHeader.Controls.Add(this.pnlInfoForm, 0, 3);
            this.layoutHeader.Controls.Add(this.lblFrontaInfo, 0, 0);
            this.layoutHeader.Controls.Add(this.lblNeodeslanych, 1, 0);
            this.layoutHeader.Controls.Add(this.pnlPage, 0, 2);
            this.layoutHeader.Controls.Add(this.lblCsszInfo, 0, 1);
            this.layoutHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutHeader.Location = new System.Drawing.Point(2, 2);
            this.layoutHeader.Name = "layoutHeader";
            this.layoutHeader.RowCount = 4;
            this.layoutHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.layoutHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.layoutHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.layoutHeader.Size = new System.Drawing.Size(1876, 1131);
            this.layoutHeader.TabIndex = 3;
            // 
            // pnlInfoForm
            // 
            this.pnlInfoForm.BackColor = System.Drawing.Color.White;
            this.layoutHeader.SetColumnSpan(this.pnlInfoForm, 2);
            this.pnlInfoForm.Controls.Add(this.lblAboutDll);
            this.pnlInfoForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlInfoForm.Location = new System.Drawing.Point(3, 1109);
            this.pnlInfoForm.Name = "pnlInfoForm";
            this.pnlInfoForm.Size = new System.Drawing.Size(1870, 19);
            this.pnlInfoForm.TabIndex = 6;
            // 
            // lblAboutDll
            // 
            this.lblAboutDll.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblAboutDll.ForeColor = System.Drawing.Color.Gray;
            this.lblAboutDll.Location = new System.Drawing.Point(1549, 0);
            this.lblAboutDll.Name = "lblAboutDll";
            this.lblAboutDll.Size = new System.Drawing.Size(321, 19);
            this.lblAboutDll.TabIndex = 0;
            this.lblAboutDll.Text = "Klient: {0}, Server: {1} ";
            this.lblAboutDll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblFrontaInfo
            // 
            this.lblFrontaInfo.AutoSize = true;
            this.lblFrontaInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblFrontaInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblFrontaInfo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblFrontaInfo.Location = new System.Drawing.Point(3, 0);
            this.lblFrontaInfo.Name = "lblFrontaInfo";
            this.lblFrontaInfo.Size = new System.Drawing.Size(1547, 25);
            this.lblFrontaInfo.TabIndex = 1;
            this.lblFrontaInfo.Text = "Fronta info";
            this.lblFrontaInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblFrontaInfo.DoubleClick += new System.EventHandler(this.OnDoubleClick_lblFrontaInfo);
            // 
            // lblNeodeslanych
            // 
            this.lblNeodeslanych.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblNeodeslanych.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblNeodeslanych.ForeColor = System.Drawing.Color.Blue;
            this.lblNeodeslanych.Location = new System.Drawing.Point(1561, 0);
            this.lblNeodeslanych.Name = "lblNeodeslanych";
            this.lblNeodeslanych.Padding = new System.Windows.Forms.Padding(0, 0, 12, 0);
            this.layoutHeader.SetRowSpan(this.lblNeodeslanych, 2);
            this.lblNeodeslanych.Size = new System.Drawing.Size(312, 50);
            this.lblNeodeslanych.TabIndex = 0;
            this.lblNeodeslanych.Text = "Neodeslaných podání 0 / 0";
            this.lblNeodeslanych.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblNeodeslanych.Visible = false;
            // 
            // pnlPage
            // 
            this.pnlPage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
            this.pnlPage.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(141)))), ((int)(((byte)(197)))), ((int)(((byte)(230)))));
            this.layoutHeader.SetColumnSpan(this.pnlPage, 2);
            this.pnlPage.Controls.Add(this.roundCornerPanel1);
            this.pnlPage.Controls.Add(this.pnlInfo);
            this.pnlPage.Controls.Add(this.pnlButtons);
            this.pnlPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPage.Location = new System.Drawing.Point(8, 58);
            this.pnlPage.Margin = new System.Windows.Forms.Padding(8);
            this.pnlPage.Name = "pnlPage";
            this.pnlPage.Padding = new System.Windows.Forms.Padding(10);
            this.pnlPage.Size = new System.Drawing.Size(1860, 1040);
            this.pnlPage.TabIndex = 1;
            // 
            // roundCornerPanel1
            // 
            this.roundCornerPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
            this.roundCornerPanel1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(141)))), ((int)(((byte)(197)))), ((int)(((byte)(230)))));
            this.roundCornerPanel1.BorderWidth = 10;
            this.roundCornerPanel1.Controls.Add(this.pbLoad);
            this.roundCornerPanel1.Controls.Add(this.pnlLoadInfo);
            this.roundCornerPanel1.Controls.Add(this.gridFronta);
            this.roundCornerPanel1.Controls.Add(this.plnGridInfo);
            this.roundCornerPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.roundCornerPanel1.Location = new System.Drawing.Point(10, 10);
            this.roundCornerPanel1.Name = "roundCornerPanel1";
            this.roundCornerPanel1.Padding = new System.Windows.Forms.Padding(10);
            this.roundCornerPanel1.Size = new System.Drawing.Size(1534, 832);
            this.roundCornerPanel1.TabIndex = 1;
            // 
            // pbLoad
            // 
            this.pbLoad.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pbLoad.Location = new System.Drawing.Point(10, 687);
            this.pbLoad.Name = "pbLoad";
            this.pbLoad.Size = new System.Drawing.Size(1514, 6);
            this.pbLoad.TabIndex = 3;
            this.pbLoad.Visible = false;
            // 
            // pnlLoadInfo
            // 
            this.pnlLoadInfo.BackColor = System.Drawing.Color.White;
            this.pnlLoadInfo.Controls.Add(this.label1);
            this.pnlLoadInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlLoadInfo.ForeColor = System.Drawing.Color.Gray;
            this.pnlLoadInfo.Location = new System.Drawing.Point(10, 693);
            this.pnlLoadInfo.Name = "pnlLoadInfo";
            this.pnlLoadInfo.Size = new System.Drawing.Size(1514, 129);
            this.pnlLoadInfo.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(1514, 129);
            this.label1.TabIndex = 0;
            this.label1.Text = "Načítání dat";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // gridFronta
            // 
            this.gridFronta.AllowUserToAddRows = false;
            this.gridFronta.AllowUserToDeleteRows = false;
            this.gridFronta.AllowUserToResizeRows = false;
            this.gridFronta.AutoGenerateColumns = false;
            this.gridFronta.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.gridFronta.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridFronta.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
            this.gridFronta.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridFronta.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.protokolIDDataGridViewTextBoxColumn,
            this.typPodaniDataGridViewTextBoxColumn,
            this.cinnostDataGridViewTextBoxColumn,
            this.stavDataGridViewTextBoxColumn,
            this.stavIDDataGridViewTextBoxColumn,
            this.rCDataGridViewTextBoxColumn,
            this.pacientDataGridViewTextBoxColumn,
            this.datumPodaniDataGridViewTextBoxColumn,
            this.cisloDPNDataGridViewTextBoxColumn,
            this.csszEvidCisloDataGridViewTextBoxColumn,
            this.icoDataGridViewTextBoxColumn,
            this.icpeDataGridViewTextBoxColumn,
            this.uzivatelDataGridViewTextBoxColumn,
            this.datumOdeslaniDataGridViewTextBoxColumn,
            this.iDAisUserDataGridViewTextBoxColumn,
            this.csszXmlDataGridViewTextBoxColumn});
            this.gridFronta.DataSource = this.dsNeschopenka;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridFronta.DefaultCellStyle = dataGridViewCellStyle6;
            this.gridFronta.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridFronta.Location = new System.Drawing.Point(10, 28);
            this.gridFronta.Margin = new System.Windows.Forms.Padding(3, 22, 3, 3);
            this.gridFronta.MultiSelect = false;
            this.gridFronta.Name = "gridFronta";
            this.gridFronta.ReadOnly = true;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridFronta.RowHeadersDefaultCellStyle = dataGridViewCellStyle7;
            this.gridFronta.RowHeadersWidth = 25;
            this.gridFronta.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridFronta.Size = new System.Drawing.Size(1514, 794);
            this.gridFronta.StandardTab = true;
            this.gridFronta.TabIndex = 0;
            this.gridFronta.Visible = false;
            this.gridFronta.DataSourceChanged += new System.EventHandler(this.OnDataSourceChanged_gridFronta);
            this.gridFronta.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.OnCellMouseDoubleClick_gridFronta);
            this.gridFronta.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnRowEnter_gridFronta);
            this.gridFronta.Sorted += new System.EventHandler(this.OnSorted_gridFronta);
            this.gridFronta.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyDown_gridFronta);
            // 
            // protokolIDDataGridViewTextBoxColumn
            // 
            this.protokolIDDataGridViewTextBoxColumn.DataPropertyName = "ProtokolID";
            this.protokolIDDataGridViewTextBoxColumn.HeaderText = "ProtokolID";
            this.protokolIDDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.protokolIDDataGridViewTextBoxColumn.Name = "protokolIDDataGridViewTextBoxColumn";
            this.protokolIDDataGridViewTextBoxColumn.ReadOnly = true;
            this.protokolIDDataGridViewTextBoxColumn.Width = 82;
            // 
            // typPodaniDataGridViewTextBoxColumn
            // 
            this.typPodaniDataGridViewTextBoxColumn.DataPropertyName = "TypPodani";
            this.typPodaniDataGridViewTextBoxColumn.HeaderText = "Typ Podaní";
            this.typPodaniDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.typPodaniDataGridViewTextBoxColumn.Name = "typPodaniDataGridViewTextBoxColumn";
            this.typPodaniDataGridViewTextBoxColumn.ReadOnly = true;
            this.typPodaniDataGridViewTextBoxColumn.Width = 81;
            // 
            // cinnostDataGridViewTextBoxColumn
            // 
            this.cinnostDataGridViewTextBoxColumn.DataPropertyName = "Cinnost";
            this.cinnostDataGridViewTextBoxColumn.HeaderText = "Činnost";
            this.cinnostDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.cinnostDataGridViewTextBoxColumn.Name = "cinnostDataGridViewTextBoxColumn";
            this.cinnostDataGridViewTextBoxColumn.ReadOnly = true;
            this.cinnostDataGridViewTextBoxColumn.Width = 67;
            // 
            // stavDataGridViewTextBoxColumn
            // 
            this.stavDataGridViewTextBoxColumn.DataPropertyName = "Stav";
            this.stavDataGridViewTextBoxColumn.HeaderText = "Stav protokolu";
            this.stavDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.stavDataGridViewTextBoxColumn.Name = "stavDataGridViewTextBoxColumn";
            this.stavDataGridViewTextBoxColumn.ReadOnly = true;
            this.stavDataGridViewTextBoxColumn.Width = 93;
            // 
            // stavIDDataGridViewTextBoxColumn
            // 
            this.stavIDDataGridViewTextBoxColumn.DataPropertyName = "StavID";
            this.stavIDDataGridViewTextBoxColumn.HeaderText = "StavID";
            this.stavIDDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.stavIDDataGridViewTextBoxColumn.Name = "stavIDDataGridViewTextBoxColumn";
            this.stavIDDataGridViewTextBoxColumn.ReadOnly = true;
            this.stavIDDataGridViewTextBoxColumn.Visible = false;
            this.stavIDDataGridViewTextBoxColumn.Width = 78;
            // 
            // rCDataGridViewTextBoxColumn
            // 
            this.rCDataGridViewTextBoxColumn.DataPropertyName = "RC";
            this.rCDataGridViewTextBoxColumn.HeaderText = "Rodné číslo, Datum narození";
            this.rCDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.rCDataGridViewTextBoxColumn.Name = "rCDataGridViewTextBoxColumn";
            this.rCDataGridViewTextBoxColumn.ReadOnly = true;
            this.rCDataGridViewTextBoxColumn.Width = 119;
            // 
            // pacientDataGridViewTextBoxColumn
            // 
            this.pacientDataGridViewTextBoxColumn.DataPropertyName = "Pacient";
            this.pacientDataGridViewTextBoxColumn.HeaderText = "Příjmení, Jméno";
            this.pacientDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.pacientDataGridViewTextBoxColumn.Name = "pacientDataGridViewTextBoxColumn";
            this.pacientDataGridViewTextBoxColumn.ReadOnly = true;
            this.pacientDataGridViewTextBoxColumn.Width = 101;
            // 
            // datumPodaniDataGridViewTextBoxColumn
            // 
            this.datumPodaniDataGridViewTextBoxColumn.DataPropertyName = "DatumPodani";
            this.datumPodaniDataGridViewTextBoxColumn.HeaderText = "Datum podání";
            this.datumPodaniDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.datumPodaniDataGridViewTextBoxColumn.Name = "datumPodaniDataGridViewTextBoxColumn";
            this.datumPodaniDataGridViewTextBoxColumn.ReadOnly = true;
            this.datumPodaniDataGridViewTextBoxColumn.Width = 92;
            // 
            // cisloDPNDataGridViewTextBoxColumn
            // 
            this.cisloDPNDataGridViewTextBoxColumn.DataPropertyName = "CisloDPN";
            this.cisloDPNDataGridViewTextBoxColumn.HeaderText = "Číslo (DPN/NP)";
            this.cisloDPNDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.cisloDPNDataGridViewTextBoxColumn.Name = "cisloDPNDataGridViewTextBoxColumn";
            this.cisloDPNDataGridViewTextBoxColumn.ReadOnly = true;
            this.cisloDPNDataGridViewTextBoxColumn.Width = 99;
            // 
            // csszEvidCisloDataGridViewTextBoxColumn
            // 
            this.csszEvidCisloDataGridViewTextBoxColumn.DataPropertyName = "CsszEvidCislo";
            this.csszEvidCisloDataGridViewTextBoxColumn.HeaderText = "Evidenční číslo ČSSZ";
            this.csszEvidCisloDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.csszEvidCisloDataGridViewTextBoxColumn.Name = "csszEvidCisloDataGridViewTextBoxColumn";
            this.csszEvidCisloDataGridViewTextBoxColumn.ReadOnly = true;
            this.csszEvidCisloDataGridViewTextBoxColumn.Width = 101;
            // 
            // icoDataGridViewTextBoxColumn
            // 
            this.icoDataGridViewTextBoxColumn.DataPropertyName = "Ico";
            this.icoDataGridViewTextBoxColumn.HeaderText = "IČO";
            this.icoDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.icoDataGridViewTextBoxColumn.Name = "icoDataGridViewTextBoxColumn";
            this.icoDataGridViewTextBoxColumn.ReadOnly = true;
            this.icoDataGridViewTextBoxColumn.Width = 50;
            // 
            // icpeDataGridViewTextBoxColumn
            // 
            this.icpeDataGridViewTextBoxColumn.DataPropertyName = "Icpe";
            this.icpeDataGridViewTextBoxColumn.HeaderText = "IČPE";
            this.icpeDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.icpeDataGridViewTextBoxColumn.Name = "icpeDataGridViewTextBoxColumn";
            this.icpeDataGridViewTextBoxColumn.ReadOnly = true;
            this.icpeDataGridViewTextBoxColumn.Width = 56;
            // 
            // uzivatelDataGridViewTextBoxColumn
            // 
            this.uzivatelDataGridViewTextBoxColumn.DataPropertyName = "Uzivatel";
            this.uzivatelDataGridViewTextBoxColumn.HeaderText = "Uživatel";
            this.uzivatelDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.uzivatelDataGridViewTextBoxColumn.Name = "uzivatelDataGridViewTextBoxColumn";
            this.uzivatelDataGridViewTextBoxColumn.ReadOnly = true;
            this.uzivatelDataGridViewTextBoxColumn.Width = 70;
            // 
            // datumOdeslaniDataGridViewTextBoxColumn
            // 
            this.datumOdeslaniDataGridViewTextBoxColumn.DataPropertyName = "DatumOdeslani";
            this.datumOdeslaniDataGridViewTextBoxColumn.HeaderText = "Datum poslední změny stavu";
            this.datumOdeslaniDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.datumOdeslaniDataGridViewTextBoxColumn.Name = "datumOdeslaniDataGridViewTextBoxColumn";
            this.datumOdeslaniDataGridViewTextBoxColumn.ReadOnly = true;
            this.datumOdeslaniDataGridViewTextBoxColumn.Width = 131;
            // 
            // iDAisUserDataGridViewTextBoxColumn
            // 
            this.iDAisUserDataGridViewTextBoxColumn.DataPropertyName = "IDAisUser";
            this.iDAisUserDataGridViewTextBoxColumn.HeaderText = "IDAisUser";
            this.iDAisUserDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.iDAisUserDataGridViewTextBoxColumn.Name = "iDAisUserDataGridViewTextBoxColumn";
            this.iDAisUserDataGridViewTextBoxColumn.ReadOnly = true;
            this.iDAisUserDataGridViewTextBoxColumn.Visible = false;
            this.iDAisUserDataGridViewTextBoxColumn.Width = 99;
            // 
            // csszXmlDataGridViewTextBoxColumn
            // 
            this.csszXmlDataGridViewTextBoxColumn.DataPropertyName = "CsszXml";
            this.csszXmlDataGridViewTextBoxColumn.HeaderText = "CsszXml";
            this.csszXmlDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.csszXmlDataGridViewTextBoxColumn.Name = "csszXmlDataGridViewTextBoxColumn";
            this.csszXmlDataGridViewTextBoxColumn.ReadOnly = true;
            this.csszXmlDataGridViewTextBoxColumn.Visible = false;
            this.csszXmlDataGridViewTextBoxColumn.Width = 90;
            // 
            // dsNeschopenka
            // 
            this.dsNeschopenka.AllowEdit = true;
            this.dsNeschopenka.AllowNew = false;
            this.dsNeschopenka.AllowRemove = true;
            this.dsNeschopenka.RaiseListChangedEvents = true;
            // 
            // plnGridInfo
            // 
            this.plnGridInfo.Controls.Add(this.lblGridCount);
            this.plnGridInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.plnGridInfo.Location = new System.Drawing.Point(10, 10);
            this.plnGridInfo.Name = "plnGridInfo";
            this.plnGridInfo.Size = new System.Drawing.Size(1514, 18);
            this.plnGridInfo.TabIndex = 2;
            // 
            // lblGridCount
            // 
            this.lblGridCount.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblGridCount.ForeColor = System.Drawing.Color.Gray;
            this.lblGridCount.Location = new System.Drawing.Point(1365, 0);
            this.lblGridCount.Name = "lblGridCount";
            this.lblGridCount.Size = new System.Drawing.Size(149, 18);
            this.lblGridCount.TabIndex = 1;
            this.lblGridCount.Text = "{0} / {1}";
            this.lblGridCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlInfo
            // 
            this.pnlInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
            this.pnlInfo.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(141)))), ((int)(((byte)(197)))), ((int)(((byte)(230)))));
            this.pnlInfo.BorderWidth = 10;
            this.pnlInfo.Controls.Add(this.ctnFrontaSummary);
            this.pnlInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlInfo.Location = new System.Drawing.Point(10, 842);
            this.pnlInfo.MinimumSize = new System.Drawing.Size(0, 140);
            this.pnlInfo.Name = "pnlInfo";
            this.pnlInfo.Padding = new System.Windows.Forms.Padding(10, 15, 10, 10);
            this.pnlInfo.Size = new System.Drawing.Size(1534, 188);
            this.pnlInfo.TabIndex = 0;
            // 
            // ctnFrontaSummary
            // 
            this.ctnFrontaSummary.AutoScroll = true;
            this.ctnFrontaSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctnFrontaSummary.Location = new System.Drawing.Point(10, 15);
            this.ctnFrontaSummary.Margin = new System.Windows.Forms.Padding(4);
            this.ctnFrontaSummary.Name = "ctnFrontaSummary";
            this.ctnFrontaSummary.Size = new System.Drawing.Size(1514, 163);
            this.ctnFrontaSummary.TabIndex = 0;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.layoutFilter);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlButtons.Location = new System.Drawing.Point(1544, 10);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.pnlButtons.Size = new System.Drawing.Size(306, 1020);
            this.pnlButtons.TabIndex = 0;
            // 
            // layoutFilter
            // 
            this.layoutFilter.ColumnCount = 1;
            this.layoutFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutFilter.Controls.Add(this.btnLoad, 0, 9);
            this.layoutFilter.Controls.Add(this.pnlFiltr, 0, 8);
            this.layoutFilter.Controls.Add(this.btnClose, 0, 0);
            this.layoutFilter.Controls.Add(this.btn_BisImport, 0, 7);
            this.layoutFilter.Controls.Add(this.btnVypnoutOfflineMod, 0, 4);
            this.layoutFilter.Controls.Add(this.btnPrint, 0, 3);
            this.layoutFilter.Controls.Add(this.btnOdeslat, 0, 2);
            this.layoutFilter.Controls.Add(this.btnZablokovat, 0, 5);
            this.layoutFilter.Controls.Add(this.btn_BisExport, 0, 6);
            this.layoutFilter.Controls.Add(this.btnDetail, 0, 1);
            this.layoutFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutFilter.Location = new System.Drawing.Point(5, 0);
            this.layoutFilter.Margin = new System.Windows.Forms.Padding(0);
            this.layoutFilter.Name = "layoutFilter";
            this.layoutFilter.RowCount = 10;
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.layoutFilter.Size = new System.Drawing.Size(296, 1020);
            this.layoutFilter.TabIndex = 10;
            // 
            // btnLoad
            // 
            this.btnLoad.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnLoad.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnLoad.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnLoad.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.btnLoad.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(61)))), ((int)(((byte)(90)))));
            this.btnLoad.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnLoad.Location = new System.Drawing.Point(2, 986);
            this.btnLoad.Margin = new System.Windows.Forms.Padding(2);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(292, 32);
            this.btnLoad.TabIndex = 17;
            this.btnLoad.Text = " Aplikovat filtr";
            this.btnLoad.UseVisualStyleBackColor = false;
            this.btnLoad.Click += new System.EventHandler(this.OnClick_btnLoad);
            // 
            // pnlFiltr
            // 
            this.pnlFiltr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFiltr.Location = new System.Drawing.Point(4, 260);
            this.pnlFiltr.Margin = new System.Windows.Forms.Padding(4);
            this.pnlFiltr.Name = "pnlFiltr";
            this.pnlFiltr.Size = new System.Drawing.Size(288, 720);
            this.pnlFiltr.TabIndex = 10;
            this.pnlFiltr.userId = 0;
            // 
            // btnClose
            // 
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnClose.Location = new System.Drawing.Point(2, 2);
            this.btnClose.Margin = new System.Windows.Forms.Padding(2);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(292, 28);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Zavřít";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.OnClick_btnClose);
            // 
            // btn_BisImport
            // 
            this.btn_BisImport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btn_BisImport.Location = new System.Drawing.Point(2, 226);
            this.btn_BisImport.Margin = new System.Windows.Forms.Padding(2);
            this.btn_BisImport.Name = "btn_BisImport";
            this.btn_BisImport.Size = new System.Drawing.Size(292, 28);
            this.btn_BisImport.TabIndex = 8;
            this.btn_BisImport.Text = "Importovat podání";
            this.btn_BisImport.UseVisualStyleBackColor = true;
            this.btn_BisImport.Visible = false;
            this.btn_BisImport.Click += new System.EventHandler(this.BISImport);
            // 
            // btnVypnoutOfflineMod
            // 
            this.btnVypnoutOfflineMod.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnVypnoutOfflineMod.Enabled = false;
            this.btnVypnoutOfflineMod.Location = new System.Drawing.Point(2, 130);
            this.btnVypnoutOfflineMod.Margin = new System.Windows.Forms.Padding(2);
            this.btnVypnoutOfflineMod.Name = "btnVypnoutOfflineMod";
            this.btnVypnoutOfflineMod.Size = new System.Drawing.Size(292, 28);
            this.btnVypnoutOfflineMod.TabIndex = 6;
            this.btnVypnoutOfflineMod.Text = "Vypnout Offline mód";
            this.btnVypnoutOfflineMod.UseVisualStyleBackColor = true;
            this.btnVypnoutOfflineMod.Click += new System.EventHandler(this.OnClick_btnVypnoutOfflineMod);
            // 
            // btnPrint
            // 
            this.btnPrint.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnPrint.Location = new System.Drawing.Point(2, 98);
            this.btnPrint.Margin = new System.Windows.Forms.Padding(2);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(292, 28);
            this.btnPrint.TabIndex = 5;
            this.btnPrint.Text = "Vytisknout neodeslané";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.OnClick_btnPrint);
            // 
            // btnOdeslat
            // 
            this.btnOdeslat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnOdeslat.Location = new System.Drawing.Point(2, 66);
            this.btnOdeslat.Margin = new System.Windows.Forms.Padding(2);
            this.btnOdeslat.Name = "btnOdeslat";
            this.btnOdeslat.Size = new System.Drawing.Size(292, 28);
            this.btnOdeslat.TabIndex = 9;
            this.btnOdeslat.Text = "Odeslat podání";
            this.btnOdeslat.UseVisualStyleBackColor = true;
            this.btnOdeslat.Click += new System.EventHandler(this.SendPodaniToCsszClick);
            // 
            // btnZablokovat
            // 
            this.btnZablokovat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnZablokovat.Location = new System.Drawing.Point(2, 162);
            this.btnZablokovat.Margin = new System.Windows.Forms.Padding(2);
            this.btnZablokovat.Name = "btnZablokovat";
            this.btnZablokovat.Size = new System.Drawing.Size(292, 28);
            this.btnZablokovat.TabIndex = 3;
            this.btnZablokovat.Text = "Zablokovat odeslání";
            this.btnZablokovat.UseVisualStyleBackColor = true;
            this.btnZablokovat.Click += new System.EventHandler(this.OnClick_btnZablokovat);
            // 
            // btn_BisExport
            // 
            this.btn_BisExport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btn_BisExport.Location = new System.Drawing.Point(2, 194);
            this.btn_BisExport.Margin = new System.Windows.Forms.Padding(2);
            this.btn_BisExport.Name = "btn_BisExport";
            this.btn_BisExport.Size = new System.Drawing.Size(292, 28);
            this.btn_BisExport.TabIndex = 7;
            this.btn_BisExport.Text = "Exportovat podání";
            this.btn_BisExport.UseVisualStyleBackColor = true;
            this.btn_BisExport.Visible = false;
            this.btn_BisExport.Click += new System.EventHandler(this.BisExport);
            // 
            // btnDetail
            // 
            this.btnDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDetail.Location = new System.Drawing.Point(2, 34);
            this.btnDetail.Margin = new System.Windows.Forms.Padding(2);
            this.btnDetail.Name = "btnDetail";
            this.btnDetail.Size = new System.Drawing.Size(292, 28);
            this.btnDetail.TabIndex = 0;
            this.btnDetail.Text = "Zobrazit detail";
            this.btnDetail.UseVisualStyleBackColor = true;
            this.btnDetail.Click += new System.EventHandler(this.OnClick_btnDetail);
            // 
            // lblCsszInfo
            // 
            this.lblCsszInfo.AutoSize = true;
            this.lblCsszInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCsszInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCsszInfo.ForeColor = System.Drawing.Color.Red;
            this.lblCsszInfo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCsszInfo.Location = new System.Drawing.Point(3, 25);
            this.lblCsszInfo.Name = "lblCsszInfo";
            this.lblCsszInfo.Size = new System.Drawing.Size(1547, 25);
            this.lblCsszInfo.TabIndex = 2;
            this.lblCsszInfo.Text = "Stav ČSSZ";
            // 
            // pnlMain
            // 
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(1880, 1135);
            this.pnlMain.TabIndex = 0;
            // 
            // timeGetStatusCssz
            // 
            this.timeGetStatusCssz.Interval = 30000;
            this.timeGetStatusCssz.Tick += new System.EventHandler(this.TimeGetCsszStatus);
            // 
            // CtnSeznam
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(0, 600);
            this.Controls.Add(this.pnlZalozky);
            this.Controls.Add(this.pnlMain);
            this.Name = "CtnSeznam";
            this.Size = new System.Drawing.Size(1880, 1135);
            this.Load += new System.EventHandler(this.OnLoad_CtnSeznam);
            this.pnlZalozky.ResumeLayout(false);
            this.layoutHeader.ResumeLayout(false);
            this.layoutHeader.PerformLayout();
            this.pnlInfoForm.ResumeLayout(false);
            this.pnlPage.ResumeLayout(false);
            this.roundCornerPanel1.ResumeLayout(false);
            this.pnlLoadInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridFronta)).EndInit();
            this.plnGridInfo.ResumeLayout(false);
            this.pnlInfo.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.layoutFilter.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlZalozky;
        private System.Windows.Forms.Panel pnlButtons;
        private valvivex.eneschopenka.UI.Tools.UI.Common.RoundCornerPanel pnlPage;
        private valvivex.eneschopenka.UI.Tools.UI.Common.RoundCornerPanel pnlInfo;
        private valvivex.eneschopenka.UI.Tools.UI.Common.RoundCornerPanel roundCornerPanel1;
        private System.Windows.Forms.Button btnDetail;
        private valvivex.eNeschopenka.UI.Components.Grid gridFronta;
        private DsNeschopenka dsNeschopenka;
        private System.Windows.Forms.Button btnZablokovat;
        private System.Windows.Forms.Label lblNeodeslanych;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnClose;
        private CtnSeznamSummary ctnFrontaSummary;
        private System.Windows.Forms.Button btnVypnoutOfflineMod;
        private System.Windows.Forms.Label lblFrontaInfo;
        private System.Windows.Forms.Panel pnlLoadInfo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel plnGridInfo;
        private System.Windows.Forms.Label lblGridCount;
        private System.Windows.Forms.ProgressBar pbLoad;
        private System.Windows.Forms.Button btn_BisImport;
        private System.Windows.Forms.Button btn_BisExport;
        private System.Windows.Forms.Button btnOdeslat;
        private System.Windows.Forms.Timer timeGetStatusCssz;
        private System.Windows.Forms.Label lblCsszInfo;
        private System.Windows.Forms.TableLayoutPanel layoutFilter;
        private System.Windows.Forms.Button btnLoad;
        private CtnSeznamFiltr pnlFiltr;
        private System.Windows.Forms.DataGridViewTextBoxColumn protokolIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn typPodaniDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cinnostDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn stavDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn stavIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn rCDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn pacientDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn datumPodaniDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cisloDPNDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn csszEvidCisloDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn icoDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn icpeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn uzivatelDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn datumOdeslaniDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn iDAisUserDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn csszXmlDataGridViewTextBoxColumn;
        private System.Windows.Forms.TableLayoutPanel layoutHeader;
        private System.Windows.Forms.Panel pnlInfoForm;
        private System.Windows.Forms.Label lblAboutDll;
    }
}
