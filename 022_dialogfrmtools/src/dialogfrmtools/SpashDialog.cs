/*
 * Small wait window whose timer, enabled on creation with an 800 ms interval, closes the form on
 * its first tick, so showing it gives a brief self-dismissing notice.
 */
namespace dialogfrmtools
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	public class SpashDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.Label labelText;
		public System.Windows.Forms.Timer timer;
	
		public SpashDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Closing on the first tick also disposes the timer with the form's components, so it
		/// fires only once.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelText = new System.Windows.Forms.Label();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// labelText
			// 
			this.labelText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelText.AutoSize = true;
			this.labelText.Location = new System.Drawing.Point(74, 49);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(124, 18);
			this.labelText.TabIndex = 0;
			this.labelText.Text = "Čekejte prosím ...";
			this.labelText.UseWaitCursor = true;
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 800;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// SpashDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(288, 142);
			this.Controls.Add(this.labelText);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpashDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "PC DOKTOR";
			this.UseWaitCursor = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
