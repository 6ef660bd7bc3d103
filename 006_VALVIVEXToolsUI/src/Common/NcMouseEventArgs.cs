/*
 * Mouse event data for non-client messages that adds the message's hit-test code, so handlers know
 * which part of the frame was hit and can set Handled to stop default processing.
 */
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Common {
    public class NcMouseEventArgs : HandledMouseEventArgs {
        private FormHitTest _hitTest;

        public NcMouseEventArgs(FormHitTest hitTest, MouseButtons button, int clicks, int x, int y, int delta, bool defaultHandledValue)
            : base(button, clicks, x, y, delta, defaultHandledValue) {
            _hitTest = hitTest;
        }

        public NcMouseEventArgs(FormHitTest hitTest, MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta) {
            _hitTest = hitTest;
        }

        public FormHitTest HitTest {
            get {
                return _hitTest;
            }
        }
    }
}
