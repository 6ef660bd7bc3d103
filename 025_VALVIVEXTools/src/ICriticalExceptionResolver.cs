using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace VALVIVEX.Tools
{
    /// <summary>
    /// Handles an unexpected (critical) exception, e.g. by showing an error dialog and reporting it.
    /// </summary>
    public interface ICriticalExceptionResolver
    {
        /// <summary>
        /// Resolves the exception. Should be called within an exception handler block.
        /// </summary>
        /// <param name="dlgOwner">Owner of the dialog shown.</param>
        /// <param name="e">Exception that caused the critical error.</param>
        /// <param name="sourceStack">Stack trace of the caller.</param>
        void Resolve(IWin32Window dlgOwner, Exception e, StackTrace sourceStack);
    }
}
