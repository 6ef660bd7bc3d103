namespace raldezo.VelsaTo {
	partial class VelsaToWaitWindow {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lProgras;
		private System.Windows.Forms.Timer showTimer;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.lProgras = new System.Windows.Forms.Label();
			this.showTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lProgras
			// 
			this.lProgras.AutoSize = true;
			this.lProgras.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lProgras.Location = new System.Drawing.Point(16, 11);
			this.lProgras.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lProgras.Name = "lProgras";
			this.lProgras.Size = new System.Drawing.Size(186, 20);
			this.lProgras.TabIndex = 0;
			this.lProgras.Text = "Probíhá externí volání ...";
			// 
			// showTimer
			// 
			this.showTimer.Enabled = true;
			this.showTimer.Interval = 2000;
			this.showTimer.Tick += new System.EventHandler(this.showTimer_Tick);
			// 
			// VelsaToWaitWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(545, 42);
			this.Controls.Add(this.lProgras);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "VelsaToWaitWindow";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "VALVIVEX ASSIST";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VelsaToWaitWindow_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VelsaToWaitWindow_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
