/*
 * An exception caught on the bubble's UI thread or in the HTML view, with the stack where it was
 * caught; a handler sets Handled when it has shown or taken care of it.
 */
using System;
using System.Diagnostics;

namespace VALVIVEX.Tools.UI.Bubble
{
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception, StackTrace sourceStackTrace)
        {
            Exception = exception;
            SourceStackTrace = sourceStackTrace;
        }

        public Exception Exception { get; }

        public StackTrace SourceStackTrace { get; }

        public bool Handled { get; set; }
    }
}
