/*
 * Exception signalling an empty tenants history file. It has a default message, a wrapping
 * constructor and the serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace ETrzbyFirebirdPersistor
{
  [Serializable]
  public class EmptyTenantsHistoryFileException : Exception
  {
    public EmptyTenantsHistoryFileException()
      : base("Tenants history file is empty.")
    { }

    public EmptyTenantsHistoryFileException(string message, Exception innerException)
      : base(message, innerException)
    { }

    protected EmptyTenantsHistoryFileException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }
}
