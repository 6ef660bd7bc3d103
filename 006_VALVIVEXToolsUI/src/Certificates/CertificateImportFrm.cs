/*
 * Collects a certificate file path and password, and on OK reads the file and opens it as an
 * X509Certificate2 before the dialog is allowed to close. OnClosing runs the validation, and any
 * error cancels the close and shows the message, so the dialog stays open until the input passes
 * or the user cancels. The static ShowDialog copies out the file bytes, the typed password and the
 * thumbprint found during validation, but only after an OK close; otherwise all three are null.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using VALVIVEX.Tools.Certificates;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.UI.Properties;

namespace VALVIVEX.Tools.UI.Certificates
{
	internal class CertificateImportFrm : FormBase
	{
		/// <summary>
		/// Both fields are filled by ValidateCertificate and read by ShowDialog only after an OK
		/// close.
		/// </summary>
		private byte[] _certFileBytes;
		private string _certThumbprint;

		private IContainer components;
		private TextBox txtFileName;
		private Label label1;
		private Button btnSelect;
		private Label label2;
		private TextBox txtPassword;
		private Button btnOK;
		private Button btnCancel;
		private Label label3;
		private OpenFileDialog openFileDialog;

		private CertificateImportFrm()
		{
			InitializeComponent();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Cancel closes without validation; only an OK close that the base has not already
			// cancelled is checked.
			if (!e.Cancel && DialogResult == DialogResult.OK)
			{
				try
				{
					ValidateCertificate();
				}
				catch (Exception ex)
				{
					e.Cancel = true;
					ShowError(ex);
				}
			}
		}
		/// <summary>
		/// Checks run in order: file name, file existence, then password. A whitespace-only file
		/// name is rejected, but a whitespace password passes. Each failure focuses the offending
		/// box before throwing.
		/// </summary>
		private void ValidateCertificate()
		{
			if (string.IsNullOrWhiteSpace(txtFileName.Text))
			{
				ActivateControl(txtFileName);
				throw new UserException(Resources.FILENAME_REQUIRED);
			}
			if (!File.Exists(txtFileName.Text))
			{
				ActivateControl(txtFileName);
				throw new UserException(string.Format(Resources.FILE_0_NOT_FOUND, txtFileName.Text));
			}
			if (string.IsNullOrEmpty(txtPassword.Text))
			{
				ActivateControl(txtPassword);
				throw new UserException(Resources.CERT_PWD_REQUIRED);
			}

			// The bytes are stored before parsing, so the field holds them even if parsing fails,
			// but ShowDialog only reads it after a close that passed.
			_certFileBytes = File.ReadAllBytes(txtFileName.Text);
			try
			{
				var certificate = new X509Certificate2(_certFileBytes, txtPassword.Text);
				_certThumbprint = certificate.Thumbprint;
			}
			catch (CryptographicException ex)
			{
                // Each of the two HRESULTs focuses a different box and raises its own message. Any
                // other cryptographic error is rethrown unchanged, and OnClosing shows it.
                int hr = Marshal.GetHRForException(ex);
                if (hr == -2146885623)
				{
					ActivateControl(txtFileName);
					throw new UserException(Resources.INVALID_PKCS12_CERT_FORMAT);
				}
				if (hr == -2147024810)
				{
					ActivateControl(txtPassword);
					throw new UserException(Resources.INVALID_PKCS12_PWD);
				}
				throw;
			}
		}
		private void ActivateControl(Control ctrl)
		{
			ActiveControl = ctrl;
			ctrl.Select();
			ctrl.Focus();
		}

		private void btnSelect_Click(object sender, EventArgs e)
		{
			// The catch keeps exceptions from escaping, so the cursor reset at the end always
			// runs.
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				if (openFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					txtFileName.Text = openFileDialog.FileName;
					txtPassword.Focus();
				}
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Returns null and sets both out values to null when the dialog is cancelled.
		/// </summary>
		public static byte[] ShowDialog(IWin32Window dlgOwner, out string password, out string thumbprint)
		{
			byte[] certFileBytes = null;
			password = null;
			thumbprint = null;
			using (var frm = new CertificateImportFrm())
			{
				if (frm.ShowDialog(dlgOwner) == DialogResult.OK)
				{
					certFileBytes = frm._certFileBytes;
					password = frm.txtPassword.Text;
					thumbprint = frm._certThumbprint;
				}
			}
			return certFileBytes;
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
		/// btnOK's DialogResult of OK, together with AcceptButton, makes both an OK click and the
		/// Enter key set DialogResult before OnClosing validates.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateImportFrm));
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSelect = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// txtFileName
			// 
			resources.ApplyResources(this.txtFileName, "txtFileName");
			this.txtFileName.Name = "txtFileName";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnSelect
			// 
			resources.ApplyResources(this.btnSelect, "btnSelect");
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.UseVisualStyleBackColor = true;
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtPassword
			// 
			resources.ApplyResources(this.txtPassword, "txtPassword");
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.UseSystemPasswordChar = true;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "pfx";
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			this.openFileDialog.RestoreDirectory = true;
			// 
			// CertificateImportFrm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtFileName);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CertificateImportFrm";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
