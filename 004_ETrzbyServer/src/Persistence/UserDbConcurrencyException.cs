using System;
using System.Runtime.Serialization;
using ETrzbyServer.Properties;
using VALVIVEX.Tools.Exceptions;

namespace ETrzbyServer.Persistence
{
    /// <summary>
    /// A record was changed or deleted by somebody else since it was loaded (its Tag no longer matches).
    /// </summary>
    [Serializable]
    public class UserDbConcurrencyException : UserException
    {
        public UserDbConcurrencyException()
            : base(Resources.DB_CONCURRENCY_EX)
        {
        }

        public UserDbConcurrencyException(string message)
            : base(message)
        {
        }

        protected UserDbConcurrencyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
