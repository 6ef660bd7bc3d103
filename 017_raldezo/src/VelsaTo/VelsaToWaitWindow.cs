/*
 * Wait window for a synchronous external call. It starts minimized and borderless, and the show
 * timer restores it after two seconds unless DisableShowTimer is called, so short calls stay out
 * of sight. RegisterEvent hooks the call's completion event, which closes the form with
 * DialogResult Yes; any other close gives No.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace raldezo.VelsaTo {
	public partial class VelsaToWaitWindow : Form {
		private IVelsaToWaitWindowParent valvivexAssitConnectorThread;
		bool finished;
		public VelsaToWaitWindow() {
			InitializeComponent();
			this.Icon = ProductIconResolver.GetIcon("PCDOKTOR");
			// Creating the handle now lets CallDone marshal Close through Invoke from another
			// thread before the form is shown.
			this.CreateHandle();
		}
		public void DisableShowTimer() {
			this.showTimer.Enabled = false;
		}
		public void RegisterEvent(IVelsaToWaitWindowParent valvivexAssitConnectorThread) {
			this.valvivexAssitConnectorThread = valvivexAssitConnectorThread;
			this.valvivexAssitConnectorThread.StateCallCustomfunctionSynchronousDone += CallDone;
		}
		private void CallDone() {
			this.finished = true;
			if (this.InvokeRequired) { this.Invoke(new Action(this.Close)); return; }
			this.Close();
		}
		private void VelsaToWaitWindow_FormClosed(object sender, FormClosedEventArgs e) {
			this.valvivexAssitConnectorThread.StateCallCustomfunctionSynchronousDone -= CallDone;
		}
		private void VelsaToWaitWindow_FormClosing(object sender, FormClosingEventArgs e) {
			if (!this.finished) { this.DialogResult = DialogResult.No; } else { this.DialogResult = DialogResult.Yes; }
			e.Cancel = false;
		}

		private void showTimer_Tick(object sender, EventArgs e) {
			WindowState = FormWindowState.Normal;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
		}
	}
}
