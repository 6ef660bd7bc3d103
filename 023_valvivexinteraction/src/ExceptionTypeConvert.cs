/*
 * Classifies an exception into a type name and a negative numeric code. ExceptionType walks a
 * chain of type tests in a fixed order, returns the name of the first type the exception is an
 * instance of, and stores the matching code. The ErrorCode getter runs that same classification on
 * every read before returning the stored value. Dispose drops the exception, after which every
 * call reports "Exception" and -1.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;

namespace valvivex.interaction
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    internal class ExceptionTypeConvert : IDisposable
    {

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public int ErrorCode { get { ExceptionType(); return _errorCode; } private set { _errorCode = value; } }

        /// <summary>
        /// Set by the constructor and cleared only by Dispose.
        /// </summary>
        private System.Exception exc { get; set; }
        /// <summary>
        /// Backing value for ErrorCode. -1 means no code was assigned, and it is also what a null
        /// exception yields.
        /// </summary>
        int _errorCode = -1;

        /// <summary>
        /// A null argument is allowed and classifies as "Exception" with code -1.
        /// </summary>
        public ExceptionTypeConvert(System.Exception exception)
        {
            exc = exception;
        }

        /// <summary>
        /// Zistenie typu výnimky
        /// </summary>
        public string ExceptionType()
        {
            // Returned unchanged only when exc is null; every other path overwrites it.
            string ret = "Exception";
            // The tests use is and the first match wins, so the order of the branches decides
            // which name and code a derived type receives.
            if (exc == null)
            {
                // Resetting the code here makes a disposed instance report -1 even if a code was
                // stored earlier.
                this.ErrorCode = -1;
                return ret;
            }
            else if (exc is WebException)
            {
                // No code is set here, so a WebException leaves ErrorCode at its previous value,
                // which is -1 on a new instance.
                ret = "WebException";
            }
            else if (exc is ApplicationException)
            {
                // ApplicationException is the first type that assigns a code, so any exception
                // derived from it gets -2.
                ret = "ApplicationException";
                this.ErrorCode = -2;
            }
            else if (exc is ArgumentException && !(exc is ArgumentNullException) && !(exc is CultureNotFoundException) && !(exc is InvalidAsynchronousStateException))
            {
                ret = "ArgumentException";
                // ArgumentOutOfRangeException, which derives from ArgumentException, also returns
                // this name and -3.
                this.ErrorCode = -3;
            }
            else if (exc is ArgumentNullException)
            {
                ret = "ArgumentNullException";
                this.ErrorCode = -4;
            }
            else if (exc is JsonException && !(exc is JsonSerializationException) && !(exc is JsonWriterException) && !(exc is JsonSchemaException))
            {
                ret = "JsonException";
                // A JsonReaderException, which derives from Newtonsoft's JsonException, also
                // returns "JsonException" and -5.
                this.ErrorCode = -5;
            }
            else if (exc is NullReferenceException)
            {
                ret = "NullReferenceException";
                this.ErrorCode = -6;
            }
            else if (exc is FormatException && !(exc is UriFormatException))
            {
                ret = "FormatException";
                this.ErrorCode = -7;
            }
            else if (exc is HttpListenerException)
            {
                ret = "HttpListenerException";
                // Tested ahead of the SystemException branch, so it keeps its own code -8.
                this.ErrorCode = -8;
            }
            else if (exc is IndexOutOfRangeException)
            {
                ret = "IndexOutOfRangeException";
                this.ErrorCode = -9;
            }
            else if (exc is JsonSerializationException)
            {
                ret = "JsonSerializationException";
                this.ErrorCode = -10;
            }
            else if (exc is JsonWriterException)
            {
                ret = "JsonWriterException";
                this.ErrorCode = -11;
            }
            else if (exc is NotSupportedException)
            {
                ret = "NotSupportedException";
                this.ErrorCode = -12;
            }
            else if (exc is OutOfMemoryException)
            {
                // OutOfMemoryException is tested before the SystemException catch-all below, so it
                // keeps -14.
                ret = "OutOfMemoryException";
                this.ErrorCode = -14;
            }
            else if (exc is OverflowException)
            {
                ret = "OverflowException";
                this.ErrorCode = -15;
            }
            else if (exc is StackOverflowException)
            {
                ret = "StackOverflowException";
                this.ErrorCode = -16;
            }
            else if (exc is OperationCanceledException && !(exc is TaskCanceledException))
            {
                ret = "OperationCanceledException";
                // OperationCanceledException derives from SystemException and is tested first, so
                // it receives -52 instead of -17.
                this.ErrorCode = -52;
            }
            else if (exc is TaskCanceledException)
            {
                ret = "TaskCanceledException";
                this.ErrorCode = -18;
            }
            else if (exc is TimeoutException)
            {
                ret = "TimeoutException";
                this.ErrorCode = -19;
            }
            else if (exc is UriFormatException)
            {
                ret = "UriFormatException";
                this.ErrorCode = -20;
            }
            else if (exc is AuthenticationException)
            {
                ret = "AuthenticationException";
                this.ErrorCode = -21;
            }
            else if (exc is COMException)
            {
                ret = "COMException";
                this.ErrorCode = -22;
            }
            else if (exc is ConfigurationErrorsException)
            {
                ret = "ConfigurationErrorsException";
                this.ErrorCode = -23;
            }
            else if (exc is ConfigurationException)
            {
                ret = "ConfigurationException";
                this.ErrorCode = -24;
            }
            else if (exc is ConstraintException)
            {
                ret = "ConstraintException";
                this.ErrorCode = -25;
            }
            else if (exc is ReadOnlyException)
            {
                ret = "ReadOnlyException";
                this.ErrorCode = -26;
            }
            else if (exc is CultureNotFoundException)
            {
                ret = "CultureNotFoundException";
                this.ErrorCode = -27;
            }
            else if (exc is DirectoryNotFoundException)
            {
                ret = "DirectoryNotFoundException";
                this.ErrorCode = -28;
            }
            else if (exc is XmlException)
            {
                ret = "XmlException";
                this.ErrorCode = -29;
            }
            else if (exc is XPathException)
            {
                ret = "XPathException";
                this.ErrorCode = -30;
            }
            else if (exc is XsltException)
            {
                ret = "XsltException";
                this.ErrorCode = -31;
            }
            else if (exc is XmlSchemaException && !(exc is XmlSchemaInferenceException))
            {
                ret = "XmlSchemaException";
                this.ErrorCode = -32;
            }
            else if (exc is XmlSyntaxException)
            {
                ret = "XmlSyntaxException";
                this.ErrorCode = -33;
            }
            else if (exc is XmlSchemaInferenceException)
            {
                ret = "XmlSchemaInferenceException";
                this.ErrorCode = -34;
            }
            else if (exc is SerializationException)
            {
                ret = "SerializationException";
                this.ErrorCode = -35;
            }
            else if (exc is IOException && !(exc is FileLoadException) && !(exc is FileNotFoundException) && !(exc is EndOfStreamException))
            {
                ret = "IOException";
                this.ErrorCode = -36;
            }
            else if (exc is FileLoadException)
            {
                ret = "FileLoadException";
                this.ErrorCode = -37;
            }
            else if (exc is FileNotFoundException)
            {
                ret = "FileNotFoundException";
                this.ErrorCode = -38;
            }
            else if (exc is BadImageFormatException)
            {
                ret = "BadImageFormatException";
                this.ErrorCode = -39;
            }
            else if (exc is EndOfStreamException)
            {
                ret = "EndOfStreamException";
                this.ErrorCode = -40;
            }
            else if (exc is RankException)
            {
                ret = "RankException";
                this.ErrorCode = -41;
            }
            else if (exc is ProtocolViolationException)
            {
                ret = "ProtocolViolationException";
                this.ErrorCode = -42;
            }
            else if (exc is SocketException)
            {
                ret = "SocketException";
                this.ErrorCode = -43;
            }
            else if (exc is WebSocketException)
            {
                ret = "WebSocketException";
                this.ErrorCode = -44;
            }
            else if (exc is MissingManifestResourceException)
            {
                ret = "MissingManifestResourceException";
                this.ErrorCode = -45;
            }
            else if (exc is JsonSchemaException)
            {
                ret = "JsonSchemaException";
                this.ErrorCode = -46;
            }
            else if (exc is JsonWriterException)
            {
                ret = "JsonWriterException";
                this.ErrorCode = -47;
            }
            else if (exc is ArrayTypeMismatchException)
            {
                ret = "ArrayTypeMismatchException";
                this.ErrorCode = -48;
            }
            else if (exc is InvalidOperationException)
            {
                ret = "InvalidOperationException";
                this.ErrorCode = -49;
            }
            else if (exc is InvalidProgramException)
            {
                ret = "InvalidProgramException";
                this.ErrorCode = -50;
            }
            else if (exc is InvalidAsynchronousStateException)
            {
                ret = "InvalidAsynchronousStateException";
                this.ErrorCode = -51;
            }
            else if (exc is SystemException)
            {
                ret = "SystemException";
                // Every SystemException not matched above ends here. For example, an
                // InvalidCastException returns "SystemException" with -17.
                this.ErrorCode = -17;
            }
            else
            {
                // Types outside every listed branch, such as a custom class derived directly from
                // Exception, return their full type name and leave ErrorCode unchanged.
                ret = exc.GetType().ToString();
            }
            return ret;
        }

        #region IDisposable

        public void Dispose()
        {
            // After this, ExceptionType and ErrorCode treat the instance as holding no exception
            // and report "Exception" and -1.
            exc = null;
        }


        #endregion
    }
}
