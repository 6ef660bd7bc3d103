namespace VALVIVEX.Tools.UI.Certificates
{
    partial class SelectServerCertificateForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private CertificateDescriptorWrapperCollection certificateCollection;
        private System.Windows.Forms.CheckBox chbShowCertsWithoutPK;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem miShowCertificate;
        private System.Windows.Forms.ToolStripMenuItem miImportCertificate;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem cmiShowCertificate;
        private System.Windows.Forms.ToolStripMenuItem cmiImportCertificate;
        private System.Windows.Forms.CheckBox chbShowExpiredCerts;
        private System.Windows.Forms.CheckBox chbShowCertsFromAuthorities;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.DataGridViewTextBoxColumn subjectDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn issuerDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn KeyUsage;
        private System.Windows.Forms.DataGridViewTextBoxColumn notAfterDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn HasPrivateKey;
        

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectServerCertificateForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmiShowCertificate = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiImportCertificate = new System.Windows.Forms.ToolStripMenuItem();
            this.certificateCollection = new CertificateDescriptorWrapperCollection();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.chbShowCertsWithoutPK = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chbShowCertsFromAuthorities = new System.Windows.Forms.CheckBox();
            this.chbShowExpiredCerts = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.miShowCertificate = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportCertificate = new System.Windows.Forms.ToolStripMenuItem();
            this.subjectDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.issuerDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KeyUsage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.notAfterDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HasPrivateKey = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.pnlContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            resources.ApplyResources(this.pnlContainer, "pnlContainer");
            this.pnlContainer.Controls.Add(this.pnlMain);
            this.pnlContainer.Controls.Add(this.pnlBottom);
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AutoGenerateColumns = false;
            this.dataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.subjectDataGridViewTextBoxColumn,
            this.issuerDataGridViewTextBoxColumn,
            this.KeyUsage,
            this.notAfterDataGridViewTextBoxColumn,
            this.HasPrivateKey});
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.dataGridView.DataSource = this.certificateCollection;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowTemplate.Height = 24;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.StandardTab = true;
            this.dataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.OnCertificateDoubleClicked_DataGridView);
            this.dataGridView.RowHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.OnCertificateDoubleClicked_DataGridView);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown_dataGridView);
            // 
            // contextMenuStrip
            // 
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiShowCertificate,
            this.cmiImportCertificate});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnItemClicked_contextMenuStrip);
            // 
            // cmiShowCertificate
            // 
            resources.ApplyResources(this.cmiShowCertificate, "cmiShowCertificate");
            this.cmiShowCertificate.Image = global::VALVIVEX.Tools.UI.Properties.Resources.Edit;
            this.cmiShowCertificate.Name = "cmiShowCertificate";
            this.cmiShowCertificate.Tag = "EDIT";
            // 
            // cmiImportCertificate
            // 
            resources.ApplyResources(this.cmiImportCertificate, "cmiImportCertificate");
            this.cmiImportCertificate.Image = global::VALVIVEX.Tools.UI.Properties.Resources.Import;
            this.cmiImportCertificate.Name = "cmiImportCertificate";
            this.cmiImportCertificate.Tag = "IMPORT";
            // 
            // certificateCollection
            // 
            this.certificateCollection.AllowEdit = false;
            this.certificateCollection.AllowNew = false;
            this.certificateCollection.AllowRemove = false;
            this.certificateCollection.RaiseListChangedEvents = true;
            this.certificateCollection.Sort = "Subject";
            // 
            // pnlBottom
            // 
            resources.ApplyResources(this.pnlBottom, "pnlBottom");
            this.pnlBottom.Controls.Add(this.tableLayoutPanel1);
            this.pnlBottom.Name = "pnlBottom";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.chbShowCertsWithoutPK, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.chbShowCertsFromAuthorities, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.chbShowExpiredCerts, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnOK, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // chbShowCertsWithoutPK
            // 
            resources.ApplyResources(this.chbShowCertsWithoutPK, "chbShowCertsWithoutPK");
            this.chbShowCertsWithoutPK.Name = "chbShowCertsWithoutPK";
            this.chbShowCertsWithoutPK.UseVisualStyleBackColor = true;
            this.chbShowCertsWithoutPK.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chb);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.tableLayoutPanel1.SetRowSpan(this.btnCancel, 3);
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // chbShowCertsFromAuthorities
            // 
            resources.ApplyResources(this.chbShowCertsFromAuthorities, "chbShowCertsFromAuthorities");
            this.chbShowCertsFromAuthorities.Name = "chbShowCertsFromAuthorities";
            this.chbShowCertsFromAuthorities.UseVisualStyleBackColor = true;
            this.chbShowCertsFromAuthorities.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chb);
            // 
            // chbShowExpiredCerts
            // 
            resources.ApplyResources(this.chbShowExpiredCerts, "chbShowExpiredCerts");
            this.chbShowExpiredCerts.Name = "chbShowExpiredCerts";
            this.chbShowExpiredCerts.UseVisualStyleBackColor = true;
            this.chbShowExpiredCerts.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chb);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.tableLayoutPanel1.SetRowSpan(this.btnOK, 3);
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // pnlMain
            // 
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Controls.Add(this.dataGridView);
            this.pnlMain.Controls.Add(this.menuStrip);
            this.pnlMain.Name = "pnlMain";
            // 
            // menuStrip
            // 
            resources.ApplyResources(this.menuStrip, "menuStrip");
            this.menuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miShowCertificate,
            this.miImportCertificate});
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnItemClicked_menuStrip);
            // 
            // miShowCertificate
            // 
            resources.ApplyResources(this.miShowCertificate, "miShowCertificate");
            this.miShowCertificate.Image = global::VALVIVEX.Tools.UI.Properties.Resources.Edit;
            this.miShowCertificate.Name = "miShowCertificate";
            this.miShowCertificate.Tag = "EDIT";
            // 
            // miImportCertificate
            // 
            resources.ApplyResources(this.miImportCertificate, "miImportCertificate");
            this.miImportCertificate.Image = global::VALVIVEX.Tools.UI.Properties.Resources.Import;
            this.miImportCertificate.Name = "miImportCertificate";
            this.miImportCertificate.Tag = "IMPORT";
            // 
            // subjectDataGridViewTextBoxColumn
            // 
            this.subjectDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.subjectDataGridViewTextBoxColumn.DataPropertyName = "SubjectName";
            this.subjectDataGridViewTextBoxColumn.FillWeight = 200F;
            resources.ApplyResources(this.subjectDataGridViewTextBoxColumn, "subjectDataGridViewTextBoxColumn");
            this.subjectDataGridViewTextBoxColumn.Name = "subjectDataGridViewTextBoxColumn";
            this.subjectDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // issuerDataGridViewTextBoxColumn
            // 
            this.issuerDataGridViewTextBoxColumn.DataPropertyName = "IssuerName";
            resources.ApplyResources(this.issuerDataGridViewTextBoxColumn, "issuerDataGridViewTextBoxColumn");
            this.issuerDataGridViewTextBoxColumn.Name = "issuerDataGridViewTextBoxColumn";
            this.issuerDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // KeyUsage
            // 
            this.KeyUsage.DataPropertyName = "EnhancedKeyUsage";
            dataGridViewCellStyle1.NullValue = "vše";
            this.KeyUsage.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.KeyUsage, "KeyUsage");
            this.KeyUsage.Name = "KeyUsage";
            this.KeyUsage.ReadOnly = true;
            // 
            // notAfterDataGridViewTextBoxColumn
            // 
            this.notAfterDataGridViewTextBoxColumn.DataPropertyName = "NotAfter";
            dataGridViewCellStyle2.Format = "dd.MM.yyyy HH:mm:ss";
            dataGridViewCellStyle2.NullValue = null;
            this.notAfterDataGridViewTextBoxColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.notAfterDataGridViewTextBoxColumn.FillWeight = 180F;
            resources.ApplyResources(this.notAfterDataGridViewTextBoxColumn, "notAfterDataGridViewTextBoxColumn");
            this.notAfterDataGridViewTextBoxColumn.Name = "notAfterDataGridViewTextBoxColumn";
            this.notAfterDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // HasPrivateKey
            // 
            this.HasPrivateKey.DataPropertyName = "HasPrivateKey";
            resources.ApplyResources(this.HasPrivateKey, "HasPrivateKey");
            this.HasPrivateKey.Name = "HasPrivateKey";
            this.HasPrivateKey.ReadOnly = true;
            // 
            // SelectServerCertificateForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
            this.CancelButton = this.btnCancel;
            this.MainMenuStrip = this.menuStrip;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectServerCertificateForm";
            this.ShowInTaskbar = false;
            this.Controls.SetChildIndex(this.pnlContainer, 0);
            this.pnlContainer.ResumeLayout(false);
            this.pnlContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);

        }

    }
}
