using System;
using System.Runtime.Serialization;

namespace VALVIVEX.Tools.Exceptions
{
    /// <summary>
    /// Base class of the program's own exceptions.
    /// </summary>
    [Serializable]
    public class VALVIVEXException : Exception
    {
        public VALVIVEXException(string message)
            : base(message)
        {
        }

        public VALVIVEXException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected VALVIVEXException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
