/*
 * A modal dialog that takes pages from a WIA scanner and returns them as a Document, either a
 * single JPEG or a multi-page PDF. The caller picks the mode by calling ShowDialogImgScan or
 * ShowDialogPdfScan. Whether _pdfdoc is null then decides the branch taken in _scan,
 * _update_preview and SaveBtn_Click. Each scanned image is shown in the preview box, and in PDF
 * mode it is also added to a thumbnail strip. Saving writes the file into a temporary folder,
 * fills Result with the description and date, and sets DialogResult to OK.
 */
namespace DocumentServer
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using WIA;

	using PdfSharp.Pdf;
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	internal class ScanForm : Form, IDisposable
	{
		#region members
		/// <summary>
		/// Set only by a successful save, so it stays null after Cancel or when nothing was
		/// scanned.
		/// </summary>
		public Document Result;

		/// <summary>
		/// Null in image mode and a live PdfDocument in PDF mode, so this field acts as the mode
		/// switch for the whole form.
		/// </summary>
		private PdfSharp.Pdf.PdfDocument _pdfdoc;
		private WiaScanner _scanner;
		private string _tempdir;
		#endregion

		#region components
		private System.Windows.Forms.Button CancelBtn;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox CurrentImg;
		private System.Windows.Forms.TextBox Device;
		private System.Windows.Forms.Label LabelThumNails;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox Popiska;
		private System.Windows.Forms.Button SaveBtn;
		private System.Windows.Forms.Button ScanBtn;
		private System.Windows.Forms.Button SelectDevice;
		private System.Windows.Forms.FlowLayoutPanel ThumNails;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.DateTimePicker Datumovka;
		private System.Windows.Forms.Button SetUpDevice;
		private System.Windows.Forms.TextBox DeviceDesc;
		private System.Windows.Forms.Button WizardBtn;
		private System.Windows.Forms.GroupBox PreviewBox;
		#endregion

		/// <summary>
		/// A null scanner gets a default WiaScanner. Assigning it through the property runs
		/// _refresh_form, which may prompt the user to pick a device.
		/// </summary>
		public ScanForm(string title = null, WiaScanner scanner = null)
		{
			InitializeComponent();
			this.Datumovka.Value = DateTime.Today;
			this.ScanBtn.Focus();
			if (title == null) title = "Skenování";
			this.Text = title;
			string tmp = 
  				Path.GetTempPath() + "ScannerTemporary";
			// Any folder left by an earlier instance is deleted with all its files, so each form
			// starts with an empty working folder.
			if ( Directory.Exists(tmp) ) Directory.Delete( tmp, true);
			Directory.CreateDirectory(tmp);
			_tempdir = tmp;
			// Keeps the preview at the 210:297 page ratio with integer division; the designer
			// height of 208 gives 208*210/297 = 147.
			CurrentImg.Width = CurrentImg.Height * 210/297;
			if(scanner == null) scanner = new WiaScanner(null);
			Scanner = scanner;
			// Choosing a device only makes sense when WIA lists more than one.
			SelectDevice.Enabled = new DeviceManager().DeviceInfos.Count > 1;
		}

		/// <summary>
		/// Runs from FormClosed. It releases the form first and then closes any PDF still open, for
		/// example after Cancel.
		/// </summary>
		public new void Dispose()
		{
			base.Dispose();
			if (_pdfdoc != null) {
				_pdfdoc.Close();
				_pdfdoc.Dispose();
			}
			_pdfdoc = null;
			GC.Collect();
			GC.WaitForPendingFinalizers();
}

		public WiaScanner Scanner 
		{
			get { return _scanner; }
			// The private setter refreshes the buttons and device labels on every scanner change.
			private set { _scanner = value; _refresh_form(); }
		}

		/// <summary>
		/// Clears _pdfdoc so that scans replace the preview image, and centers the single preview
		/// because the thumbnail strip is hidden.
		/// </summary>
		public DialogResult ShowDialogImgScan(IWin32Window owner = null)
		{
			_pdfdoc = null;
			Popiska.Text = "";
			LabelThumNails.Visible = false;
			ThumNails.Visible = false;
			CurrentImg.Left = (PreviewBox.Width - CurrentImg.Width)/2;
			return base.ShowDialog(owner);
		}

		public DialogResult ShowDialogPdfScan(IWin32Window owner = null, 
			string description = null)
		{
			_pdfdoc = new PdfDocument();
			Popiska.Text = description ?? "";
			LabelThumNails.Visible = true;
			ThumNails.Visible = true;
			return base.ShowDialog(owner);
		}

		/// <summary>
		/// Callers using this overload always get image mode.
		/// </summary>
		internal DialogResult ShowDialog(IWin32Window owner = null)
		{
			return this.ShowDialogImgScan(owner);
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Cleans the description in place. For example, "  &lt;faktura%  " is trimmed, has ~ &lt;
		/// &gt; % removed and its first letter raised, which gives "Faktura".
		/// </summary>
		private void LabelTxt_Validating(object sender, CancelEventArgs e)
		{
			if (Popiska.Text != "")
			{
				string text = Popiska.Text;
				text = text.Trim()
					.Replace("~", "").Replace("<", "")
					.Replace("<", "").Replace(">", "").Replace("%", "");
				if (text.Length > 0)
					text = text.Substring(0, 1).ToUpper() + 
						text.Substring(1, text.Length - 1);
				Popiska.Text = text;
			}
		}

		private void SaveBtn_Click(object sender, EventArgs e)
		{
			// Image mode saves whatever the preview box currently shows. Setting DialogResult on a
			// modal form ends the dialog.
			if (_pdfdoc == null) {
				Image img = CurrentImg.Image;
				if (img != null) {
					string filename = _tempdir + @"\Dokument.jpeg";
					if (File.Exists(filename))
						File.Delete(filename);
					img.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
					Result = new Document();
					Result.Init(filename);
					this.Result.Description = this.Popiska.Text ?? "";
					this.Result.DocumentDate = this.Datumovka.Value;
					this.DialogResult = DialogResult.OK;
					return;
				}
				MessageBox.Show("Obrázek nebyl naskenován. Soubor nebyl uložen."
					,"Skenování dokumentů");
				return;
			}
			this._pdfdoc.Close();
			string fn = _tempdir + @"\Dokument.pdf";
			// A PDF with no pages is not saved, and the form stays open.
			if (_pdfdoc.PageCount > 0) {
				if (File.Exists(fn))
					File.Delete(fn);
				string path = Path.GetDirectoryName(fn);
				if(!Directory.Exists(path)) Directory.CreateDirectory(path);

				this._pdfdoc.Save(fn);
				Result = new Document();
				Result.Init(fn);
				Result.Description = this.Popiska.Text ?? "";
				Result.DocumentDate = this.Datumovka.Value;
				this.DialogResult = DialogResult.OK;
				this._pdfdoc?.Dispose();
				this._pdfdoc = null;
				this.Close();
				return;
			}
			MessageBox.Show("Pdf dokument je prázdný. Soubor nebyl uložen."
				, "Skenování dokumentů");
		}

		private void ScanBtn_Click(object sender, EventArgs e)
		{
			this._scan();
		}

		private void ScanForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			this.Dispose();
		}

		private void SelectDevice_Click(object sender, EventArgs e)
		{
			Device device = null;
			WIA.CommonDialog dialog = new WIA.CommonDialog();
			try {
				device = dialog.ShowSelectDevice(
					WiaDeviceType.ScannerDeviceType,true,false);
				if (device != null)
					this.Scanner = new WiaScanner(device);
			}	catch {}

			this._refresh_form();
		}

		private void SetUpDevice_Click(object sender, EventArgs e)
		{
			this.Scanner.SetupDialog();
			this._refresh_form();
		}

		private void WizardBtn_Click(object sender, EventArgs e)
		{
			ImageFile img = Scanner.AcquireImageDialog(WiaFormatID.wiaFormatJPEG);
			this._refresh_form();
			if (img != null) this._scan(img);
		}

		/// <summary>
		/// If no device is chosen yet, the user is asked once. If there is still none, scanning,
		/// setup and saving are disabled.
		/// </summary>
		private void _refresh_form(){
			if (Scanner.IsNotSelected)
				Scanner.SelectScanner();
			if (Scanner.IsNotSelected) {
				SetUpDevice.Enabled = false;
				SaveBtn.Enabled = false;
				ScanBtn.Enabled = false;
				return; 
			}
			this.SetUpDevice.Enabled = true;
			this.SaveBtn.Enabled = true;
			this.AcceptButton = this.SaveBtn;
			this.ScanBtn.Enabled = true;
			Device.Text = Scanner.DeviceName;
			DeviceDesc.Text = Scanner.Description;
		}

		/// <summary>
		/// Returns false only in image mode when there is no scanner or no image; the PDF loop
		/// always reports true.
		/// </summary>
		private bool _scan(ImageFile preview = null)
		{
			if (Scanner == null) return false;
			Image img;
			if (_pdfdoc == null) {
				UseWaitCursor = true;
				img = Scanner._ScanToPic(
					WiaFormatID.wiaFormatJPEG, preview);
				if (img == null) { UseWaitCursor = false; return false; }
				this._update_preview(img);
				UseWaitCursor = false;
				return true;
			}
			this.UseWaitCursor = true;
			// Keeps scanning while the feeder has paper. The bound caps the total near 998 pages;
			// starting from 5 pages, k runs 6 to 998.
			for(int k = _pdfdoc.PageCount + 1; k < 999; ++k){
				img = Scanner._ScanToPdf(WiaFormatID.wiaFormatJPEG, 
					 ref _pdfdoc, preview);
				if (img == null) break;
				this._update_preview(img);
				// end scanning if the feeder is not ready
				if (! Scanner.IsFeederReady) break;
				img = null;
			}
			this.UseWaitCursor = false;
			return true;
		}

		/// <summary>
		/// Save is enabled only while an image is shown.
		/// </summary>
		private void _update_preview(Image img){
			if (img == null) { this.SaveBtn.Enabled = false; }
			else { this.SaveBtn.Enabled = true; }
			CurrentImg.Width = CurrentImg.Height * 210/297;
			Image old = CurrentImg.Image;
			CurrentImg.Image = img;
			// Only image mode disposes the replaced image, because in PDF mode the thumbnails
			// still hold the earlier pages.
			if (_pdfdoc == null && old != null && old != img) old.Dispose();
			CurrentImg.Refresh();
			if (_pdfdoc != null) {
				// Thumbnails are numbered 1, 2, 3 in scan order from the current control count.
				int i = ThumNails.Controls.Count + 1;
				PictureBox box1 = new PictureBox();
				box1.BackColor = System.Drawing.Color.Gainsboro;
				box1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				box1.Location = new System.Drawing.Point(0, 0);
				box1.Name = "ThumNail" + i.ToString();
				box1.Size = new System.Drawing.Size(33, 46);
				box1.Image = img;
				box1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;

				this.ThumNails.Controls.Add(box1);
				this.ThumNails.ScrollControlIntoView(box1);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-built layout. Enter triggers SaveBtn, Esc triggers CancelBtn, and the thumbnail
		/// strip starts hidden until PDF mode shows it.
		/// </summary>
		private void InitializeComponent()
		{
 			System.ComponentModel.ComponentResourceManager resources = 
  				new System.ComponentModel.ComponentResourceManager(typeof(ScanForm));
			this.CancelBtn = new System.Windows.Forms.Button();
			this.ScanBtn = new System.Windows.Forms.Button();
			this.Device = new System.Windows.Forms.TextBox();
			this.SelectDevice = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.Datumovka = new System.Windows.Forms.DateTimePicker();
			this.label9 = new System.Windows.Forms.Label();
			this.ThumNails = new System.Windows.Forms.FlowLayoutPanel();
			this.LabelThumNails = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.Popiska = new System.Windows.Forms.TextBox();
			this.SaveBtn = new System.Windows.Forms.Button();
			this.DeviceDesc = new System.Windows.Forms.TextBox();
			this.PreviewBox = new System.Windows.Forms.GroupBox();
			this.CurrentImg = new System.Windows.Forms.PictureBox();
			this.WizardBtn = new System.Windows.Forms.Button();
			this.SetUpDevice = new System.Windows.Forms.Button();
			this.PreviewBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.CurrentImg)).BeginInit();
			this.SuspendLayout();
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = 
				System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(216, 343);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(89, 23);
			this.CancelBtn.TabIndex = 8;
			this.CancelBtn.Text = "Storno";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// ScanBtn
			// 
			this.ScanBtn.Location = new System.Drawing.Point(123, 344);
			this.ScanBtn.Name = "ScanBtn";
			this.ScanBtn.Size = new System.Drawing.Size(86, 23);
			this.ScanBtn.TabIndex = 0;
			this.ScanBtn.Text = "&Skenovat";
			this.ScanBtn.UseVisualStyleBackColor = true;
			this.ScanBtn.Click += new System.EventHandler(this.ScanBtn_Click);
			// 
			// Device
			// 
			this.Device.BackColor = 
				System.Drawing.SystemColors.ButtonFace;
			this.Device.Location = new System.Drawing.Point(67, 10);
			this.Device.Name = "Device";
			this.Device.ReadOnly = true;
			this.Device.Size = new System.Drawing.Size(259, 20);
			this.Device.TabIndex = 4;
			// 
			// SelectDevice
			// 
			this.SelectDevice.Location = new System.Drawing.Point(332, 9);
			this.SelectDevice.Name = "SelectDevice";
			this.SelectDevice.Size = new System.Drawing.Size(60, 20);
			this.SelectDevice.TabIndex = 5;
			this.SelectDevice.Text = "&Vybrat";
			this.SelectDevice.UseVisualStyleBackColor = true;
			this.SelectDevice.Click += new System.EventHandler(this.SelectDevice_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(17, 13);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(44, 13);
			this.label2.TabIndex = 10;
			this.label2.Text = "Skener:";
			// 
			// Datumovka
			// 
			this.Datumovka.Format = 
				System.Windows.Forms.DateTimePickerFormat.Short;
			this.Datumovka.Location = new System.Drawing.Point(123, 297);
			this.Datumovka.Name = "Datumovka";
			this.Datumovka.Size = new System.Drawing.Size(79, 20);
			this.Datumovka.TabIndex = 2;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(15, 297);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(85, 13);
			this.label9.TabIndex = 8;
			this.label9.Text = "&Datum pořízení:";
			// 
			// ThumNails
			// 
			this.ThumNails.AutoScroll = true;
			this.ThumNails.BackColor = System.Drawing.Color.White;
			this.ThumNails.Location = new System.Drawing.Point(174, 35);
			this.ThumNails.Name = "ThumNails";
			this.ThumNails.Size = new System.Drawing.Size(206, 183);
			this.ThumNails.TabIndex = 4;
			this.ThumNails.Visible = false;
			// 
			// LabelThumNails
			// 
			this.LabelThumNails.AutoSize = true;
			this.LabelThumNails.Location = new System.Drawing.Point(174, 19);
			this.LabelThumNails.Name = "LabelThumNails";
			this.LabelThumNails.Size = new System.Drawing.Size(99, 13);
			this.LabelThumNails.TabIndex = 5;
			this.LabelThumNails.Text = "Stránky dokumentu";
			this.LabelThumNails.Visible = false;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(15, 320);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(104, 13);
			this.label8.TabIndex = 7;
			this.label8.Text = "P&opiska dokumentu:";
			// 
			// Popiska
			// 
			this.Popiska.BackColor = System.Drawing.Color.NavajoWhite;
			this.Popiska.Location = new System.Drawing.Point(123, 318);
			this.Popiska.Name = "Popiska";
			this.Popiska.Size = new System.Drawing.Size(269, 20);
			this.Popiska.TabIndex = 1;
			this.Popiska.Validating += 
				new System.ComponentModel.CancelEventHandler(this.LabelTxt_Validating);
			// 
			// SaveBtn
			// 
			this.SaveBtn.Enabled = false;
			this.SaveBtn.Location = new System.Drawing.Point(311, 343);
			this.SaveBtn.Name = "SaveBtn";
			this.SaveBtn.Size = new System.Drawing.Size(81, 23);
			this.SaveBtn.TabIndex = 7;
			this.SaveBtn.Text = "&Uložit";
			this.SaveBtn.UseVisualStyleBackColor = true;
			this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
			// 
			// DeviceDesc
			// 
			this.DeviceDesc.BorderStyle = 
				System.Windows.Forms.BorderStyle.None;
			this.DeviceDesc.Enabled = false;
			this.DeviceDesc.Location = new System.Drawing.Point(67, 35);
			this.DeviceDesc.Name = "DeviceDesc";
			this.DeviceDesc.ReadOnly = true;
			this.DeviceDesc.Size = new System.Drawing.Size(259, 13);
			this.DeviceDesc.TabIndex = 26;
			this.DeviceDesc.Text = " ";
			// 
			// PreviewBox
			// 
			this.PreviewBox.BackColor = System.Drawing.Color.White;
			this.PreviewBox.Controls.Add(this.CurrentImg);
			this.PreviewBox.Controls.Add(this.LabelThumNails);
			this.PreviewBox.Controls.Add(this.ThumNails);
			this.PreviewBox.Location = new System.Drawing.Point(12, 58);
			this.PreviewBox.Name = "PreviewBox";
			this.PreviewBox.Size = new System.Drawing.Size(389, 233);
			this.PreviewBox.TabIndex = 25;
			this.PreviewBox.TabStop = false;
			this.PreviewBox.Text = "Náhled";
			// 
			// CurrentImg
			// 
			this.CurrentImg.BackColor = System.Drawing.Color.Gainsboro;
			this.CurrentImg.BorderStyle = 
				System.Windows.Forms.BorderStyle.FixedSingle;
			this.CurrentImg.Location = new System.Drawing.Point(6, 19);
			this.CurrentImg.Name = "CurrentImg";
			this.CurrentImg.Size = new System.Drawing.Size(152, 208);
			this.CurrentImg.SizeMode = 
				System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.CurrentImg.TabIndex = 1;
			this.CurrentImg.TabStop = false;
			// 
			// WizardBtn
			// 
			this.WizardBtn.Image = DocumentServer.Properties.Resources.Wand;
			this.WizardBtn.Location = new System.Drawing.Point(12, 344);
			this.WizardBtn.Name = "WizardBtn";
			this.WizardBtn.Size = new System.Drawing.Size(86, 23);
			this.WizardBtn.TabIndex = 3;
			this.WizardBtn.Text = "&Pomocník";
			this.WizardBtn.TextImageRelation = 
				System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.WizardBtn.UseVisualStyleBackColor = true;
			this.WizardBtn.Click += new System.EventHandler(this.WizardBtn_Click);
			// 
			// SetUpDevice
			// 
			this.SetUpDevice.Location = new System.Drawing.Point(332, 31);
			this.SetUpDevice.Name = "SetUpDevice";
			this.SetUpDevice.Size = new System.Drawing.Size(60, 20);
			this.SetUpDevice.TabIndex = 6;
			this.SetUpDevice.Text = "&Nastavit";
			this.SetUpDevice.TextImageRelation = 
				System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.SetUpDevice.UseVisualStyleBackColor = true;
			this.SetUpDevice.Click += new System.EventHandler(this.SetUpDevice_Click);
			// 
			// ScanForm
			// 
			this.AcceptButton = this.SaveBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(417, 374);
			this.Controls.Add(this.WizardBtn);
			this.Controls.Add(this.DeviceDesc);
			this.Controls.Add(this.PreviewBox);
			this.Controls.Add(this.SetUpDevice);
			this.Controls.Add(this.Datumovka);
			this.Controls.Add(this.SaveBtn);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.Device);
			this.Controls.Add(this.SelectDevice);
			this.Controls.Add(this.ScanBtn);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.Popiska);
			this.FormBorderStyle = 
				System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ScanForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = 
				System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Skenování vícestránkových dokumentu do PDF";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ScanForm_FormClosed);
			this.PreviewBox.ResumeLayout(false);
			this.PreviewBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.CurrentImg)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
