/*
 * Serializable exception whose default message reports an empty preferences file. It has a
 * constructor that wraps an inner exception and the serialization constructor needed to rebuild
 * it.
 */
using System;
using System.Runtime.Serialization;

namespace EPlatby.Configuration
{
	[Serializable]
	public class EmptyPreferencesFileException : Exception
	{
		public EmptyPreferencesFileException()
			: base($"Preferences file is empty.")
		{
		}

		public EmptyPreferencesFileException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected EmptyPreferencesFileException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
