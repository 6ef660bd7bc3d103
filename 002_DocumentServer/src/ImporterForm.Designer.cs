namespace DocumentServer
{
	internal partial class ImporterForm
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentServer.ImporterForm));
			this.CancelBtn = new System.Windows.Forms.Button();
			this.Datumovka = new System.Windows.Forms.DateTimePicker();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.Popiska = new System.Windows.Forms.TextBox();
			this.SaveBtn = new System.Windows.Forms.Button();
			this.PreviewBox = new System.Windows.Forms.GroupBox();
			this.RichTextPreview = new System.Windows.Forms.RichTextBox();
			this.HtmlPreview = new System.Windows.Forms.WebBrowser();
			this.TextPreview = new System.Windows.Forms.TextBox();
			this.ImagePreview = new System.Windows.Forms.PictureBox();
			this.NoPreviewTxt = new System.Windows.Forms.TextBox();
			this.PreviewBtn = new System.Windows.Forms.Button();
			this.WaitPreview = new System.Windows.Forms.TextBox();
			this.EmptyPreview = new System.Windows.Forms.TextBox();
			this.ExchangeBtn = new System.Windows.Forms.Button();
			this.FileInfoTxt = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ExecTxtBox = new System.Windows.Forms.TextBox();
			this.ExecuteBtn = new System.Windows.Forms.Button();
			this.ExecIconBox = new System.Windows.Forms.PictureBox();
			this.SelectExecBtn = new System.Windows.Forms.Button();
			this.IconBox = new System.Windows.Forms.PictureBox();
			this.FileInfoBox = new System.Windows.Forms.GroupBox();
			this.DeleteFilesChck = new System.Windows.Forms.CheckBox();
			this.NoPreviewChck = new System.Windows.Forms.CheckBox();
			this.AutoRunChck = new System.Windows.Forms.CheckBox();
			this.SaveSetupBtn = new System.Windows.Forms.Button();
			this.AutoSaveChck = new System.Windows.Forms.CheckBox();
			this.PreviewBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImagePreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ExecIconBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.IconBox)).BeginInit();
			this.FileInfoBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(369, 532);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(89, 24);
			this.CancelBtn.TabIndex = 0;
			this.CancelBtn.Text = "Storno";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// Datumovka
			// 
			this.Datumovka.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.Datumovka.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.Datumovka.Location = new System.Drawing.Point(98, 534);
			this.Datumovka.Name = "Datumovka";
			this.Datumovka.Size = new System.Drawing.Size(79, 20);
			this.Datumovka.TabIndex = 10;
			// 
			// label9
			// 
			this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(7, 538);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(85, 13);
			this.label9.TabIndex = 8;
			this.label9.Text = "Datum pořízení:";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(3, 145);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(104, 13);
			this.label8.TabIndex = 7;
			this.label8.Text = "Popiska dokumentu:";
			// 
			// Popiska
			// 
			this.Popiska.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.Popiska.BackColor = System.Drawing.Color.NavajoWhite;
			this.Popiska.Location = new System.Drawing.Point(111, 141);
			this.Popiska.Name = "Popiska";
			this.Popiska.Size = new System.Drawing.Size(369, 20);
			this.Popiska.TabIndex = 6;
			this.Popiska.Validating += new System.ComponentModel.CancelEventHandler(this.LabelTxt_Validating);
			// 
			// SaveBtn
			// 
			this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.SaveBtn.Enabled = false;
			this.SaveBtn.Location = new System.Drawing.Point(464, 532);
			this.SaveBtn.Name = "SaveBtn";
			this.SaveBtn.Size = new System.Drawing.Size(81, 24);
			this.SaveBtn.TabIndex = 8;
			this.SaveBtn.Text = "Uložit";
			this.SaveBtn.UseVisualStyleBackColor = true;
			this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
			// 
			// PreviewBox
			// 
			this.PreviewBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.PreviewBox.BackColor = System.Drawing.Color.White;
			this.PreviewBox.Controls.Add(this.RichTextPreview);
			this.PreviewBox.Controls.Add(this.HtmlPreview);
			this.PreviewBox.Controls.Add(this.TextPreview);
			this.PreviewBox.Controls.Add(this.ImagePreview);
			this.PreviewBox.Controls.Add(this.NoPreviewTxt);
			this.PreviewBox.Controls.Add(this.PreviewBtn);
			this.PreviewBox.Controls.Add(this.WaitPreview);
			this.PreviewBox.Controls.Add(this.EmptyPreview);
			this.PreviewBox.Location = new System.Drawing.Point(15, 213);
			this.PreviewBox.Name = "PreviewBox";
			this.PreviewBox.Size = new System.Drawing.Size(538, 315);
			this.PreviewBox.TabIndex = 25;
			this.PreviewBox.TabStop = false;
			this.PreviewBox.Text = "Náhled";
			// 
			// RichTextPreview
			// 
			this.RichTextPreview.BackColor = System.Drawing.Color.White;
			this.RichTextPreview.Location = new System.Drawing.Point(196, 40);
			this.RichTextPreview.Name = "RichTextPreview";
			this.RichTextPreview.Size = new System.Drawing.Size(52, 42);
			this.RichTextPreview.TabIndex = 9;
			this.RichTextPreview.Text = "";
			// 
			// HtmlPreview
			// 
			this.HtmlPreview.AllowNavigation = false;
			this.HtmlPreview.AllowWebBrowserDrop = false;
			this.HtmlPreview.Location = new System.Drawing.Point(138, 40);
			this.HtmlPreview.MinimumSize = new System.Drawing.Size(20, 20);
			this.HtmlPreview.Name = "HtmlPreview";
			this.HtmlPreview.Size = new System.Drawing.Size(52, 42);
			this.HtmlPreview.TabIndex = 8;
			// 
			// TextPreview
			// 
			this.TextPreview.BackColor = System.Drawing.Color.White;
			this.TextPreview.Location = new System.Drawing.Point(76, 40);
			this.TextPreview.Multiline = true;
			this.TextPreview.Name = "TextPreview";
			this.TextPreview.Size = new System.Drawing.Size(52, 42);
			this.TextPreview.TabIndex = 7;
			// 
			// ImagePreview
			// 
			this.ImagePreview.BackColor = System.Drawing.Color.White;
			this.ImagePreview.Location = new System.Drawing.Point(18, 40);
			this.ImagePreview.Name = "ImagePreview";
			this.ImagePreview.Size = new System.Drawing.Size(52, 42);
			this.ImagePreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.ImagePreview.TabIndex = 1;
			this.ImagePreview.TabStop = false;
			// 
			// NoPreviewTxt
			// 
			this.NoPreviewTxt.Location = new System.Drawing.Point(18, 88);
			this.NoPreviewTxt.Multiline = true;
			this.NoPreviewTxt.Name = "NoPreviewTxt";
			this.NoPreviewTxt.ReadOnly = true;
			this.NoPreviewTxt.Size = new System.Drawing.Size(144, 183);
			this.NoPreviewTxt.TabIndex = 5;
			this.NoPreviewTxt.Text = "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\nK danému souboru není náhled.\r\nPoužijte asociovaný prohlíže" +
    "č na tlačítku \"Prohlížeč...\"";
			this.NoPreviewTxt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// PreviewBtn
			// 
			this.PreviewBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.PreviewBtn.Location = new System.Drawing.Point(472, 11);
			this.PreviewBtn.Name = "PreviewBtn";
			this.PreviewBtn.Size = new System.Drawing.Size(60, 32);
			this.PreviewBtn.TabIndex = 27;
			this.PreviewBtn.Text = "Prohlížeč";
			this.PreviewBtn.UseVisualStyleBackColor = true;
			this.PreviewBtn.Click += new System.EventHandler(this.PreviewBtn_Click);
			// 
			// WaitPreview
			// 
			this.WaitPreview.Location = new System.Drawing.Point(180, 88);
			this.WaitPreview.Multiline = true;
			this.WaitPreview.Name = "WaitPreview";
			this.WaitPreview.ReadOnly = true;
			this.WaitPreview.Size = new System.Drawing.Size(153, 183);
			this.WaitPreview.TabIndex = 10;
			this.WaitPreview.Text = "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\nČekejte, vytváří se náhled ...";
			this.WaitPreview.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// EmptyPreview
			// 
			this.EmptyPreview.Location = new System.Drawing.Point(365, 40);
			this.EmptyPreview.Multiline = true;
			this.EmptyPreview.Name = "EmptyPreview";
			this.EmptyPreview.ReadOnly = true;
			this.EmptyPreview.Size = new System.Drawing.Size(118, 133);
			this.EmptyPreview.TabIndex = 6;
			this.EmptyPreview.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// ExchangeBtn
			// 
			this.ExchangeBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ExchangeBtn.Image = global::DocumentServer.Properties.Resources.Folder;
			this.ExchangeBtn.Location = new System.Drawing.Point(494, 40);
			this.ExchangeBtn.Name = "ExchangeBtn";
			this.ExchangeBtn.Size = new System.Drawing.Size(36, 23);
			this.ExchangeBtn.TabIndex = 20;
			this.ExchangeBtn.UseVisualStyleBackColor = true;
			this.ExchangeBtn.Click += new System.EventHandler(this.SelectExchangeBtn_Click);
			// 
			// FileInfoTxt
			// 
			this.FileInfoTxt.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.FileInfoTxt.Enabled = false;
			this.FileInfoTxt.Location = new System.Drawing.Point(111, 40);
			this.FileInfoTxt.Multiline = true;
			this.FileInfoTxt.Name = "FileInfoTxt";
			this.FileInfoTxt.ReadOnly = true;
			this.FileInfoTxt.Size = new System.Drawing.Size(369, 92);
			this.FileInfoTxt.TabIndex = 29;
			this.FileInfoTxt.WordWrap = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(22, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 13);
			this.label1.TabIndex = 30;
			this.label1.Text = "Externí program :";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ExecTxtBox
			// 
			this.ExecTxtBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ExecTxtBox.Enabled = false;
			this.ExecTxtBox.Location = new System.Drawing.Point(148, 13);
			this.ExecTxtBox.Name = "ExecTxtBox";
			this.ExecTxtBox.ReadOnly = true;
			this.ExecTxtBox.Size = new System.Drawing.Size(262, 20);
			this.ExecTxtBox.TabIndex = 33;
			// 
			// ExecuteBtn
			// 
			this.ExecuteBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ExecuteBtn.Location = new System.Drawing.Point(419, 12);
			this.ExecuteBtn.Name = "ExecuteBtn";
			this.ExecuteBtn.Size = new System.Drawing.Size(84, 23);
			this.ExecuteBtn.TabIndex = 37;
			this.ExecuteBtn.Text = "Spustit";
			this.ExecuteBtn.UseVisualStyleBackColor = true;
			this.ExecuteBtn.Click += new System.EventHandler(this.ExecuteBtn_Click);
			// 
			// ExecIconBox
			// 
			this.ExecIconBox.Location = new System.Drawing.Point(126, 15);
			this.ExecIconBox.Name = "ExecIconBox";
			this.ExecIconBox.Size = new System.Drawing.Size(16, 16);
			this.ExecIconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.ExecIconBox.TabIndex = 34;
			this.ExecIconBox.TabStop = false;
			// 
			// SelectExecBtn
			// 
			this.SelectExecBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.SelectExecBtn.Image = global::DocumentServer.Properties.Resources.Folder;
			this.SelectExecBtn.Location = new System.Drawing.Point(509, 12);
			this.SelectExecBtn.Name = "SelectExecBtn";
			this.SelectExecBtn.Size = new System.Drawing.Size(36, 23);
			this.SelectExecBtn.TabIndex = 32;
			this.SelectExecBtn.UseVisualStyleBackColor = true;
			this.SelectExecBtn.Click += new System.EventHandler(this.SelectExecBtn_Click);
			// 
			// IconBox
			// 
			this.IconBox.Location = new System.Drawing.Point(68, 40);
			this.IconBox.Name = "IconBox";
			this.IconBox.Size = new System.Drawing.Size(32, 32);
			this.IconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.IconBox.TabIndex = 28;
			this.IconBox.TabStop = false;
			// 
			// FileInfoBox
			// 
			this.FileInfoBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.FileInfoBox.BackColor = System.Drawing.Color.White;
			this.FileInfoBox.Controls.Add(this.DeleteFilesChck);
			this.FileInfoBox.Controls.Add(this.NoPreviewChck);
			this.FileInfoBox.Controls.Add(this.AutoRunChck);
			this.FileInfoBox.Controls.Add(this.SaveSetupBtn);
			this.FileInfoBox.Controls.Add(this.AutoSaveChck);
			this.FileInfoBox.Controls.Add(this.IconBox);
			this.FileInfoBox.Controls.Add(this.ExchangeBtn);
			this.FileInfoBox.Controls.Add(this.Popiska);
			this.FileInfoBox.Controls.Add(this.label8);
			this.FileInfoBox.Controls.Add(this.FileInfoTxt);
			this.FileInfoBox.Location = new System.Drawing.Point(15, 37);
			this.FileInfoBox.Name = "FileInfoBox";
			this.FileInfoBox.Size = new System.Drawing.Size(536, 169);
			this.FileInfoBox.TabIndex = 26;
			this.FileInfoBox.TabStop = false;
			this.FileInfoBox.Text = "Předávací složka : ";
			// 
			// DeleteFilesChck
			// 
			this.DeleteFilesChck.AutoSize = true;
			this.DeleteFilesChck.Location = new System.Drawing.Point(322, 0);
			this.DeleteFilesChck.Name = "DeleteFilesChck";
			this.DeleteFilesChck.Size = new System.Drawing.Size(161, 17);
			this.DeleteFilesChck.TabIndex = 35;
			this.DeleteFilesChck.Text = "Vymazávatpředávací složku";
			this.DeleteFilesChck.UseVisualStyleBackColor = true;
			this.DeleteFilesChck.CheckedChanged += new System.EventHandler(this.DeleteFilesChck_CheckedChanged);
			// 
			// NoPreviewChck
			// 
			this.NoPreviewChck.AutoSize = true;
			this.NoPreviewChck.Location = new System.Drawing.Point(322, 17);
			this.NoPreviewChck.Name = "NoPreviewChck";
			this.NoPreviewChck.Size = new System.Drawing.Size(85, 17);
			this.NoPreviewChck.TabIndex = 34;
			this.NoPreviewChck.Text = "Bez náhledu";
			this.NoPreviewChck.UseVisualStyleBackColor = true;
			this.NoPreviewChck.CheckedChanged += new System.EventHandler(this.NoPreviewChck_CheckedChanged);
			// 
			// AutoRunChck
			// 
			this.AutoRunChck.AutoSize = true;
			this.AutoRunChck.Location = new System.Drawing.Point(111, 19);
			this.AutoRunChck.Name = "AutoRunChck";
			this.AutoRunChck.Size = new System.Drawing.Size(194, 17);
			this.AutoRunChck.TabIndex = 33;
			this.AutoRunChck.Text = "Automaticky spustit externí program";
			this.AutoRunChck.UseVisualStyleBackColor = true;
			// 
			// SaveSetupBtn
			// 
			this.SaveSetupBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.SaveSetupBtn.Image = global::DocumentServer.Properties.Resources.Tools;
			this.SaveSetupBtn.Location = new System.Drawing.Point(494, 138);
			this.SaveSetupBtn.Name = "SaveSetupBtn";
			this.SaveSetupBtn.Size = new System.Drawing.Size(36, 23);
			this.SaveSetupBtn.TabIndex = 32;
			this.SaveSetupBtn.UseVisualStyleBackColor = true;
			this.SaveSetupBtn.Click += new System.EventHandler(this.SaveSetupBtn_Click);
			// 
			// AutoSaveChck
			// 
			this.AutoSaveChck.AutoSize = true;
			this.AutoSaveChck.Location = new System.Drawing.Point(111, 2);
			this.AutoSaveChck.Name = "AutoSaveChck";
			this.AutoSaveChck.Size = new System.Drawing.Size(175, 17);
			this.AutoSaveChck.TabIndex = 31;
			this.AutoSaveChck.Text = "Automaticky přebírat dokument";
			this.AutoSaveChck.UseVisualStyleBackColor = true;
			// 
			// ImporterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(563, 561);
			this.Controls.Add(this.SelectExecBtn);
			this.Controls.Add(this.FileInfoBox);
			this.Controls.Add(this.ExecuteBtn);
			this.Controls.Add(this.ExecIconBox);
			this.Controls.Add(this.ExecTxtBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Datumovka);
			this.Controls.Add(this.PreviewBox);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.SaveBtn);
			this.Controls.Add(this.CancelBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImporterForm";
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import souboru";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ImportForm_FormClosed);
			this.Shown += new System.EventHandler(this.ImportForm_Shown);
			this.PreviewBox.ResumeLayout(false);
			this.PreviewBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImagePreview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ExecIconBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.IconBox)).EndInit();
			this.FileInfoBox.ResumeLayout(false);
			this.FileInfoBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private global::System.ComponentModel.IContainer components;
		private global::System.Windows.Forms.Button CancelBtn;
		private global::System.Windows.Forms.DateTimePicker Datumovka;
		private global::System.Windows.Forms.Label label9;
		private global::System.Windows.Forms.Label label8;
		private global::System.Windows.Forms.TextBox Popiska;
		private global::System.Windows.Forms.Button SaveBtn;
		private global::System.Windows.Forms.GroupBox PreviewBox;
		private global::System.Windows.Forms.Button ExchangeBtn;
		private global::System.Windows.Forms.TextBox FileInfoTxt;
		private global::System.Windows.Forms.PictureBox IconBox;
		private global::System.Windows.Forms.Button PreviewBtn;
		private global::System.Windows.Forms.Label label1;
		private global::System.Windows.Forms.TextBox ExecTxtBox;
		private global::System.Windows.Forms.PictureBox ExecIconBox;
		private global::System.Windows.Forms.Button SelectExecBtn;
		private global::System.Windows.Forms.PictureBox ImagePreview;
		private global::System.Windows.Forms.TextBox NoPreviewTxt;
		private global::System.Windows.Forms.TextBox WaitPreview;
		private global::System.Windows.Forms.TextBox EmptyPreview;
		private global::System.Windows.Forms.WebBrowser HtmlPreview;
		private global::System.Windows.Forms.TextBox TextPreview;
		private global::System.Windows.Forms.RichTextBox RichTextPreview;
		private global::System.Windows.Forms.Button ExecuteBtn;
		private global::System.Windows.Forms.GroupBox FileInfoBox;
		private global::System.Windows.Forms.CheckBox AutoSaveChck;
		private global::System.Windows.Forms.CheckBox AutoRunChck;
		private global::System.Windows.Forms.Button SaveSetupBtn;
		private global::System.Windows.Forms.CheckBox NoPreviewChck;
		private global::System.Windows.Forms.CheckBox DeleteFilesChck;
	}
}
