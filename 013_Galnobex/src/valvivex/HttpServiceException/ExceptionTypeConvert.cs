/*
 * Maps an exception to a type name and a negative error code by testing it against a fixed list of
 * exception types in order. ExceptionType returns the name and stores the code. The ErrorCode
 * getter reruns that classification before answering, so the code always matches the current
 * exception. Only the first matching branch counts, and an unlisted type is reported by its full
 * type name with the code unchanged.
 */
using System;
using System.Xml;
using System.Security.Authentication;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Resources;
using System.Threading.Tasks;
using System.Globalization;
using System.Configuration;


using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Schema;

using valvivex.HttpService;
using System.IO;

namespace valvivex.HttpServiceException
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    internal class ExceptionTypeConvert : IDisposable
    {

        /// <summary>
        /// The only input to the classification; Dispose clears it.
        /// </summary>
        private Exception exc { get; set; }

        public int ErrorCode {
            get
            {
                ExceptionType();
                // The whole type test repeats on each read; while exc is unchanged, every read
                // gives the same value, and callers need not call ExceptionType first.
                return this._errorCode;
            }
            private set {
                this._errorCode = value;
            }
        }

        /// <summary>
        /// -1 is kept for a null exception, a WebException and any unlisted type, since those paths
        /// assign no other code.
        /// </summary>
        private int _errorCode = -1;

        /// <summary>
        /// Null is accepted and classified as the generic "Exception".
        /// </summary>
        public ExceptionTypeConvert(Exception exception)
        {
            this.exc = exception; 
        }
        
        /// <summary>
        /// Each branch uses "is", so an exception also matches a branch for any of its base types;
        /// a derived type must be tested before its base to get its own code.
        /// </summary>
        public string ExceptionType()
        {
            string eKey = "Exception";
            // A null exception, including after Dispose, gives "Exception" with code -1.
            if (this.exc == null) {
                ErrorCode = -1;
                return eKey;
            }
            if (this.exc is WebException)
            {
                // WebException is named but assigns no code, so ErrorCode stays -1.
                eKey = "WebException";
            }
            else if (this.exc is System.ApplicationException)
            {
                eKey = "ApplicationException";
                ErrorCode = -2;
            }
            else if (this.exc is System.ArgumentException && !(this.exc is System.ArgumentNullException) && !(this.exc is System.Globalization.CultureNotFoundException) && !(this.exc is System.ComponentModel.InvalidAsynchronousStateException))
            {
                // Derived types such as ArgumentOutOfRangeException also land here and get -3.
                eKey = "ArgumentException";
                ErrorCode = -3;
            }
            else if (this.exc is System.ArgumentNullException)
            {
                eKey = "ArgumentNullException";
                ErrorCode = -4;
            }
            else if (this.exc is JsonException && !(this.exc is JsonSerializationException) && !(this.exc is JsonWriterException) && !(this.exc is JsonSchemaException))
            {
                eKey = "JsonException";
                ErrorCode = -5;
            }
            else if (this.exc is System.NullReferenceException)
            {
                eKey = "NullReferenceException";
                ErrorCode = -6;
            }
            else if (this.exc is FormatException && !(this.exc is UriFormatException))
            {
                eKey = "FormatException";
                ErrorCode = -7;
            }
            else if (this.exc is System.Net.HttpListenerException)
            {
                eKey = "HttpListenerException";
                ErrorCode = -8;
            }
            else if (this.exc is System.IndexOutOfRangeException)
            {
                eKey = "IndexOutOfRangeException";
                ErrorCode = -9;
            }
            else if (this.exc is JsonSerializationException)
            {
                eKey = "JsonSerializationException";
                ErrorCode = -10;
            }
            else if (this.exc is JsonWriterException)
            {
                eKey = "JsonWriterException";
                ErrorCode = -11;
            }
            else if (this.exc is System.NotSupportedException)
            {
                eKey = "NotSupportedException";
                ErrorCode = -12;
            }
            else if (this.exc is System.OutOfMemoryException)
            {
                eKey = "OutOfMemoryException";
                ErrorCode = -14;
            }
            else if (this.exc is OverflowException)
            {
                eKey = "OverflowException";
                ErrorCode = -15;
            }
            else if (this.exc is StackOverflowException)
            {
                eKey = "StackOverflowException";
                ErrorCode = -16;
            }
            else if (this.exc is OperationCanceledException && !(this.exc is System.Threading.Tasks.TaskCanceledException))
            {
                // Tested before SystemException, from which it derives, so an
                // OperationCanceledException gets -52 rather than the generic -17.
                eKey = "OperationCanceledException";
                ErrorCode = -52;
            }
            else if (this.exc is System.Threading.Tasks.TaskCanceledException)
            {
                eKey = "TaskCanceledException";
                ErrorCode = -18;
            }
            else if (this.exc is TimeoutException)
            {
                eKey = "TimeoutException";
                ErrorCode = -19;
            }
            else if (this.exc is UriFormatException)
            {
                eKey = "UriFormatException";
                ErrorCode = -20;
            }
            else if (this.exc is AuthenticationException)
            {
                eKey = "AuthenticationException";
                ErrorCode = -21;
            }
            else if (this.exc is System.Runtime.InteropServices.COMException)
            {
                eKey = "COMException";
                ErrorCode = -22;
            }
            else if (this.exc is System.Configuration.ConfigurationErrorsException)
            {
                eKey = "ConfigurationErrorsException";
                ErrorCode = -23;
            }
            else if (this.exc is System.Configuration.ConfigurationException)
            {
                eKey = "ConfigurationException";
                ErrorCode = -24;
            }
            else if (this.exc is System.Data.ConstraintException)
            {
                eKey = "ConstraintException";
                ErrorCode = -25;
            }
            else if (this.exc is System.Data.ReadOnlyException)
            {
                eKey = "ReadOnlyException";
                ErrorCode = -26;
            }
            else if (this.exc is System.Globalization.CultureNotFoundException)
            {
                eKey = "CultureNotFoundException";
                ErrorCode = -27;
            }
            else if (this.exc is System.IO.DirectoryNotFoundException)
            {
                eKey = "DirectoryNotFoundException";
                ErrorCode = -28;
            }
            else if (this.exc is System.Xml.XmlException)
            {
                eKey = "XmlException";
                ErrorCode = -29;
            }
            else if (this.exc is System.Xml.XPath.XPathException)
            {
                eKey = "XPathException";
                ErrorCode = -30;
            }
            else if (this.exc is System.Xml.Xsl.XsltException)
            {
                eKey = "XsltException";
                ErrorCode = -31;
            }
            else if (this.exc is System.Xml.Schema.XmlSchemaException && !(this.exc is System.Xml.Schema.XmlSchemaInferenceException))
            {
                eKey = "XmlSchemaException";
                ErrorCode = -32;
            }
            else if (this.exc is System.Security.XmlSyntaxException)
            {
                eKey = "XmlSyntaxException";
                ErrorCode = -33;
            }
            else if (this.exc is System.Xml.Schema.XmlSchemaInferenceException)
            {
                eKey = "XmlSchemaInferenceException";
                ErrorCode = -34;
            }
            else if (this.exc is System.Runtime.Serialization.SerializationException)
            {
                eKey = "SerializationException";
                ErrorCode = -35;
            }
            else if (this.exc is System.IO.IOException && !(this.exc is System.IO.FileLoadException) && !(this.exc is System.IO.FileNotFoundException) && !(this.exc is System.IO.EndOfStreamException))
            {
                eKey = "IOException";
                ErrorCode = -36;
            }
            else if (this.exc is System.IO.FileLoadException)
            {
                eKey = "FileLoadException";
                ErrorCode = -37;
            }
            else if (this.exc is System.IO.FileNotFoundException)
            {
                eKey = "FileNotFoundException";
                ErrorCode = -38;
            }
            else if (this.exc is System.BadImageFormatException)
            {
                eKey = "BadImageFormatException";
                ErrorCode = -39;
            }
            else if (this.exc is System.IO.EndOfStreamException)
            {
                eKey = "EndOfStreamException";
                ErrorCode = -40;
            }
            else if (this.exc is System.RankException)
            {
                eKey = "RankException";
                ErrorCode = -41;
            }
            else if (this.exc is System.Net.ProtocolViolationException)
            {
                eKey = "ProtocolViolationException";
                ErrorCode = -42;
            }
            else if (this.exc is System.Net.Sockets.SocketException)
            {
                eKey = "SocketException";
                ErrorCode = -43;
            }
            else if (this.exc is System.Net.WebSockets.WebSocketException)
            {
                eKey = "WebSocketException";
                ErrorCode = -44;
            }
            else if (this.exc is System.Resources.MissingManifestResourceException)
            {
                eKey = "MissingManifestResourceException";
                ErrorCode = -45;
            }
            else if (this.exc is JsonSchemaException)
            {
                eKey = "JsonSchemaException";
                ErrorCode = -46;
            }
            else if (this.exc is JsonWriterException)
            {
                eKey = "JsonWriterException";
                ErrorCode = -47;
            }
            else if (this.exc is System.ArrayTypeMismatchException)
            {
                eKey = "ArrayTypeMismatchException";
                ErrorCode = -48;
            }
            else if (this.exc is System.InvalidOperationException)
            {
                eKey = "InvalidOperationException";
                ErrorCode = -49;
            }
            else if (this.exc is System.InvalidProgramException)
            {
                eKey = "InvalidProgramException";
                ErrorCode = -50;
            }
            else if (this.exc is System.ComponentModel.InvalidAsynchronousStateException)
            {
                eKey = "InvalidAsynchronousStateException";
                ErrorCode = -51;
            }
            else if (this.exc is System.SystemException)
            {
                eKey = "SystemException";
                // Catches every SystemException-derived type not matched above; for example, a
                // KeyNotFoundException gives "SystemException" with -17.
                ErrorCode = -17;
            }
            else
            {
                // Full type name including its namespace; a plain Exception, for example, gives
                // "System.Exception" with code -1.
                eKey = this.exc.GetType().ToString();
            }
            // Only the name is returned; reading ErrorCode afterwards classifies again and gives
            // the matching code.
            return eKey;
        }

        /// <summary>
        /// After this call, ExceptionType returns "Exception" and ErrorCode returns -1.
        /// </summary>
        public void Dispose()
        {
            this.exc = null;
        }

    }

}
