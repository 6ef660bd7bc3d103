using System;

namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// Carries the data that was read, or the exception that reading raised.
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        public DataEventArgs(byte[] data)
        {
            Data = data;
        }

        public DataEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public byte[] Data { get; }

        public Exception Exception { get; }
    }
}
