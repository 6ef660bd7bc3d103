/*
 * Carries a progress report for an event: an optional message, an optional percentage and a flag
 * saying whether a percentage applies, each filled according to the constructor used.
 */
using System;

namespace VALVIVEX.Tools.UI.Common {
    public class ProgressMessageEventArgs : EventArgs {
        private string message;
        /// <summary>
        /// Stays -1 unless a constructor taking progressPercent is used. ProgressAvailable stays
        /// true unless the bool constructor sets it, so the two values are independent.
        /// </summary>
        private int progress = -1;
        private bool progressAvailable = true;

        public ProgressMessageEventArgs(string message, int progressPercent) {
            this.message = message;
            this.progress = progressPercent;
        }

        public ProgressMessageEventArgs(string message, bool progressAvailable) {
            this.message = message;
            this.progressAvailable = progressAvailable;
        }

        public ProgressMessageEventArgs(string message) {
            this.message = message;
        }

        public ProgressMessageEventArgs(int progressPercent) {
            this.progress = progressPercent;
        }

        public string Message {
            get {
                return this.message;
            }
        }

        public int ProgressPercent {
            get {
                return this.progress;
            }
        }

        public bool ProgressAvailable {
            get {
                return this.progressAvailable;
            }
        }
    }
}
