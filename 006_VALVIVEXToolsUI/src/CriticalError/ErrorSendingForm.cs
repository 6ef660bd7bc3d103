/*
 * Defines a small top-most tool window with no control box. It shows a localized message, an icon
 * whose magenta pixels are drawn transparent, and a Cancel button whose DialogResult closes it
 * when shown modally. SafeClose lets another thread close it.
 */
#region Using Directives

using System.Windows.Forms;

#endregion

namespace VALVIVEX.Tools.UI.CriticalError
{
	internal class ErrorSendingForm : Form
	{
		#region Constructors

		public ErrorSendingForm()
		{
			this.InitializeComponent();
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Safely closes this form - running it's Close() in UI thread
		/// </summary>
		public void SafeClose()
		{
			// Invoke runs Close on the form's UI thread and blocks the caller until it has
			// finished.
			if (this.InvokeRequired)
				Invoke(new MethodInvoker(this.Close));
			else
				this.Close();
		}

		#endregion
		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#endregion
		#region Private Methods
		#region GUI Methods

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
			  new System.ComponentModel.ComponentResourceManager(typeof(ErrorSendingForm));
			this.label1 = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pictureBox1 = new VALVIVEX.Tools.UI.CriticalError.PictureBoxWithTransparentColor();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			this.pictureBox1.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// ErrorSendingForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnCancel);
			this.Cursor = System.Windows.Forms.Cursors.AppStarting;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ErrorSendingForm";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		#endregion
		#region Private Members
		private System.ComponentModel.IContainer components;
		#region GUI Members
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.Button btnCancel;
		private PictureBoxWithTransparentColor pictureBox1;
		#endregion
		#endregion
	}
}
