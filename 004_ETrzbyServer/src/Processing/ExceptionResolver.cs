/*
 * Routes an exception to the event log: task cancellation, thread interruption and thread abort
 * are logged as warnings with the full exception text, and anything else goes through
 * LogException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ETrzbyServer.Persistence;
namespace ETrzbyServer.Processing
{
    internal static class ExceptionResolver
    {
        public static void Resolve(Exception ex)
        {
            if (ex is TaskCanceledException || 
                ex is ThreadInterruptedException ||
                ex is ThreadAbortException)
            {
                EventLogger.LogWarning("A task was canceled. AdditionalInfo: \r\n" + ex.ToString());
            }
            else
                EventLogger.LogException(ex);
        }
    }
}
