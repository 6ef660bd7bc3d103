/*
 * Base of the bubble windows: a borderless popup that shows a list of documents and hides itself.
 * Once shown with AutoHideDelay > 0 it waits that many seconds, then fades out over
 * AutoHideDuration seconds and closes; while the cursor is over it, the wait starts again.
 * Resurrect makes a fading window opaque again and restarts the wait. With HideOnDeactivate the
 * window closes when it loses the focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;

namespace VALVIVEX.Tools.UI.Bubble
{
    internal abstract class BubbleFormBase : BaseFormTemplate<BubbleGuiParams>
    {
        private int _autoHideDelay;
        private int _autoHideDuration = 2;
        private DateTime _autoHideProcessStartUtc;
        private readonly Timer _timer;

        protected BubbleFormBase()
        {
            _timer = new Timer { Interval = 10 };
            _timer.Tick += Timer_Tick;
            this.ShowInTaskbar = false;
        }

        [DefaultValue(0)]
        public int AutoHideDelay
        {
            get => _autoHideDelay;
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "value must be >= 0");
                _autoHideDelay = value;
            }
        }

        [DefaultValue(2)]
        public int AutoHideDuration
        {
            get => _autoHideDuration;
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "value must be >= 0");
                _autoHideDuration = value;
            }
        }

        [DefaultValue(false)]
        public bool HideOnDeactivate { get; set; }

        /// <summary>
        /// Index of the document shown, -1 when there is none.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract int CurrentDocumentIndex { get; protected set; }

        /// <summary>
        /// Shows the document at the index of the list (the list stays shared with the caller).
        /// </summary>
        public abstract void SetDocument(List<IBubbleDocument> documents, int documentIndex);

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (AutoHideDelay > 0 && !DesignMode)
                StartAutoHideProcess();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (HideOnDeactivate)
                BeginInvoke(new MethodInvoker(Close));
        }

        protected override void OnClosed(EventArgs e)
        {
            _timer.Stop();
            base.OnClosed(e);
        }

        protected void StartAutoHideProcess()
        {
            if (AutoHideDelay <= 0)
                throw new InvalidOperationException(string.Format("Cannot start auto hide process, AutoHideDelay must be > 0. Its current value is {0}.", AutoHideDelay));
            _autoHideProcessStartUtc = DateTime.UtcNow;
            if (Visible)
                _timer.Start();
        }

        protected void StopAutoHideProcess()
        {
            _timer.Stop();
            Opacity = 1.0;
        }

        public void Resurrect()
        {
            Opacity = 1.0;
            _autoHideProcessStartUtc = DateTime.UtcNow;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (UIHelper.IsCursorOver(this))
            {
                Opacity = 1.0;
                _autoHideProcessStartUtc = DateTime.UtcNow;
                return;
            }
            TimeSpan t = DateTime.UtcNow - _autoHideProcessStartUtc - TimeSpan.FromSeconds(AutoHideDelay);
            if (t <= TimeSpan.Zero)
                return;
            if (AutoHideDuration == 0)
                Opacity = 0.0;
            else if (Opacity > 0.0)
                Opacity = Math.Max(0.0, 1.0 - t.TotalSeconds / AutoHideDuration);
            if (Opacity <= 0.0)
            {
                _timer.Stop();
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
