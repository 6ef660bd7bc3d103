namespace ETrzby.UI
{
	partial class CertificateRuleCtrl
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
			this.cpCertificate = new CertificatePickerCtr();
			this.pnlParams = new System.Windows.Forms.Panel();
			this.gbPokladna = new System.Windows.Forms.GroupBox();
			this.txtPokladna = new System.Windows.Forms.TextBox();
			this.rbPokladna = new System.Windows.Forms.RadioButton();
			this.rbAnyPokladna = new System.Windows.Forms.RadioButton();
			this.gbJednotka = new System.Windows.Forms.GroupBox();
			this.nudJednotka = new NumericUpDownFix();
			this.rbJednotka = new System.Windows.Forms.RadioButton();
			this.rbAnyJednotka = new System.Windows.Forms.RadioButton();
			this.gbEIC = new System.Windows.Forms.GroupBox();
			this.lblEic = new System.Windows.Forms.Label();
			this.txtEIC = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pnlParams.SuspendLayout();
			this.gbPokladna.SuspendLayout();
			this.gbJednotka.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudJednotka)).BeginInit();
			this.gbEIC.SuspendLayout();
			this.SuspendLayout();
			// 
			// cpCertificate
			// 
			this.cpCertificate.CertificatePurpose = "Certifikát pro EET";
			this.cpCertificate.Dock = System.Windows.Forms.DockStyle.Top;
			this.cpCertificate.Location = new System.Drawing.Point(5, 5);
			this.cpCertificate.Margin = new System.Windows.Forms.Padding(2);
			this.cpCertificate.MinimumSize = new System.Drawing.Size(188, 100);
			this.cpCertificate.Name = "cpCertificate";
			this.cpCertificate.Size = new System.Drawing.Size(417, 100);
			this.cpCertificate.TabIndex = 0;
			this.cpCertificate.SelectCertificateClick += new System.EventHandler(this.cpCertificate_SelectCertificateClick);
			this.cpCertificate.DisplayCertificateClick += new System.EventHandler(this.cpCertificate_DisplayCertificateClick);
			this.cpCertificate.RemoveCertificateClick += new System.EventHandler(this.cpCertificate_RemoveCertificateClick);
			// 
			// pnlParams
			// 
			this.pnlParams.Controls.Add(this.gbPokladna);
			this.pnlParams.Controls.Add(this.gbJednotka);
			this.pnlParams.Controls.Add(this.gbEIC);
			this.pnlParams.Controls.Add(this.label1);
			this.pnlParams.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlParams.Location = new System.Drawing.Point(5, 105);
			this.pnlParams.Name = "pnlParams";
			this.pnlParams.Size = new System.Drawing.Size(417, 256);
			this.pnlParams.TabIndex = 1;
			// 
			// gbPokladna
			// 
			this.gbPokladna.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbPokladna.Controls.Add(this.txtPokladna);
			this.gbPokladna.Controls.Add(this.rbPokladna);
			this.gbPokladna.Controls.Add(this.rbAnyPokladna);
			this.gbPokladna.Enabled = false;
			this.gbPokladna.Location = new System.Drawing.Point(15, 182);
			this.gbPokladna.Name = "gbPokladna";
			this.gbPokladna.Size = new System.Drawing.Size(386, 66);
			this.gbPokladna.TabIndex = 3;
			this.gbPokladna.TabStop = false;
			this.gbPokladna.Text = "Pokladní zařízení";
			// 
			// txtPokladna
			// 
			this.txtPokladna.Enabled = false;
			this.txtPokladna.Location = new System.Drawing.Point(193, 28);
			this.txtPokladna.MaxLength = 20;
			this.txtPokladna.Name = "txtPokladna";
			this.txtPokladna.Size = new System.Drawing.Size(143, 20);
			this.txtPokladna.TabIndex = 2;
			// 
			// rbPokladna
			// 
			this.rbPokladna.AutoSize = true;
			this.rbPokladna.Location = new System.Drawing.Point(113, 29);
			this.rbPokladna.Name = "rbPokladna";
			this.rbPokladna.Size = new System.Drawing.Size(74, 17);
			this.rbPokladna.TabIndex = 1;
			this.rbPokladna.Text = "konkrétní:";
			this.rbPokladna.UseVisualStyleBackColor = true;
			// 
			// rbAnyPokladna
			// 
			this.rbAnyPokladna.AutoSize = true;
			this.rbAnyPokladna.Checked = true;
			this.rbAnyPokladna.Location = new System.Drawing.Point(20, 29);
			this.rbAnyPokladna.Name = "rbAnyPokladna";
			this.rbAnyPokladna.Size = new System.Drawing.Size(61, 17);
			this.rbAnyPokladna.TabIndex = 0;
			this.rbAnyPokladna.TabStop = true;
			this.rbAnyPokladna.Text = "jakákoli";
			this.rbAnyPokladna.UseVisualStyleBackColor = true;
			this.rbAnyPokladna.CheckedChanged += new System.EventHandler(this.rbAnyPokladna_CheckedChanged);
			// 
			// gbJednotka
			// 
			this.gbJednotka.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbJednotka.Controls.Add(this.nudJednotka);
			this.gbJednotka.Controls.Add(this.rbJednotka);
			this.gbJednotka.Controls.Add(this.rbAnyJednotka);
			this.gbJednotka.Location = new System.Drawing.Point(15, 110);
			this.gbJednotka.Name = "gbJednotka";
			this.gbJednotka.Size = new System.Drawing.Size(386, 66);
			this.gbJednotka.TabIndex = 2;
			this.gbJednotka.TabStop = false;
			this.gbJednotka.Text = "Evidenční jednotka";
			// 
			// nudJednotka
			// 
			this.nudJednotka.Enabled = false;
			this.nudJednotka.Location = new System.Drawing.Point(193, 29);
			this.nudJednotka.Maximum = new decimal(new int[] {
            999999999,
            0,
            0,
            0});
			this.nudJednotka.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudJednotka.Name = "nudJednotka";
			this.nudJednotka.Size = new System.Drawing.Size(143, 20);
			this.nudJednotka.TabIndex = 2;
			this.nudJednotka.Value = new decimal(new int[] {
            11,
            0,
            0,
            0});
			// 
			// rbJednotka
			// 
			this.rbJednotka.AutoSize = true;
			this.rbJednotka.Location = new System.Drawing.Point(113, 29);
			this.rbJednotka.Name = "rbJednotka";
			this.rbJednotka.Size = new System.Drawing.Size(74, 17);
			this.rbJednotka.TabIndex = 1;
			this.rbJednotka.Text = "konkrétní:";
			this.rbJednotka.UseVisualStyleBackColor = true;
			// 
			// rbAnyJednotka
			// 
			this.rbAnyJednotka.AutoSize = true;
			this.rbAnyJednotka.Checked = true;
			this.rbAnyJednotka.Location = new System.Drawing.Point(20, 29);
			this.rbAnyJednotka.Name = "rbAnyJednotka";
			this.rbAnyJednotka.Size = new System.Drawing.Size(61, 17);
			this.rbAnyJednotka.TabIndex = 0;
			this.rbAnyJednotka.TabStop = true;
			this.rbAnyJednotka.Text = "jakákoli";
			this.rbAnyJednotka.UseVisualStyleBackColor = true;
			this.rbAnyJednotka.CheckedChanged += new System.EventHandler(this.rbAnyJednotka_CheckedChanged);
			// 
			// gbEIC
			// 
			this.gbEIC.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbEIC.Controls.Add(this.lblEic);
			this.gbEIC.Controls.Add(this.txtEIC);
			this.gbEIC.Location = new System.Drawing.Point(15, 38);
			this.gbEIC.Name = "gbEIC";
			this.gbEIC.Size = new System.Drawing.Size(386, 66);
			this.gbEIC.TabIndex = 1;
			this.gbEIC.TabStop = false;
			this.gbEIC.Text = "EIČ poplatníka";
			// 
			// lblEic
			// 
			this.lblEic.AutoSize = true;
			this.lblEic.Location = new System.Drawing.Point(17, 31);
			this.lblEic.Name = "lblEic";
			this.lblEic.Size = new System.Drawing.Size(120, 13);
			this.lblEic.TabIndex = 3;
			this.lblEic.Text = "Zadejte EIČ poplatníka:";
			// 
			// txtEIC
			// 
			this.txtEIC.Location = new System.Drawing.Point(193, 28);
			this.txtEIC.Name = "txtEIC";
			this.txtEIC.Size = new System.Drawing.Size(143, 20);
			this.txtEIC.TabIndex = 2;
			this.txtEIC.Text = "CZ";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(328, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Tento certifikát bude použit pro tržby s těmito parametry:";
			// 
			// CertificateRuleCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
			this.Controls.Add(this.pnlParams);
			this.Controls.Add(this.cpCertificate);
			this.MinimumSize = new System.Drawing.Size(390, 366);
			this.Name = "CertificateRuleCtrl";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.Size = new System.Drawing.Size(427, 366);
			this.pnlParams.ResumeLayout(false);
			this.pnlParams.PerformLayout();
			this.gbPokladna.ResumeLayout(false);
			this.gbPokladna.PerformLayout();
			this.gbJednotka.ResumeLayout(false);
			this.gbJednotka.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudJednotka)).EndInit();
			this.gbEIC.ResumeLayout(false);
			this.gbEIC.PerformLayout();
			this.ResumeLayout(false);

		}

		private CertificatePickerCtr cpCertificate;
		private System.Windows.Forms.Panel pnlParams;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox gbEIC;
		private System.Windows.Forms.GroupBox gbPokladna;
		private System.Windows.Forms.TextBox txtPokladna;
		private System.Windows.Forms.RadioButton rbPokladna;
		private System.Windows.Forms.RadioButton rbAnyPokladna;
		private System.Windows.Forms.GroupBox gbJednotka;
		private System.Windows.Forms.RadioButton rbJednotka;
		private System.Windows.Forms.RadioButton rbAnyJednotka;
		private NumericUpDownFix nudJednotka;
		private System.Windows.Forms.TextBox txtEIC;
		private System.Windows.Forms.Label lblEic;
	}
}
