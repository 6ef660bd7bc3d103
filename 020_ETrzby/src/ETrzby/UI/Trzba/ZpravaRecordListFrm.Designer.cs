namespace ETrzby.UI.Trzba
{
    // ReSharper disable UnusedMemberInSuper.Global
    internal partial class ZpravaRecordListFrm
    {

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ETrzby.UI.GridSupport.ETrzbyGrid grid1;
        private ZpravaRecordCollection zpravaRecordCollection1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem detailToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem propertyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printTtoolStripMenuItem;

        private System.Windows.Forms.DataGridViewTextBoxColumn col_uuid_zpravy;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_tag;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_dat_odesl;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_prvni_zaslani;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_CertThumbprint;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_RESP_type;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_RESP_pok;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_RESP_kod;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_RESP_Chyba;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_RESP_ExceptionMessage;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_RESP_test;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZpravaRecordListFrm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.grid1 = new ETrzby.UI.GridSupport.ETrzbyGrid();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.detailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printTtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zpravaRecordCollection1 = new ZpravaRecordCollection(this.components);
            this.col_uuid_zpravy = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_tag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_dat_odesl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_prvni_zaslani = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_CertThumbprint = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_RESP_type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_RESP_pok = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_RESP_kod = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_RESP_Chyba = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_RESP_ExceptionMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_RESP_test = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.grid1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid1
            // 
            this.grid1.AllowUserToAddRows = false;
            this.grid1.AllowUserToDeleteRows = false;
            this.grid1.AutoGenerateColumns = false;
            this.grid1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_uuid_zpravy,
            this.col_tag,
            this.col_dat_odesl,
            this.col_prvni_zaslani,
            this.col_CertThumbprint,
            this.col_RESP_type,
            this.col_RESP_pok,
            this.col_RESP_kod,
            this.col_RESP_Chyba,
            this.col_RESP_ExceptionMessage,
            this.col_RESP_test});
            this.grid1.ContextMenuStrip = this.contextMenuStrip1;
            this.grid1.DataSource = this.zpravaRecordCollection1;
            this.grid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid1.Location = new System.Drawing.Point(0, 0);
            this.grid1.Name = "grid1";
            this.grid1.ReadOnly = true;
            this.grid1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grid1.Size = new System.Drawing.Size(710, 319);
            this.grid1.TabIndex = 0;
            this.grid1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.grid1_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.detailToolStripMenuItem,
            this.propertyToolStripMenuItem,
            this.printTtoolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(172, 70);
            // 
            // detailToolStripMenuItem
            // 
            this.detailToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("detailToolStripMenuItem.Image")));
            this.detailToolStripMenuItem.Name = "detailToolStripMenuItem";
            this.detailToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.detailToolStripMenuItem.Text = "Detail";
            this.detailToolStripMenuItem.Click += new System.EventHandler(this.detailToolStripMenuItem_Click);
            // 
            // propertyToolStripMenuItem
            // 
            this.propertyToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("propertyToolStripMenuItem.Image")));
            this.propertyToolStripMenuItem.Name = "propertyToolStripMenuItem";
            this.propertyToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.propertyToolStripMenuItem.Text = "Nastavení sloupců";
            this.propertyToolStripMenuItem.Click += new System.EventHandler(this.propertyToolStripMenuItem_Click);
            // 
            // printTtoolStripMenuItem
            // 
            this.printTtoolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("printTtoolStripMenuItem.Image")));
            this.printTtoolStripMenuItem.Name = "printTtoolStripMenuItem";
            this.printTtoolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.printTtoolStripMenuItem.Text = "Tisk";
            this.printTtoolStripMenuItem.Visible = false;
            this.printTtoolStripMenuItem.Click += new System.EventHandler(this.printTtoolStripMenuItem_Click);
            // 
            // zpravaRecordCollection1
            // 
            this.zpravaRecordCollection1.AllowEdit = true;
            this.zpravaRecordCollection1.AllowNew = true;
            this.zpravaRecordCollection1.AllowRemove = true;
            this.zpravaRecordCollection1.RaiseListChangedEvents = true;
            this.zpravaRecordCollection1.Sort = "dat_odesl";
            // 
            // col_uuid_zpravy
            // 
            this.col_uuid_zpravy.DataPropertyName = "uuid_zpravy";
            this.col_uuid_zpravy.HeaderText = "UUID Zprávy";
            this.col_uuid_zpravy.Name = "col_uuid_zpravy";
            this.col_uuid_zpravy.ReadOnly = true;
            this.col_uuid_zpravy.Visible = false;
            // 
            // col_tag
            // 
            this.col_tag.DataPropertyName = "Tag";
            this.col_tag.HeaderText = "Tag";
            this.col_tag.Name = "col_tag";
            this.col_tag.ReadOnly = true;
            this.col_tag.Visible = false;
            // 
            // col_dat_odesl
            // 
            this.col_dat_odesl.DataPropertyName = "dat_odesl";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopRight;
            dataGridViewCellStyle1.Format = "G";
            dataGridViewCellStyle1.NullValue = null;
            this.col_dat_odesl.DefaultCellStyle = dataGridViewCellStyle1;
            this.col_dat_odesl.HeaderText = "Datum a čas odeslání";
            this.col_dat_odesl.Name = "col_dat_odesl";
            this.col_dat_odesl.ReadOnly = true;
            this.col_dat_odesl.Width = 120;
            // 
            // col_prvni_zaslani
            // 
            this.col_prvni_zaslani.DataPropertyName = "prvni_zaslani";
            this.col_prvni_zaslani.HeaderText = "První zaslání";
            this.col_prvni_zaslani.Name = "col_prvni_zaslani";
            this.col_prvni_zaslani.ReadOnly = true;
            this.col_prvni_zaslani.Width = 70;
            // 
            // col_CertThumbprint
            // 
            this.col_CertThumbprint.DataPropertyName = "CertThumbprint";
            this.col_CertThumbprint.HeaderText = "Miniatura certifikátu";
            this.col_CertThumbprint.Name = "col_CertThumbprint";
            this.col_CertThumbprint.ReadOnly = true;
            this.col_CertThumbprint.Visible = false;
            // 
            // col_RESP_type
            // 
            this.col_RESP_type.DataPropertyName = "RESP_type_translated";
            this.col_RESP_type.HeaderText = "Výsledek";
            this.col_RESP_type.Name = "col_RESP_type";
            this.col_RESP_type.ReadOnly = true;
            // 
            // col_RESP_pok
            // 
            this.col_RESP_pok.DataPropertyName = "RESP_pok";
            this.col_RESP_pok.HeaderText = "Potvrzovací kód";
            this.col_RESP_pok.Name = "col_RESP_fik";
            this.col_RESP_pok.ReadOnly = true;
            this.col_RESP_pok.Width = 220;
            // 
            // col_RESP_kod
            // 
            this.col_RESP_kod.DataPropertyName = "RESP_kod";
            this.col_RESP_kod.HeaderText = "Kód chyby";
            this.col_RESP_kod.Name = "col_RESP_kod";
            this.col_RESP_kod.ReadOnly = true;
            // 
            // col_RESP_Chyba
            // 
            this.col_RESP_Chyba.DataPropertyName = "RESP_Chyba";
            this.col_RESP_Chyba.HeaderText = "Text chyby";
            this.col_RESP_Chyba.Name = "col_RESP_Chyba";
            this.col_RESP_Chyba.ReadOnly = true;
            this.col_RESP_Chyba.Width = 80;
            // 
            // col_RESP_ExceptionMessage
            // 
            this.col_RESP_ExceptionMessage.DataPropertyName = "RESP_ExceptionMessage";
            this.col_RESP_ExceptionMessage.HeaderText = "Text výjimky";
            this.col_RESP_ExceptionMessage.Name = "col_RESP_ExceptionMessage";
            this.col_RESP_ExceptionMessage.ReadOnly = true;
            // 
            // col_RESP_test
            // 
            this.col_RESP_test.DataPropertyName = "RESP_test";
            this.col_RESP_test.HeaderText = "Test";
            this.col_RESP_test.Name = "col_RESP_test";
            this.col_RESP_test.ReadOnly = true;
            this.col_RESP_test.Width = 35;
            // 
            // ZpravaRecordListFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(710, 319);
            this.Controls.Add(this.grid1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(640, 437);
            this.Name = "ZpravaRecordListFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Protokol";
            ((System.ComponentModel.ISupportInitialize)(this.grid1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
    // ReSharper restore UnusedMemberInSuper.Global
}
