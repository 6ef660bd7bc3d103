/*
 * A popup form that can close itself by timer, by its owner hiding, or by losing focus. When
 * AutoHideDelay is positive, AfterLoad starts a 10 ms timer. The timer waits that many seconds
 * from a recorded start time, then fades opacity linearly to zero over AutoHideDuration seconds
 * and closes the form. Holding the cursor over the form resets the start time and restores full
 * opacity.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Bubble
{
	internal class AutoHidePopupFrm : FormBase
	{
		private int _autoHideDelay;

		/// <summary>
		/// Fade length in seconds; 0 makes the form vanish at once when the delay runs out.
		/// </summary>
		private int _autoHideDuration = 2;

		private DateTime _autoHideProcessStartUtc;

		private IContainer components;

		private Timer timer;

		[DefaultValue(0)]
		public int AutoHideDelay
		{
			get
			{
				return this._autoHideDelay;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", value, "value must be >= 0");
				}
				this._autoHideDelay = value;
			}
		}

		[DefaultValue(2)]
		public int AutoHideDuration
		{
			get
			{
				return this._autoHideDuration;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", value, "value must be >= 0");
				}
				this._autoHideDuration = value;
			}
		}

		[DefaultValue(false)]
		public bool HideOnDeactivate
		{
			get;
			set;
		}

		public AutoHidePopupFrm()
		{
			this.InitializeComponent();
			this.timer.Interval = 10;
		}

		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);
			if (base.Owner != null && !base.DesignMode)
			{
				// Paired with the removal in OnClosed, so the owner stops calling into a closed
				// popup.
				base.Owner.VisibleChanged += new EventHandler(this.Owner_VisibleChanged);
			}
		}

		protected override void AfterLoad()
		{
			base.AfterLoad();
			if (this.AutoHideDelay > 0 && !base.DesignMode)
			{
				this.StartAutoHideProcess();
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (base.Owner != null && !base.DesignMode)
			{
				base.Owner.VisibleChanged -= new EventHandler(this.Owner_VisibleChanged);
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			if (this.HideOnDeactivate)
			{
				// BeginInvoke defers Close until the deactivation handling has returned.
				base.BeginInvoke(new MethodInvoker(this.Close));
			}
		}

		private void Owner_VisibleChanged(object sender, EventArgs e)
		{
			if (!base.Owner.Visible)
			{
				this.Close();
			}
		}

		protected void StartAutoHideProcess()
		{
			if (this.AutoHideDelay <= 0)
			{
				throw new InvalidOperationException(string.Format("Cannot start auto hide process, AutoHideDelay must be > 0. Its current value is {0}.", this.AutoHideDelay));
			}
			this._autoHideProcessStartUtc = DateTime.UtcNow;
			// A hidden form records only the start time; the timer is not started here.
			if (base.Visible)
			{
				this.timer.Start();
			}
		}

		protected void StopAutoHideProcess()
		{
			this.timer.Stop();
			// Also undoes any partial fade.
			base.Opacity = 1.0;
		}

		public void Resurrect()
		{
			base.Opacity = 1.0;
			// Restarts the delay countdown without starting or stopping the timer.
			this._autoHideProcessStartUtc = DateTime.UtcNow;
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			if (UIHelper.IsCursorOver(this))
			{
				base.Opacity = 1.0;
				this._autoHideProcessStartUtc = DateTime.UtcNow;
			}
			else
			{
				// Time past the delay, e.g. delay 3, duration 2, 4 s elapsed gives t = 1 s, so
				// opacity becomes 1 - 1/2 = 0.5, and at 5 s it reaches 0.
				TimeSpan t = DateTime.UtcNow - this._autoHideProcessStartUtc - TimeSpan.FromSeconds((double)this.AutoHideDelay);
				if (t > TimeSpan.Zero)
				{
					if (this.AutoHideDuration == 0)
					{
						base.Opacity = 0.0;
					}
					else
					{
						if (base.Opacity > 0.0)
						{
							base.Opacity = 1.0 - t.TotalSeconds / (double)this.AutoHideDuration;
						}
					}
					if (base.Opacity <= 0.0)
					{
						this.timer.Stop();
						this.Close();
					}
				}
			}
		}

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
			this.components = new Container();
			this.timer = new Timer(this.components);
			base.SuspendLayout();
			this.timer.Interval = 10;
			this.timer.Tick += new EventHandler(this.Timer_Tick);
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.ClientSize = new System.Drawing.Size(384, 361);
			base.Name = "AutoHidePopupFrm";
			base.ShowInTaskbar = false;
			this.Text = "AutoHidePopupFrm";
			base.ResumeLayout(false);
		}
	}
}
