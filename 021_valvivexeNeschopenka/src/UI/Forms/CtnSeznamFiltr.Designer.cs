namespace valvivex.eNeschopenka.UI.Forms
{
	partial class CtnSeznamFiltr
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pnlFiltr = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblNadpis = new System.Windows.Forms.Label();
			this.chbMy = new System.Windows.Forms.CheckBox();
			this.chbObdobi = new System.Windows.Forms.CheckBox();
			this.teDPN = new System.Windows.Forms.TextBox();
			this.teDatumOd = new System.Windows.Forms.DateTimePicker();
			this.teRC = new System.Windows.Forms.TextBox();
			this.cbStavPodani = new System.Windows.Forms.ComboBox();
			this.chbRC = new System.Windows.Forms.CheckBox();
			this.chbTypPodani = new System.Windows.Forms.CheckBox();
			this.teICPE = new System.Windows.Forms.TextBox();
			this.chbStavPodani = new System.Windows.Forms.CheckBox();
			this.chbICPE = new System.Windows.Forms.CheckBox();
			this.cbTypPodani = new System.Windows.Forms.ComboBox();
			this.teICO = new System.Windows.Forms.TextBox();
			this.chbICO = new System.Windows.Forms.CheckBox();
			this.chbDPN = new System.Windows.Forms.CheckBox();
			this.teDatumDo = new System.Windows.Forms.DateTimePicker();
			this.pnlFiltr.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlFiltr
			// 
			this.pnlFiltr.AutoScroll = true;
			this.pnlFiltr.Controls.Add(this.tableLayoutPanel1);
			this.pnlFiltr.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlFiltr.Location = new System.Drawing.Point(0, 0);
			this.pnlFiltr.Name = "pnlFiltr";
			this.pnlFiltr.Padding = new System.Windows.Forms.Padding(5);
			this.pnlFiltr.Size = new System.Drawing.Size(385, 1002);
			this.pnlFiltr.TabIndex = 2;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.lblNadpis, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.chbMy, 0, 16);
			this.tableLayoutPanel1.Controls.Add(this.chbObdobi, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.teDPN, 0, 15);
			this.tableLayoutPanel1.Controls.Add(this.teDatumOd, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.teRC, 0, 13);
			this.tableLayoutPanel1.Controls.Add(this.cbStavPodani, 0, 7);
			this.tableLayoutPanel1.Controls.Add(this.chbRC, 0, 12);
			this.tableLayoutPanel1.Controls.Add(this.chbTypPodani, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.teICPE, 0, 11);
			this.tableLayoutPanel1.Controls.Add(this.chbStavPodani, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this.chbICPE, 0, 10);
			this.tableLayoutPanel1.Controls.Add(this.cbTypPodani, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.teICO, 0, 9);
			this.tableLayoutPanel1.Controls.Add(this.chbICO, 0, 8);
			this.tableLayoutPanel1.Controls.Add(this.chbDPN, 0, 14);
			this.tableLayoutPanel1.Controls.Add(this.teDatumDo, 0, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 5);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 18;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(375, 992);
			this.tableLayoutPanel1.TabIndex = 32;
			// 
			// lblNadpis
			// 
			this.lblNadpis.AutoSize = true;
			this.lblNadpis.BackColor = System.Drawing.Color.Blue;
			this.lblNadpis.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblNadpis.Font = new System.Drawing.Font("Arial", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lblNadpis.ForeColor = System.Drawing.Color.White;
			this.lblNadpis.Location = new System.Drawing.Point(0, 0);
			this.lblNadpis.Margin = new System.Windows.Forms.Padding(0);
			this.lblNadpis.Name = "lblNadpis";
			this.lblNadpis.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.lblNadpis.Size = new System.Drawing.Size(375, 25);
			this.lblNadpis.TabIndex = 15;
			this.lblNadpis.Text = "Omezení:";
			this.lblNadpis.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chbMy
			// 
			this.chbMy.AutoSize = true;
			this.chbMy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chbMy.Location = new System.Drawing.Point(0, 405);
			this.chbMy.Margin = new System.Windows.Forms.Padding(0);
			this.chbMy.Name = "chbMy";
			this.chbMy.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.chbMy.Size = new System.Drawing.Size(375, 25);
			this.chbMy.TabIndex = 31;
			this.chbMy.Text = "Pouze moje";
			this.chbMy.UseVisualStyleBackColor = true;
			this.chbMy.Visible = false;
			// 
			// chbObdobi
			// 
			this.chbObdobi.AutoSize = true;
			this.chbObdobi.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chbObdobi.Location = new System.Drawing.Point(0, 25);
			this.chbObdobi.Margin = new System.Windows.Forms.Padding(0);
			this.chbObdobi.Name = "chbObdobi";
			this.chbObdobi.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.chbObdobi.Size = new System.Drawing.Size(375, 30);
			this.chbObdobi.TabIndex = 16;
			this.chbObdobi.Text = "Období podání:";
			this.chbObdobi.UseVisualStyleBackColor = true;
			this.chbObdobi.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chbObdobi);
			// 
			// teDPN
			// 
			this.teDPN.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.teDPN.Enabled = false;
			this.teDPN.Location = new System.Drawing.Point(2, 380);
			this.teDPN.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.teDPN.MaxLength = 18;
			this.teDPN.Name = "teDPN";
			this.teDPN.Size = new System.Drawing.Size(371, 20);
			this.teDPN.TabIndex = 30;
			this.teDPN.WordWrap = false;
			this.teDPN.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress_teDPN);
			// 
			// teDatumOd
			// 
			this.teDatumOd.Dock = System.Windows.Forms.DockStyle.Fill;
			this.teDatumOd.Enabled = false;
			this.teDatumOd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.teDatumOd.Location = new System.Drawing.Point(2, 55);
			this.teDatumOd.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.teDatumOd.Name = "teDatumOd";
			this.teDatumOd.Size = new System.Drawing.Size(371, 20);
			this.teDatumOd.TabIndex = 17;
			// 
			// teRC
			// 
			this.teRC.Dock = System.Windows.Forms.DockStyle.Fill;
			this.teRC.Enabled = false;
			this.teRC.Location = new System.Drawing.Point(2, 330);
			this.teRC.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.teRC.MaxLength = 10;
			this.teRC.Name = "teRC";
			this.teRC.Size = new System.Drawing.Size(371, 20);
			this.teRC.TabIndex = 24;
			this.teRC.WordWrap = false;
			this.teRC.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress_teICO);
			// 
			// cbStavPodani
			// 
			this.cbStavPodani.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbStavPodani.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStavPodani.DropDownWidth = 200;
			this.cbStavPodani.Enabled = false;
			this.cbStavPodani.FormattingEnabled = true;
			this.cbStavPodani.ItemHeight = 13;
			this.cbStavPodani.Items.AddRange(new object[] {
			"B - Blokováno",
			"F - Chyba",
			"N - Neodeslané",
			"O - Odesláno",
			"E - Exportované",
			"P - Vytištěno",
			"S - Odesíláno",
			"X - Blokováno automatem"});
			this.cbStavPodani.Location = new System.Drawing.Point(2, 180);
			this.cbStavPodani.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.cbStavPodani.Name = "cbStavPodani";
			this.cbStavPodani.Size = new System.Drawing.Size(371, 21);
			this.cbStavPodani.TabIndex = 28;
			// 
			// chbRC
			// 
			this.chbRC.AutoSize = true;
			this.chbRC.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chbRC.Location = new System.Drawing.Point(0, 305);
			this.chbRC.Margin = new System.Windows.Forms.Padding(0);
			this.chbRC.Name = "chbRC";
			this.chbRC.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.chbRC.Size = new System.Drawing.Size(375, 25);
			this.chbRC.TabIndex = 23;
			this.chbRC.Text = "RČ pacienta:";
			this.chbRC.UseVisualStyleBackColor = true;
			this.chbRC.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chbRC);
			// 
			// chbTypPodani
			// 
			this.chbTypPodani.AutoSize = true;
			this.chbTypPodani.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chbTypPodani.Location = new System.Drawing.Point(0, 105);
			this.chbTypPodani.Margin = new System.Windows.Forms.Padding(0);
			this.chbTypPodani.Name = "chbTypPodani";
			this.chbTypPodani.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.chbTypPodani.Size = new System.Drawing.Size(375, 25);
			this.chbTypPodani.TabIndex = 25;
			this.chbTypPodani.Text = "Typ podání:";
			this.chbTypPodani.UseVisualStyleBackColor = true;
			this.chbTypPodani.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chbTypPodani);
			// 
			// teICPE
			// 
			this.teICPE.Dock = System.Windows.Forms.DockStyle.Fill;
			this.teICPE.Enabled = false;
			this.teICPE.Location = new System.Drawing.Point(2, 280);
			this.teICPE.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.teICPE.MaxLength = 8;
			this.teICPE.Name = "teICPE";
			this.teICPE.Size = new System.Drawing.Size(371, 20);
			this.teICPE.TabIndex = 22;
			this.teICPE.WordWrap = false;
			this.teICPE.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress_teICO);
			// 
			// chbStavPodani
			// 
			this.chbStavPodani.AutoSize = true;
			this.chbStavPodani.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chbStavPodani.Location = new System.Drawing.Point(0, 155);
			this.chbStavPodani.Margin = new System.Windows.Forms.Padding(0);
			this.chbStavPodani.Name = "chbStavPodani";
			this.chbStavPodani.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.chbStavPodani.Size = new System.Drawing.Size(375, 25);
			this.chbStavPodani.TabIndex = 27;
			this.chbStavPodani.Text = "Stav podání:";
			this.chbStavPodani.UseVisualStyleBackColor = true;
			this.chbStavPodani.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chbStavPodani);
			// 
			// chbICPE
			// 
			this.chbICPE.AutoSize = true;
			this.chbICPE.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chbICPE.Location = new System.Drawing.Point(0, 255);
			this.chbICPE.Margin = new System.Windows.Forms.Padding(0);
			this.chbICPE.Name = "chbICPE";
			this.chbICPE.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.chbICPE.Size = new System.Drawing.Size(375, 25);
			this.chbICPE.TabIndex = 21;
			this.chbICPE.Text = "IČPE:";
			this.chbICPE.UseVisualStyleBackColor = true;
			this.chbICPE.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chbICPE);
			// 
			// cbTypPodani
			// 
			this.cbTypPodani.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbTypPodani.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTypPodani.Enabled = false;
			this.cbTypPodani.FormattingEnabled = true;
			this.cbTypPodani.Items.AddRange(new object[] {
			"HOL",
			"PTDPN",
			"RDPN1",
			"RDPN3",
			"ZOLUSOU",
			"ZOLUSU",
			"ZPNPUS",
			"ZUSPVY"});
			this.cbTypPodani.Location = new System.Drawing.Point(2, 130);
			this.cbTypPodani.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.cbTypPodani.Name = "cbTypPodani";
			this.cbTypPodani.Size = new System.Drawing.Size(371, 21);
			this.cbTypPodani.Sorted = true;
			this.cbTypPodani.TabIndex = 26;
			// 
			// teICO
			// 
			this.teICO.Dock = System.Windows.Forms.DockStyle.Fill;
			this.teICO.Enabled = false;
			this.teICO.Location = new System.Drawing.Point(2, 230);
			this.teICO.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.teICO.MaxLength = 8;
			this.teICO.Name = "teICO";
			this.teICO.Size = new System.Drawing.Size(371, 20);
			this.teICO.TabIndex = 20;
			this.teICO.WordWrap = false;
			this.teICO.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress_teICO);
			// 
			// chbICO
			// 
			this.chbICO.AutoSize = true;
			this.chbICO.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chbICO.Location = new System.Drawing.Point(0, 205);
			this.chbICO.Margin = new System.Windows.Forms.Padding(0);
			this.chbICO.Name = "chbICO";
			this.chbICO.Padding = new System.Windows.Forms.Padding(2, 5, 0, 0);
			this.chbICO.Size = new System.Drawing.Size(375, 25);
			this.chbICO.TabIndex = 19;
			this.chbICO.Text = "IČO:";
			this.chbICO.UseVisualStyleBackColor = true;
			this.chbICO.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chbICO);
			// 
			// chbDPN
			// 
			this.chbDPN.AutoSize = true;
			this.chbDPN.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chbDPN.Location = new System.Drawing.Point(0, 355);
			this.chbDPN.Margin = new System.Windows.Forms.Padding(0);
			this.chbDPN.Name = "chbDPN";
			this.chbDPN.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.chbDPN.Size = new System.Drawing.Size(375, 25);
			this.chbDPN.TabIndex = 29;
			this.chbDPN.Text = "Číslo rozhodnutí:";
			this.chbDPN.UseVisualStyleBackColor = true;
			this.chbDPN.CheckedChanged += new System.EventHandler(this.OnCheckedChanged_chbDPN);
			// 
			// teDatumDo
			// 
			this.teDatumDo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.teDatumDo.Enabled = false;
			this.teDatumDo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.teDatumDo.Location = new System.Drawing.Point(2, 80);
			this.teDatumDo.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.teDatumDo.Name = "teDatumDo";
			this.teDatumDo.Size = new System.Drawing.Size(371, 20);
			this.teDatumDo.TabIndex = 18;
			// 
			// CtnSeznamFiltr
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlFiltr);
			this.Name = "CtnSeznamFiltr";
			this.Size = new System.Drawing.Size(385, 1002);
			this.Load += new System.EventHandler(this.OnLoad_CtnFrontaFilter);
			this.pnlFiltr.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel pnlFiltr;
		private System.Windows.Forms.TextBox teDPN;
		private System.Windows.Forms.CheckBox chbDPN;
		private System.Windows.Forms.ComboBox cbStavPodani;
		private System.Windows.Forms.CheckBox chbStavPodani;
		private System.Windows.Forms.ComboBox cbTypPodani;
		private System.Windows.Forms.CheckBox chbTypPodani;
		private System.Windows.Forms.TextBox teRC;
		private System.Windows.Forms.CheckBox chbRC;
		private System.Windows.Forms.CheckBox chbICPE;
		private System.Windows.Forms.TextBox teICO;
		private System.Windows.Forms.CheckBox chbICO;
		private System.Windows.Forms.DateTimePicker teDatumDo;
		private System.Windows.Forms.DateTimePicker teDatumOd;
		private System.Windows.Forms.CheckBox chbObdobi;
		private System.Windows.Forms.Label lblNadpis;
		private System.Windows.Forms.CheckBox chbMy;
		public System.Windows.Forms.TextBox teICPE;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	}
}
