/*
 * Maps an exception to a negative numeric error code and reports its full runtime type name.
 * ExceptionType walks an ordered chain of type tests, stores the code of the first match through
 * the private ErrorCode setter and returns the type name. The ErrorCode getter reruns that chain
 * before answering, so callers can read the code without calling ExceptionType first. Because the
 * first match wins, several tests exclude subclasses so that those reach their own, later codes.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace raldezo.Tokeny
{
    /// <summary>
    /// The class is hidden from COM, and ClassInterfaceType.None means no class interface is
    /// generated for COM clients.
    /// </summary>
    [ComVisible(false)]
    [Guid("2D108949-BFF0-4D52-9D1C-F0439A416DA4")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class ExceptionTypeConvert : IDisposable
    {
        #region Vlastnosti
        /// <summary>
        /// Starts at -1, which ErrorCode returns when the exception matches none of the tests, for
        /// example a plain Exception or a custom type derived from neither ApplicationException nor
        /// SystemException.
        /// </summary>
        private int _errorCode = -1;
        /// <summary>
        /// Each read evaluates the whole chain again. The setter is private, so only ExceptionType
        /// writes the value.
        /// </summary>
        public int ErrorCode { get { ExceptionType(); return _errorCode; } private set { _errorCode = value; } }
        private Exception exc { get; set; }
        #endregion

        public ExceptionTypeConvert(Exception exception)
        {
            exc = exception;
        }

        #region Datove metody
        /// <summary>
        /// Tests run top to bottom and stop at the first match. Example: a FileNotFoundException
        /// fails the ApplicationException and ArgumentException tests, is excluded from the
        /// IOException test and gets -38. The returned string is then
        /// "System.IO.FileNotFoundException".
        /// </summary>
        public String ExceptionType()
        {
            if (exc is ApplicationException)
            {
                ErrorCode = -2;
            }
            else if (exc is ArgumentException && !(exc is ArgumentNullException) && !(exc is System.Globalization.CultureNotFoundException) && !(exc is System.ComponentModel.InvalidAsynchronousStateException))
            {
                // ArgumentNullException, CultureNotFoundException and
                // InvalidAsynchronousStateException derive from ArgumentException, so they are
                // excluded here and reach -4, -27 and -51 further down.
                ErrorCode = -3;
            }
            else if (exc is ArgumentNullException)
            {
                ErrorCode = -4;
            }
            else if (exc is JsonException && !(exc is JsonSerializationException) && !(exc is JsonWriterException) && !(exc is Newtonsoft.Json.Schema.JsonSchemaException))
            {
                // JsonSerializationException, JsonWriterException and JsonSchemaException derive
                // from JsonException and are excluded so they get their own codes below. Other
                // JsonException types, such as reader errors, land here.
                ErrorCode = -5;
            }
            else if (exc is NullReferenceException)
            {
                ErrorCode = -6;
            }
            else if (exc is FormatException && !(exc is UriFormatException))
            {
                // UriFormatException derives from FormatException and is excluded here so it
                // reaches -20.
                ErrorCode = -7;
            }
            else if (exc is System.Net.HttpListenerException)
            {
                ErrorCode = -8;
            }
            else if (exc is IndexOutOfRangeException)
            {
                ErrorCode = -9;
            }
            else if (exc is JsonSerializationException)
            {
                ErrorCode = -10;
            }
            else if (exc is JsonWriterException)
            {
                ErrorCode = -11;
            }
            else if (exc is NotSupportedException)
            {
                ErrorCode = -12;
            }
            else if (exc is ObjectDisposedException)
            {
                // ObjectDisposedException derives from InvalidOperationException, and testing it
                // here keeps it out of -49.
                ErrorCode = -13;
            }
            else if (exc is OutOfMemoryException)
            {
                ErrorCode = -14;
            }
            else if (exc is OverflowException)
            {
                ErrorCode = -15;
            }
            else if (exc is StackOverflowException)
            {
                ErrorCode = -16;
            }
            else if (exc is TaskCanceledException)
            {
                ErrorCode = -18;
            }
            else if (exc is TimeoutException)
            {
                ErrorCode = -19;
            }
            else if (exc is UriFormatException)
            {
                ErrorCode = -20;
            }
            else if (exc is System.Security.Authentication.AuthenticationException)
            {
                ErrorCode = -21;
            }
            else if (exc is System.Runtime.InteropServices.COMException)
            {
                ErrorCode = -22;
            }
            else if (exc is System.Configuration.ConfigurationErrorsException)
            {
                // ConfigurationErrorsException derives from ConfigurationException, so it is
                // tested first to keep its own code.
                ErrorCode = -23;
            }
            else if (exc is System.Configuration.ConfigurationException)
            {
                ErrorCode = -24;
            }
            else if (exc is ConstraintException)
            {
                ErrorCode = -25;
            }
            else if (exc is ReadOnlyException)
            {
                ErrorCode = -26;
            }
            else if (exc is System.Globalization.CultureNotFoundException)
            {
                ErrorCode = -27;
            }
            else if (exc is System.IO.DirectoryNotFoundException)
            {
                // DirectoryNotFoundException is an IOException and matches here before the general
                // IOException test would give -36.
                ErrorCode = -28;
            }
            else if (exc is XmlException)
            {
                ErrorCode = -29;
            }
            else if (exc is XPathException)
            {
                ErrorCode = -30;
            }
            else if (exc is XsltException)
            {
                ErrorCode = -31;
            }
            else if (exc is XmlSchemaException && !(exc is XmlSchemaInferenceException))
            {
                // XmlSchemaInferenceException derives from XmlSchemaException and is excluded so
                // it reaches -34.
                ErrorCode = -32;
            }
            else if (exc is System.Security.XmlSyntaxException)
            {
                ErrorCode = -33;
            }
            else if (exc is XmlSchemaInferenceException)
            {
                ErrorCode = -34;
            }
            else if (exc is System.Runtime.Serialization.SerializationException)
            {
                ErrorCode = -35;
            }
            else if (exc is System.IO.IOException && !(exc is System.IO.FileLoadException) && !(exc is System.IO.FileNotFoundException) && !(exc is System.IO.EndOfStreamException))
            {
                // FileLoadException, FileNotFoundException and EndOfStreamException are
                // IOExceptions excluded here so they get -37, -38 and -40.
                ErrorCode = -36;
            }
            else if (exc is System.IO.FileLoadException)
            {
                ErrorCode = -37;
            }
            else if (exc is System.IO.FileNotFoundException)
            {
                ErrorCode = -38;
            }
            else if (exc is BadImageFormatException)
            {
                ErrorCode = -39;
            }
            else if (exc is System.IO.EndOfStreamException)
            {
                ErrorCode = -40;
            }
            else if (exc is RankException)
            {
                ErrorCode = -41;
            }
            else if (exc is System.Net.ProtocolViolationException)
            {
                ErrorCode = -42;
            }
            else if (exc is System.Net.Sockets.SocketException)
            {
                ErrorCode = -43;
            }
            else if (exc is System.Resources.MissingManifestResourceException)
            {
                ErrorCode = -45;
            }
            else if (exc is Newtonsoft.Json.Schema.JsonSchemaException)
            {
                ErrorCode = -46;
            }
            else if (exc is JsonWriterException)
            {
                ErrorCode = -47;
            }
            else if (exc is ArrayTypeMismatchException)
            {
                ErrorCode = -48;
            }
            else if (exc is InvalidOperationException)
            {
                ErrorCode = -49;
            }
            else if (exc is InvalidProgramException)
            {
                ErrorCode = -50;
            }
            else if (exc is System.ComponentModel.InvalidAsynchronousStateException)
            {
                ErrorCode = -51;
            }
            else if (exc is SystemException)
            {
                // This catches any remaining SystemException, so it has to stay after every
                // specific system type above it.
                ErrorCode = -17;
            }
            // Returns the namespace-qualified type name whatever code was chosen. After Dispose,
            // exc is null, every test fails and this call throws NullReferenceException, and so
            // does the ErrorCode getter.
            return exc.GetType().ToString();
        }

        public void Dispose()
        {
            // Only drops the reference to the wrapped exception.
            exc = null;
        } 
        #endregion
        
    }
}
