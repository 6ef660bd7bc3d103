/*
 * Shows a seconds countdown: Start records the UTC start time and the timeout and starts the
 * timer. Each tick then shows the seconds left and stops the timer at zero or below.
 */
using System;
using System.Windows.Forms;

namespace EPlatby.UI
{
	internal partial class CountdownCtl : UserControl
	{
		private DateTime _startTime;
		private int _secondsTimeout;

		public CountdownCtl() => InitializeComponent();

		private void timer_Tick(object sender, EventArgs e)
		{
			TimeSpan elapsed = DateTime.UtcNow - _startTime;
			// Truncation rounds down the elapsed time: with 2.9 s elapsed of a 25 s timeout, the
			// label shows 23.
			int diff = (int)elapsed.TotalSeconds;
			int remains = _secondsTimeout - diff;
			label.Text = remains.ToString();
			if (remains <= 0)
				timer.Stop();
		}

		public void Start(int secondsTimeout)
		{
			_startTime = DateTime.UtcNow;
			_secondsTimeout = secondsTimeout;
			label.Text = secondsTimeout.ToString();
			timer.Start();
		}
	}
}
