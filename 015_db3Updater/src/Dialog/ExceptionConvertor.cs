/*
 * Wraps exceptions as COMExceptions whose message lists the outer message and the inner
 * exceptions, and whose HRESULT comes from the first inner Win32Exception or
 * ApplicationErrNoException. ConvertToComException converts only application and Win32 errors,
 * while ConvertToComExceptionCallStack converts any exception and adds the stack trace.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace Dialog
{
	/// <summary>
	/// Summary description for ExceptionConvertor.
	/// </summary>
	public class ExceptionConvertor
	{
		public static Exception ConvertToComException( Exception e )
		{
			Exception ccEx;

			// ApplicationErrNoException also passes this test; any other exception type is
			// returned unchanged.
			if( e is System.ApplicationException ||
				e is Win32Exception )
			{
				Object errCode = null;
				StringBuilder description = new StringBuilder();
				description.AppendFormat( "{0}\n\n", e.Message );

				// Walks inner exceptions from outer to inner and stops after the first one that
				// supplies a code, so deeper inner exceptions are not listed; the outer
				// exception's own code is never used.
				for( Exception inner = e.InnerException;
					(inner != null) && (errCode == null);
					inner = inner.InnerException )
				{
					description.AppendFormat( "{0}: {1}\n",
						inner.GetType().Name,
						inner.Message );

					if( errCode == null )
					{
						if( inner is Win32Exception )
						{
							// Native error 5 gives 0x80070005; only the low 16 bits of the native
							// code are kept.
							errCode = unchecked((Int32)0x80070000) +
								(ushort)((Win32Exception)inner).NativeErrorCode;
						}

						else if( inner is ApplicationErrNoException )
						{
							errCode = ((ApplicationErrNoException)inner).ErrorCode;
						}
					}
				}


				if( errCode == null )
					errCode = unchecked((Int32)0x80004005);		// NOT SPECIFIED

				ccEx = new COMException( description.ToString(),
					(Int32)errCode );
			}
			else
			{
				ccEx = e;
			}

			return ccEx;
		}

		public static Exception ConvertToComExceptionCallStack( Exception e )
		{
			Object errCode = null;
			StringBuilder description = new StringBuilder();
			description.AppendFormat( "{0}\n\n", e.Message );


			for( Exception inner = e.InnerException;
				(inner != null) && (errCode == null);
				inner = inner.InnerException )
			{
				description.AppendFormat( "{0}: {1}\n",
					inner.GetType().Name,
					inner.Message );

				if( errCode == null )
				{
					if( inner is Win32Exception )
					{
						errCode = unchecked((Int32)0x80070000) +
							(ushort)((Win32Exception)inner).NativeErrorCode;
					}

					else if( inner is ApplicationErrNoException )
					{
						errCode = ((ApplicationErrNoException)inner).ErrorCode;
					}
				}
			}

			// Only the outer exception's stack trace is added, after the inner-exception lines.
			description.AppendFormat( "{0}\n\n", e.StackTrace );

			if( errCode == null )
				errCode = unchecked((Int32)0x80004005);		// NOT SPECIFIED

			return new COMException( description.ToString(),
				(Int32)errCode );
		}

	}
}
