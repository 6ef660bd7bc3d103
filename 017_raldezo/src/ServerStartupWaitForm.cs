/*
 * WinForms wait window shown while the server starts, which hosts a WPF control and leaves the
 * logic to a ServerStartupWaitFormModel. The form hands the model callbacks that close it and
 * start or stop a 500 ms timer whose ticks go back to the model, plus a scheduler bound to the
 * form, and forwards its load and closing events. The WPF control reads the model from its
 * DataContext and passes cancel clicks and hyperlink navigation to it.
 */
using valvivex.lib;
using Dialog;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Xml.XPath;

namespace raldezo
{
	public class ServerStartupWaitForm : Form
	{
		private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ServerStartupWaitForm).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ServerStartupWaitForm).ToString(), "1");

		private ServerStartupWaitFormModel model;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.TreeView servicesList;
		private System.Windows.Forms.Integration.ElementHost elementHost1;
		private ServerStartupWaitFormControl serverStartupWaitFormControl1;
		private System.Windows.Forms.Timer showNormalTimer;

		public ServerStartupWaitForm(ServerStartupWaitFormModel model)
		{
			System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AisBackupCancel|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), model));
			this.model = model;
			InitializeComponent();
			// The first form in the process starts minimized and off the taskbar, and
			// showNormalTimer brings it up after 2000 ms unless the model can already close; once
			// a form has been shown, later forms open normally.
			if (!isShown)
			{
				this.ShowInTaskbar = false;
				this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
				showNormalTimer.Enabled = true;
			}

			// Replaces the resource icon set in InitializeComponent with the product's icon.
			this.Icon = ProductIconResolver.GetIcon(model.Product);

			//handle must be created and as result is also consumed scheduler
			CreateHandle();
			this.model.Init(() => { this.Close(); }, () => { timer.Enabled = true; }, () => { timer.Enabled = false; }, new ControlScheduler(this));

			// DataContext is assigned only after Init, so the WPF bindings see a model that
			// already has its callbacks and scheduler.
			serverStartupWaitFormControl1.DataContext = this.model;
			System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AisBackupCancel|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), model));
		}

		/// <summary>
		/// Static, so it is shared by every form in the process; it is only ever set to true.
		/// </summary>
		private static bool isShown;

		public String LastResult
		{
			get
			{
				return model.LastResult;
			}
		}

		private void MakeFormVisible()
		{
			// If the model can already close, the form stays minimized and off the taskbar, and
			// isShown stays false.
			if (!model.CanClose)
			{
				WindowState = System.Windows.Forms.FormWindowState.Normal;
				this.ShowInTaskbar = true;
				isShown = true;
			}
		}

		private void ServerStartupWaitForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			model.ServerStartupWaitForm_FormClosing(sender, e);
		}

		private void ServerStartupWaitForm_Load(object sender, EventArgs e)
		{
			model.ServerStartupWaitForm_Load();
		}

		private void showNormalTimer_Tick(object sender, EventArgs e)
		{
			System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+showNormalTimer_Tick|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), sender));
			// Stopping first makes the timer fire only once per form.
			this.showNormalTimer.Stop();
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Action(MakeFormVisible));
			}
			else
			{
				MakeFormVisible();
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			model.timer_Tick();
		}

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerStartupWaitForm));
			this.cancelButton = new System.Windows.Forms.Button();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.servicesList = new System.Windows.Forms.TreeView();
			this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
			this.serverStartupWaitFormControl1 = new ServerStartupWaitFormControl();
			this.showNormalTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(380, 326);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(124, 36);
			this.cancelButton.TabIndex = 0;
			this.cancelButton.Text = "&Přerušit";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// servicesList
			// 
			this.servicesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.servicesList.BackColor = System.Drawing.SystemColors.Control;
			this.servicesList.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.servicesList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.servicesList.HideSelection = false;
			this.servicesList.Indent = 18;
			this.servicesList.ItemHeight = 30;
			this.servicesList.Location = new System.Drawing.Point(12, 98);
			this.servicesList.Name = "servicesList";
			this.servicesList.ShowLines = false;
			this.servicesList.Size = new System.Drawing.Size(902, 171);
			this.servicesList.TabIndex = 5;
			// 
			// elementHost1
			// 
			this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elementHost1.Location = new System.Drawing.Point(0, 0);
			this.elementHost1.Name = "elementHost1";
			this.elementHost1.Size = new System.Drawing.Size(926, 374);
			this.elementHost1.TabIndex = 6;
			this.elementHost1.Text = "elementHost1";
			this.elementHost1.Child = this.serverStartupWaitFormControl1;
			// 
			// showNormalTimer
			// 
			this.showNormalTimer.Interval = 2000;
			this.showNormalTimer.Tick += new System.EventHandler(this.showNormalTimer_Tick);
			// 
			// ServerStartupWaitForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(926, 374);
			this.Controls.Add(this.elementHost1);
			this.Controls.Add(this.servicesList);
			this.Controls.Add(this.cancelButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ServerStartupWaitForm";
			this.Text = "Průběh aktivace serveru";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ServerStartupWaitForm_FormClosing);
			this.Load += new System.EventHandler(this.ServerStartupWaitForm_Load);
			this.ResumeLayout(false);
		}
	}

	public partial class ServerStartupWaitFormControl : System.Windows.Controls.UserControl
	{
		public ServerStartupWaitFormControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Does nothing when the DataContext is not a ServerStartupWaitFormModel.
		/// </summary>
		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			ServerStartupWaitFormModel model = this.DataContext as ServerStartupWaitFormModel;
			if (model != null)
			{
				model.CancelButtonClick();
			}
		}

		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			try
			{
				ServerStartupWaitFormModel model = this.DataContext as ServerStartupWaitFormModel;

				if (model != null)
				{
					System.Windows.FrameworkElement element = e.Source as System.Windows.FrameworkElement;
					object eDataContext = null;
					// A WPF Hyperlink is a FrameworkContentElement rather than a FrameworkElement,
					// so its DataContext is read through that type; the item is passed to the
					// model together with the URI.
					if (element == null)
					{
						eDataContext = (e.Source as System.Windows.FrameworkContentElement).DataContext;
					}
					else
					{
						eDataContext = element.DataContext;
					}
					model.RequestNavigate(e.Uri, eDataContext);
				}
			}
			catch (Exception ex)
			{
				// Errors are reported through FailException and not rethrown, so a failed
				// navigation does not propagate out of the WPF event handler.
				ValvivexContainer.FailException(ex, "Hyperlink_RequestNavigate", new StackTrace(true));
			}
		}
	}
}
