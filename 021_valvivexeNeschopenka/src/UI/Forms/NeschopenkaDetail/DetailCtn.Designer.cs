using valvivex.eneschopenka.UI.Tools.UI.Common;
using valvivex.eNeschopenka.UI.Components;

namespace valvivex.eNeschopenka.UI.Forms.NeschopenkaDetail
{
    partial class DetailCtn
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
            this.roundCornerPanelFill = new valvivex.eneschopenka.UI.Tools.UI.Common.RoundCornerPanel();
            this.tabsDetails = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.elementHostUcho1 = new System.Windows.Forms.Integration.ElementHost();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.gridHistorie = new valvivex.eNeschopenka.UI.Components.Grid();
            this.colDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStav = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPozadavekId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colResultID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.datumDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dsHistorie = new valvivex.eNeschopenka.UI.Forms.NeschopenkaDetail.DsHistorie();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.txtAisXml = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.txtCsszXml = new System.Windows.Forms.TextBox();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnZavri = new System.Windows.Forms.Button();
            this.roundCornerPanelFill.SuspendLayout();
            this.tabsDetails.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridHistorie)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // roundCornerPanelFill
            // 
            this.roundCornerPanelFill.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
            this.roundCornerPanelFill.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(141)))), ((int)(((byte)(197)))), ((int)(((byte)(230)))));
            this.roundCornerPanelFill.Controls.Add(this.tabsDetails);
            this.roundCornerPanelFill.Controls.Add(this.pnlButtons);
            this.roundCornerPanelFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.roundCornerPanelFill.Location = new System.Drawing.Point(0, 0);
            this.roundCornerPanelFill.Name = "roundCornerPanelFill";
            this.roundCornerPanelFill.Padding = new System.Windows.Forms.Padding(5);
            this.roundCornerPanelFill.Size = new System.Drawing.Size(870, 552);
            this.roundCornerPanelFill.TabIndex = 7;
            // 
            // tabsDetails
            // 
            this.tabsDetails.Controls.Add(this.tabPage1);
            this.tabsDetails.Controls.Add(this.tabPage4);
            this.tabsDetails.Controls.Add(this.tabPage2);
            this.tabsDetails.Controls.Add(this.tabPage3);
            this.tabsDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabsDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tabsDetails.Location = new System.Drawing.Point(5, 5);
            this.tabsDetails.Name = "tabsDetails";
            this.tabsDetails.SelectedIndex = 0;
            this.tabsDetails.Size = new System.Drawing.Size(860, 485);
            this.tabsDetails.TabIndex = 3;
            this.tabsDetails.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged_tabsDetails);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.elementHostUcho1);
            this.tabPage1.Location = new System.Drawing.Point(4, 24);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(852, 457);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "  Náhled na podání  ";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // elementHostUcho1
            // 
            this.elementHostUcho1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHostUcho1.Location = new System.Drawing.Point(0, 0);
            this.elementHostUcho1.Name = "elementHostUcho1";
            this.elementHostUcho1.Size = new System.Drawing.Size(852, 457);
            this.elementHostUcho1.TabIndex = 0;
            this.elementHostUcho1.Text = "elementHostUcho1";
            this.elementHostUcho1.Child = null;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.gridHistorie);
            this.tabPage4.Location = new System.Drawing.Point(4, 24);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(852, 457);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "  Historie podání  ";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // gridHistorie
            // 
            this.gridHistorie.AutoGenerateColumns = false;
            this.gridHistorie.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridHistorie.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDate,
            this.colStav,
            this.colUser,
            this.colPozadavekId,
            this.colResultID,
            this.datumDataGridViewTextBoxColumn});
            this.gridHistorie.DataSource = this.dsHistorie;
            this.gridHistorie.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridHistorie.Location = new System.Drawing.Point(3, 3);
            this.gridHistorie.Name = "gridHistorie";
            this.gridHistorie.ReadOnly = true;
            this.gridHistorie.RowHeadersWidth = 51;
            this.gridHistorie.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridHistorie.Size = new System.Drawing.Size(846, 451);
            this.gridHistorie.TabIndex = 0;
            // 
            // colDate
            // 
            this.colDate.DataPropertyName = "Datum";
            this.colDate.HeaderText = "Datum a čas";
            this.colDate.MinimumWidth = 6;
            this.colDate.Name = "colDate";
            this.colDate.ReadOnly = true;
            this.colDate.ToolTipText = "Datum a čas odeslání podání";
            this.colDate.Width = 130;
            // 
            // colStav
            // 
            this.colStav.DataPropertyName = "Stav";
            this.colStav.HeaderText = "Stav";
            this.colStav.MinimumWidth = 6;
            this.colStav.Name = "colStav";
            this.colStav.ReadOnly = true;
            this.colStav.ToolTipText = "Stav odeslání";
            this.colStav.Width = 120;
            // 
            // colUser
            // 
            this.colUser.DataPropertyName = "IdUzivatele";
            this.colUser.HeaderText = "Uživatel";
            this.colUser.MinimumWidth = 6;
            this.colUser.Name = "colUser";
            this.colUser.ReadOnly = true;
            this.colUser.Width = 80;
            // 
            // colPozadavekId
            // 
            this.colPozadavekId.DataPropertyName = "PozadavekId";
            this.colPozadavekId.HeaderText = "Požadavek ID";
            this.colPozadavekId.MinimumWidth = 6;
            this.colPozadavekId.Name = "colPozadavekId";
            this.colPozadavekId.ReadOnly = true;
            this.colPozadavekId.Width = 200;
            // 
            // colResultID
            // 
            this.colResultID.DataPropertyName = "OdpovedId";
            this.colResultID.HeaderText = "Odpověď ID";
            this.colResultID.MinimumWidth = 6;
            this.colResultID.Name = "colResultID";
            this.colResultID.ReadOnly = true;
            this.colResultID.Width = 200;
            // 
            // datumDataGridViewTextBoxColumn
            // 
            this.datumDataGridViewTextBoxColumn.DataPropertyName = "Datum";
            this.datumDataGridViewTextBoxColumn.HeaderText = "Datum";
            this.datumDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.datumDataGridViewTextBoxColumn.Name = "datumDataGridViewTextBoxColumn";
            this.datumDataGridViewTextBoxColumn.ReadOnly = true;
            this.datumDataGridViewTextBoxColumn.Width = 130;
            // 
            // dsHistorie
            // 
            this.dsHistorie.AllowEdit = true;
            this.dsHistorie.AllowNew = false;
            this.dsHistorie.AllowRemove = true;
            this.dsHistorie.RaiseListChangedEvents = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.txtAisXml);
            this.tabPage2.Location = new System.Drawing.Point(4, 24);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(852, 457);
            this.tabPage2.TabIndex = 0;
            this.tabPage2.Text = "  Odeslaná data v XML  ";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // txtAisXml
            // 
            this.txtAisXml.BackColor = System.Drawing.Color.White;
            this.txtAisXml.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtAisXml.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtAisXml.Font = new System.Drawing.Font("Consolas", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.txtAisXml.Location = new System.Drawing.Point(3, 3);
            this.txtAisXml.Multiline = true;
            this.txtAisXml.Name = "txtAisXml";
            this.txtAisXml.ReadOnly = true;
            this.txtAisXml.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtAisXml.Size = new System.Drawing.Size(846, 451);
            this.txtAisXml.TabIndex = 2;
            this.txtAisXml.WordWrap = false;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.txtCsszXml);
            this.tabPage3.Location = new System.Drawing.Point(4, 24);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(852, 457);
            this.tabPage3.TabIndex = 1;
            this.tabPage3.Text = "  Přijatá data v XML";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // txtCsszXml
            // 
            this.txtCsszXml.BackColor = System.Drawing.Color.White;
            this.txtCsszXml.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCsszXml.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCsszXml.Font = new System.Drawing.Font("Consolas", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.txtCsszXml.Location = new System.Drawing.Point(3, 3);
            this.txtCsszXml.Multiline = true;
            this.txtCsszXml.Name = "txtCsszXml";
            this.txtCsszXml.ReadOnly = true;
            this.txtCsszXml.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtCsszXml.Size = new System.Drawing.Size(846, 451);
            this.txtCsszXml.TabIndex = 2;
            this.txtCsszXml.WordWrap = false;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnPrint);
            this.pnlButtons.Controls.Add(this.btnZavri);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(5, 490);
            this.pnlButtons.Margin = new System.Windows.Forms.Padding(2);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(860, 57);
            this.pnlButtons.TabIndex = 5;
            // 
            // btnPrint
            // 
            this.btnPrint.BackColor = System.Drawing.Color.White;
            this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnPrint.Image = global::valvivex.eNeschopenka.Properties.Resources.icon_print_39x39;
            this.btnPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPrint.Location = new System.Drawing.Point(4, 5);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(130, 44);
            this.btnPrint.TabIndex = 1;
            this.btnPrint.Text = "      Tisk";
            this.btnPrint.UseVisualStyleBackColor = false;
            this.btnPrint.Click += new System.EventHandler(this.OnClick_btnPrint);
            // 
            // btnZavri
            // 
            this.btnZavri.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnZavri.BackColor = System.Drawing.Color.White;
            this.btnZavri.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnZavri.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(61)))), ((int)(((byte)(90)))));
            this.btnZavri.Location = new System.Drawing.Point(725, 6);
            this.btnZavri.Margin = new System.Windows.Forms.Padding(2);
            this.btnZavri.Name = "btnZavri";
            this.btnZavri.Size = new System.Drawing.Size(131, 44);
            this.btnZavri.TabIndex = 0;
            this.btnZavri.Text = "&Zavři";
            this.btnZavri.UseVisualStyleBackColor = false;
            this.btnZavri.Click += new System.EventHandler(this.OnClick_btnClose);
            // 
            // DetailCtn
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.roundCornerPanelFill);
            this.Name = "DetailCtn";
            this.Size = new System.Drawing.Size(870, 552);
            this.roundCornerPanelFill.ResumeLayout(false);
            this.tabsDetails.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridHistorie)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnZavri;
        private RoundCornerPanel roundCornerPanelFill;
        private System.Windows.Forms.TabControl tabsDetails;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TextBox txtAisXml;
        private System.Windows.Forms.TextBox txtCsszXml;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Integration.ElementHost elementHostUcho1;
        private System.Windows.Forms.TabPage tabPage4;
        private Grid gridHistorie;
        private DsHistorie dsHistorie;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colStav;
        private System.Windows.Forms.DataGridViewTextBoxColumn colUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPozadavekId;
        private System.Windows.Forms.DataGridViewTextBoxColumn colResultID;
        private System.Windows.Forms.DataGridViewTextBoxColumn datumDataGridViewTextBoxColumn;
        private System.Windows.Forms.Button btnPrint;
    }
}
