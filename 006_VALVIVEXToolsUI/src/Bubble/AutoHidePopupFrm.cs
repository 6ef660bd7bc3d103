using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Bubble
{
	internal class AutoHidePopupFrm : FormBase
	{
		private int _autoHideDelay;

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
				bool flag = value < 0;
				if (flag)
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
				bool flag = value < 0;
				if (flag)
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
			bool flag = base.Owner != null && !base.DesignMode;
			if (flag)
			{
				base.Owner.VisibleChanged += new EventHandler(this.Owner_VisibleChanged);
			}
		}

		protected override void AfterLoad()
		{
			base.AfterLoad();
			bool flag = this.AutoHideDelay > 0 && !base.DesignMode;
			if (flag)
			{
				this.StartAutoHideProcess();
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			bool flag = base.Owner != null && !base.DesignMode;
			if (flag)
			{
				base.Owner.VisibleChanged -= new EventHandler(this.Owner_VisibleChanged);
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			bool flag = this.HideOnDeactivate;
			if (flag)
			{
				base.BeginInvoke(new MethodInvoker(this.Close));
			}
		}

		private void Owner_VisibleChanged(object sender, EventArgs e)
		{
			bool visible = base.Owner.Visible;
			if (!visible)
			{
				this.Close();
			}
		}

		protected void StartAutoHideProcess()
		{
			bool flag = this.AutoHideDelay <= 0;
			if (flag)
			{
				throw new InvalidOperationException(string.Format("Cannot start auto hide process, AutoHideDelay must be > 0. Its current value is {0}.", this.AutoHideDelay));
			}
			this._autoHideProcessStartUtc = DateTime.UtcNow;
			bool visible = base.Visible;
			if (visible)
			{
				this.timer.Start();
			}
		}

		protected void StopAutoHideProcess()
		{
			this.timer.Stop();
			base.Opacity = 1.0;
		}

		public void Resurrect()
		{
			base.Opacity = 1.0;
			this._autoHideProcessStartUtc = DateTime.UtcNow;
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			bool flag = UIHelper.IsCursorOver(this);
			if (flag)
			{
				base.Opacity = 1.0;
				this._autoHideProcessStartUtc = DateTime.UtcNow;
			}
			else
			{
				TimeSpan t = DateTime.UtcNow - this._autoHideProcessStartUtc - TimeSpan.FromSeconds((double)this.AutoHideDelay);
				bool flag2 = t > TimeSpan.Zero;
				if (flag2)
				{
					bool flag3 = this.AutoHideDuration == 0;
					if (flag3)
					{
						base.Opacity = 0.0;
					}
					else
					{
						bool flag4 = base.Opacity > 0.0;
						if (flag4)
						{
							base.Opacity = 1.0 - t.TotalSeconds / (double)this.AutoHideDuration;
						}
					}
					bool flag5 = base.Opacity <= 0.0;
					if (flag5)
					{
						this.timer.Stop();
						this.Close();
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			bool flag = disposing && this.components != null;
			if (flag)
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
