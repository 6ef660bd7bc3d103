/*
 * Carries an application-defined 16-bit error code with an exception and maps it to a COM-style
 * HRESULT, which the converter uses as a COMException result code.
 */
using System;

namespace Dialog
{
	/// <summary>
	/// Summary description for ApplicationErrNoException.
	/// </summary>
	public class ApplicationErrNoException : ApplicationException
	{
		/// <summary>
		/// an application err no exception
		/// error code is between 0 and ushort.MaxValue
		/// both inclusive
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="errorCode">error code</param>
		public ApplicationErrNoException(string message, short errorCode ) :
			base (message)
		{
			applicationErrorCode = errorCode;
		}

		/// <summary>
		/// an application err no exception
		/// error code is between 0 and ushort.MaxValue
		/// both inclusive
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="errorCode">error code</param>
		/// <param name="innerException">inner exception</param>
		public ApplicationErrNoException(string message,
			short errorCode,
			Exception innerException ) :
			base (message, innerException)
		{
			applicationErrorCode = errorCode;
		}

		/// <summary>
		/// get the error code
		/// </summary>
		public int ApplicationErrorCode
		{
			get
			{
				return applicationErrorCode;
			}
		}

		/// <summary>
		/// error code where FACILITY_ITF is assumed
		/// </summary>
		public virtual Int32 ErrorCode
		{
			get
			{
				// Adds the code's low 16 bits to 0x80040000, so code 5 gives 0x80040005; the
				// ushort cast wraps a negative short, so -1 gives 0x8004FFFF.
				return unchecked((Int32)0x80040000) + (ushort)applicationErrorCode;
			}
		}

		/// <summary>
		/// Stored as given; ApplicationErrorCode widens it to int without the ushort wrapping that
		/// ErrorCode applies.
		/// </summary>
		private short applicationErrorCode;
	}
}
