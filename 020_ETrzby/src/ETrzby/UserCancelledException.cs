/*
 * Marks an operation that the user cancelled. The parameterless constructor takes its message from
 * a resource string, and the protected constructor supports serialization.
 */
using System;
using System.Runtime.Serialization;

using VALVIVEX.Tools.Exceptions;

namespace ETrzby
{
    [Serializable()]
	public class UserCancelledException : UserException
	{
		public UserCancelledException()
			: base(Properties.Resources.USER_CANCELLED_EXCEPTION)
		{
		}
		public UserCancelledException(String message)
			: base(message)
		{
		}
        protected UserCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
	}
}
