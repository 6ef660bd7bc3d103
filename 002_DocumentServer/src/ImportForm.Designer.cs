namespace DocumentServer
{
	internal partial class ImportForm
	{
		private System.ComponentModel.IContainer components = null;
		private DocumentServer.Import._ShellListView PlacesList;
		private System.Windows.Forms.TextBox DirTxt;
		private System.Windows.Forms.Button UpBtn;
		private System.Windows.Forms.ListBox FilesList;
		private System.Windows.Forms.GroupBox PreviewBox;
		private System.Windows.Forms.PictureBox ImagePreview;
		private System.Windows.Forms.TextBox TextPreview;
		private System.Windows.Forms.RichTextBox RichTextPreview;
		private System.Windows.Forms.TextBox NoPreviewTxt;
		private System.Windows.Forms.TextBox FileInfoTxt;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox Popiska;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.DateTimePicker Datumovka;
		private System.Windows.Forms.Button SaveBtn;
		private System.Windows.Forms.Button CancelBtn;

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
			this.PlacesList = new DocumentServer.Import._ShellListView();
			this.DirTxt = new System.Windows.Forms.TextBox();
			this.UpBtn = new System.Windows.Forms.Button();
			this.FilesList = new System.Windows.Forms.ListBox();
			this.PreviewBox = new System.Windows.Forms.GroupBox();
			this.ImagePreview = new System.Windows.Forms.PictureBox();
			this.TextPreview = new System.Windows.Forms.TextBox();
			this.RichTextPreview = new System.Windows.Forms.RichTextBox();
			this.NoPreviewTxt = new System.Windows.Forms.TextBox();
			this.FileInfoTxt = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.Popiska = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.Datumovka = new System.Windows.Forms.DateTimePicker();
			this.SaveBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.PreviewBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImagePreview)).BeginInit();
			this.SuspendLayout();
			// 
			// PlacesList
			// 
			this.PlacesList.HideSelection = false;
			this.PlacesList.Location = new System.Drawing.Point(12, 12);
			this.PlacesList.MultiSelect = false;
			this.PlacesList.Name = "PlacesList";
			this.PlacesList.Size = new System.Drawing.Size(130, 330);
			this.PlacesList.TabIndex = 5;
			this.PlacesList.SelectedIndexChanged += new System.EventHandler(this.PlacesList_SelectedIndexChanged);
			// 
			// DirTxt
			// 
			this.DirTxt.Location = new System.Drawing.Point(150, 12);
			this.DirTxt.Name = "DirTxt";
			this.DirTxt.ReadOnly = true;
			this.DirTxt.Size = new System.Drawing.Size(440, 20);
			this.DirTxt.TabIndex = 6;
			// 
			// UpBtn
			// 
			this.UpBtn.Location = new System.Drawing.Point(596, 11);
			this.UpBtn.Name = "UpBtn";
			this.UpBtn.Size = new System.Drawing.Size(32, 22);
			this.UpBtn.TabIndex = 7;
			this.UpBtn.Text = "..";
			this.UpBtn.UseVisualStyleBackColor = true;
			this.UpBtn.Click += new System.EventHandler(this.UpBtn_Click);
			// 
			// FilesList
			// 
			this.FilesList.FormattingEnabled = true;
			this.FilesList.Location = new System.Drawing.Point(150, 40);
			this.FilesList.Name = "FilesList";
			this.FilesList.Size = new System.Drawing.Size(200, 302);
			this.FilesList.TabIndex = 0;
			this.FilesList.SelectedIndexChanged += new System.EventHandler(this.FilesList_SelectedIndexChanged);
			this.FilesList.DoubleClick += new System.EventHandler(this.FilesList_DoubleClick);
			// 
			// PreviewBox
			// 
			this.PreviewBox.BackColor = System.Drawing.Color.White;
			this.PreviewBox.Controls.Add(this.ImagePreview);
			this.PreviewBox.Controls.Add(this.TextPreview);
			this.PreviewBox.Controls.Add(this.RichTextPreview);
			this.PreviewBox.Controls.Add(this.NoPreviewTxt);
			this.PreviewBox.Location = new System.Drawing.Point(358, 40);
			this.PreviewBox.Name = "PreviewBox";
			this.PreviewBox.Size = new System.Drawing.Size(270, 220);
			this.PreviewBox.TabIndex = 8;
			this.PreviewBox.TabStop = false;
			this.PreviewBox.Text = "Náhled";
			// 
			// ImagePreview
			// 
			this.ImagePreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ImagePreview.Name = "ImagePreview";
			this.ImagePreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.ImagePreview.TabStop = false;
			// 
			// TextPreview
			// 
			this.TextPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TextPreview.Multiline = true;
			this.TextPreview.Name = "TextPreview";
			this.TextPreview.ReadOnly = true;
			this.TextPreview.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TextPreview.TabStop = false;
			// 
			// RichTextPreview
			// 
			this.RichTextPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.RichTextPreview.Name = "RichTextPreview";
			this.RichTextPreview.ReadOnly = true;
			this.RichTextPreview.TabStop = false;
			// 
			// NoPreviewTxt
			// 
			this.NoPreviewTxt.BackColor = System.Drawing.Color.White;
			this.NoPreviewTxt.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.NoPreviewTxt.Dock = System.Windows.Forms.DockStyle.Fill;
			this.NoPreviewTxt.Multiline = true;
			this.NoPreviewTxt.Name = "NoPreviewTxt";
			this.NoPreviewTxt.ReadOnly = true;
			this.NoPreviewTxt.TabStop = false;
			this.NoPreviewTxt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// FileInfoTxt
			// 
			this.FileInfoTxt.Location = new System.Drawing.Point(358, 266);
			this.FileInfoTxt.Multiline = true;
			this.FileInfoTxt.Name = "FileInfoTxt";
			this.FileInfoTxt.ReadOnly = true;
			this.FileInfoTxt.Size = new System.Drawing.Size(270, 76);
			this.FileInfoTxt.TabIndex = 9;
			this.FileInfoTxt.TabStop = false;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(12, 354);
			this.label8.Name = "label8";
			this.label8.Text = "P&opiska dokumentu:";
			// 
			// Popiska
			// 
			this.Popiska.BackColor = System.Drawing.Color.NavajoWhite;
			this.Popiska.Location = new System.Drawing.Point(130, 351);
			this.Popiska.Name = "Popiska";
			this.Popiska.Size = new System.Drawing.Size(498, 20);
			this.Popiska.TabIndex = 1;
			this.Popiska.Validating += new System.ComponentModel.CancelEventHandler(this.LabelTxt_Validating);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(12, 380);
			this.label9.Name = "label9";
			this.label9.Text = "&Datum pořízení:";
			// 
			// Datumovka
			// 
			this.Datumovka.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.Datumovka.Location = new System.Drawing.Point(130, 377);
			this.Datumovka.Name = "Datumovka";
			this.Datumovka.Size = new System.Drawing.Size(90, 20);
			this.Datumovka.TabIndex = 2;
			// 
			// SaveBtn
			// 
			this.SaveBtn.Enabled = false;
			this.SaveBtn.Location = new System.Drawing.Point(444, 410);
			this.SaveBtn.Name = "SaveBtn";
			this.SaveBtn.Size = new System.Drawing.Size(89, 24);
			this.SaveBtn.TabIndex = 3;
			this.SaveBtn.Text = "&Uložit";
			this.SaveBtn.UseVisualStyleBackColor = true;
			this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(539, 410);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(89, 24);
			this.CancelBtn.TabIndex = 4;
			this.CancelBtn.Text = "Storno";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// ImportForm
			// 
			this.AcceptButton = this.SaveBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(640, 446);
			this.Controls.Add(this.PlacesList);
			this.Controls.Add(this.DirTxt);
			this.Controls.Add(this.UpBtn);
			this.Controls.Add(this.FilesList);
			this.Controls.Add(this.PreviewBox);
			this.Controls.Add(this.FileInfoTxt);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.Popiska);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.Datumovka);
			this.Controls.Add(this.SaveBtn);
			this.Controls.Add(this.CancelBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import souboru";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ImportForm_FormClosed);
			this.PreviewBox.ResumeLayout(false);
			this.PreviewBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImagePreview)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
