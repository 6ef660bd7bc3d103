/*
 * Builds an exception message that includes the fault detail of a generic WCF FaultException.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using ETrzby.Properties;

namespace ETrzby.UI;

[Serializable]
public sealed class AsyncException : Exception
{
    public AsyncException(Exception innerException)
        : base(AsyncException.GetMessage(innerException), innerException) { }

    private AsyncException(SerializationInfo info, StreamingContext context)
        : base(info, context) { }

    /// <summary>
    /// Returns null unless innerEx is a FaultException&lt;T&gt; with a non-null Detail, leaving the
    /// base Exception to supply its default message.
    /// </summary>
    private static string GetMessage(Exception innerEx)
    {
        if (innerEx is FaultException)
        {
            Type type = innerEx.GetType();
            // Only the generic form carries a Detail property, read here by reflection because T
            // is unknown.
            if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(FaultException<>))
            {
                object value = type.GetProperty("Detail")?.GetValue(innerEx);
                if (value != null)
                {
                    return string.Format(Resources.SFxFaultExceptionToString3, type, innerEx.Message, value);
                }
            }
        }
        return null;
    }
}
