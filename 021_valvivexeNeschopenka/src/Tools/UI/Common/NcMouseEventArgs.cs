/*
 * Mouse event data for the non-client area: the usual button, click count, position and wheel
 * delta, a Handled flag, and the hit-test value the event occurred over.
 */
using System.Windows.Forms;

namespace valvivex.eNeschopenka.Tools.UI.Common
{
	public class NcMouseEventArgs : HandledMouseEventArgs
	{
		private FormHitTest _hitTest;

		public NcMouseEventArgs(FormHitTest hitTest, MouseButtons button, int clicks, int x, int y, int delta, bool defaultHandledValue)
			: base(button, clicks, x, y, delta, defaultHandledValue)
		{
			_hitTest = hitTest;
		}

		public NcMouseEventArgs(FormHitTest hitTest, MouseButtons button, int clicks, int x, int y, int delta)
			: base(button, clicks, x, y, delta)
		{
			_hitTest = hitTest;
		}

		public FormHitTest HitTest
		{
			get
			{
				return _hitTest;
			}
		}
	}
}
