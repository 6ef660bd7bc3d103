using System;
using System.Runtime.Serialization;

namespace VALVIVEX.Tools.Exceptions
{
    /// <summary>
    /// Marks an operation that the user cancelled.
    /// </summary>
    [Serializable]
    public class UserCancelledException : UserException
    {
        public UserCancelledException()
            : base("Operace byla zrušena uživatelem.")
        {
        }

        public UserCancelledException(string message)
            : base(message)
        {
        }

        protected UserCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
