/*
 * Maps an exception to a type name and a numeric error code for the gateway in ModulCore.
 * ExceptionType does the work and stores the code, and the ErrorCode getter reruns it on every
 * read, so the code always matches the exception currently held. A Win32Exception, given directly
 * or as the inner exception, is checked first; after that comes a chain of type tests in which the
 * first match wins. Dispose drops the exception, after which the result is "Exception" with -1001.
 */
using System;
using System.Net;
using System.Net.WebSockets;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;


namespace valvivex.eNeschopenka {
  /// <summary>
  /// Převodník na chybový typ (INSTANCE). Používá se interně ve gateway metodě ModulCore.
  /// </summary>
  [ComVisible(false)]
  [ClassInterface(ClassInterfaceType.None)]
  internal class ExceptionTypeConvert : IDisposable {

    /// <summary>
    /// Remains -1 for a WebException or an unlisted type, because those branches set no code.
    /// </summary>
    private int _errorCode = -1;
    /// <summary>
    /// Reading ErrorCode calls ExceptionType only for its effect on _errorCode and discards the
    /// returned name.
    /// </summary>
    public int ErrorCode { get { ExceptionType(); return _errorCode; } private set { _errorCode = value; } }

    private Exception exc { get; set; }

    public bool Disposing { get; private set; } = false;

    /// <summary>
    /// The exception is stored as given, and nothing is classified until ExceptionType or ErrorCode
    /// is read.
    /// </summary>
    public ExceptionTypeConvert(Exception exception) {
      this.exc = exception;
    }


    public void Dispose() {
      if(Disposing) {
        return;
      }
      Disposing = true;
      exc = null;
    }

    /// <summary>
    /// Převodník na textové typy
    /// Některý názvy jsou po konkrétních třídách z .NET, jiné jsou stylizované po Javě.
    /// </summary>
    public String ExceptionType() {
      // ret is replaced by the matching branch; only the null case and the final fallback leave or
      // override it differently.
      string ret = "Exception";
      // A null exception, whether passed to the constructor or left by Dispose, yields "Exception"
      // with code -1001.
      if(exc == null) {
        ErrorCode = -1001;
        return ret;
      } 
      // Only one level of InnerException is examined, and only for Win32Exception; every other
      // test looks at exc itself.
      var w32 = exc as System.ComponentModel.Win32Exception ?? exc.InnerException as System.ComponentModel.Win32Exception;
      if(w32 != null ) {
        // This branch returns early with the exception's own ErrorCode and its runtime type name,
        // so a class derived from Win32Exception reports its own name.
        ErrorCode = w32.ErrorCode;
        return w32.GetType()?.Name ?? "Win32Exception";
      } 
      // A CsszException keeps its own ErrorCode and is reported as "InternalException". The tests
      // use is, so a derived exception takes the first branch of any base class listed above its
      // own. For example, OperationCanceledException is placed before SystemException, from which
      // it derives, so it gets -1052 rather than -1017.
      var ic  = exc as CsszException;        if ( ic  != null) {  ret = "InternalException";                ErrorCode = ic.ErrorCode; }
      else if ( exc is System.Net.WebException ) {  ret = "WebException";
      } else if ( exc is System.ApplicationException ) {  ret = "ApplicationException";  ErrorCode = -1002; 
      } else if ( exc is System.ArgumentException && !(exc is System.ArgumentNullException) && !(exc is System.Globalization.CultureNotFoundException) && !(exc is System.ComponentModel.InvalidAsynchronousStateException) ) {  ret = "ArgumentException";  ErrorCode = -1003; 
      } else if ( exc is System.ArgumentNullException ) {  ret = "ArgumentNullException";  ErrorCode = -1004; 
      } else if ( exc is Newtonsoft.Json.JsonException && !(exc is Newtonsoft.Json.JsonSerializationException) && !(exc is Newtonsoft.Json.JsonWriterException) && !(exc is Newtonsoft.Json.Schema.JsonSchemaException) ) {  ret = "JsonException";  ErrorCode = -1005; 
      } else if ( exc is System.NullReferenceException ) {  ret = "NullReferenceException";  ErrorCode = -1006; 
      } else if ( exc is System.FormatException && !(exc is System.UriFormatException) ) {  ret = "FormatException";  ErrorCode = -1007; 
      } else if ( exc is System.Net.HttpListenerException ) {  ret = "HttpListenerException";  ErrorCode = -1008; 
      } else if ( exc is System.IndexOutOfRangeException ) {  ret = "IndexOutOfRangeException";  ErrorCode = -1009; 
      } else if ( exc is Newtonsoft.Json.JsonSerializationException ) {  ret = "JsonSerializationException";  ErrorCode = -1010; 
      } else if ( exc is Newtonsoft.Json.JsonWriterException ) {  ret = "JsonWriterException";  ErrorCode = -1011; 
      } else if ( exc is System.NotSupportedException ) {  ret = "NotSupportedException";  ErrorCode = -1012; 
      } else if ( exc is System.OutOfMemoryException ) {  ret = "OutOfMemoryException";  ErrorCode = -1014; 
      } else if ( exc is System.OverflowException ) {  ret = "OverflowException";  ErrorCode = -1015; 
      } else if ( exc is System.StackOverflowException ) {  ret = "StackOverflowException";  ErrorCode = -1016; 
      } else if ( exc is System.OperationCanceledException && !(exc is System.Threading.Tasks.TaskCanceledException) ) {  ret = "OperationCanceledException";   ErrorCode= -1052; 
      } else if ( exc is System.Threading.Tasks.TaskCanceledException ) {  ret = "TaskCanceledException";  ErrorCode = -1018; 
      } else if ( exc is System.TimeoutException ) {  ret = "TimeoutException";  ErrorCode = -1019; 
      } else if ( exc is System.UriFormatException ) {  ret = "UriFormatException";  ErrorCode = -1020; 
      } else if ( exc is System.Security.Authentication.AuthenticationException ) {  ret = "AuthenticationException";  ErrorCode = -1021; 
      } else if ( exc is System.Runtime.InteropServices.COMException ) {  ret = "COMException";  ErrorCode = -1022; 
      } else if ( exc is System.Configuration.ConfigurationErrorsException ) {  ret = "ConfigurationErrorsException";  ErrorCode = -1023; 
      } else if ( exc is System.Configuration.ConfigurationException ) {  ret = "ConfigurationException";  ErrorCode = -1024; 
      } else if ( exc is System.Data.ConstraintException ) {  ret = "ConstraintException";  ErrorCode = -1025; 
      } else if ( exc is System.Data.ReadOnlyException ) {  ret = "ReadOnlyException";  ErrorCode = -1026; 
      } else if ( exc is System.Globalization.CultureNotFoundException ) {  ret = "CultureNotFoundException";  ErrorCode = -1027; 
      } else if ( exc is System.IO.DirectoryNotFoundException ) {  ret = "DirectoryNotFoundException";  ErrorCode = -1028; 
      } else if ( exc is System.Xml.XmlException ) {  ret = "XmlException";  ErrorCode = -1029; 
      } else if ( exc is System.Xml.XPath.XPathException ) {  ret = "XPathException";  ErrorCode = -1030; 
      } else if ( exc is System.Xml.Xsl.XsltException ) {  ret = "XsltException";  ErrorCode = -1031; 
      } else if ( exc is System.Xml.Schema.XmlSchemaException && !(exc is System.Xml.Schema.XmlSchemaInferenceException) ) {  ret = "XmlSchemaException";  ErrorCode = -1032; 
      } else if ( exc is System.Security.XmlSyntaxException ) {  ret = "XmlSyntaxException";  ErrorCode = -1033; 
      } else if ( exc is System.Xml.Schema.XmlSchemaInferenceException ) {  ret = "XmlSchemaInferenceException";  ErrorCode = -1034; 
      } else if ( exc is System.Runtime.Serialization.SerializationException ) {  ret = "SerializationException";  ErrorCode = -1035; 
      } else if ( exc is System.IO.IOException && !(exc is System.IO.FileLoadException) && !(exc is System.IO.FileNotFoundException) && !(exc is System.IO.EndOfStreamException) ) {  ret = "IOException";  ErrorCode = -1036; 
      } else if ( exc is System.IO.FileLoadException ) {  ret = "FileLoadException";  ErrorCode = -1037; 
      } else if ( exc is System.IO.FileNotFoundException ) {  ret = "FileNotFoundException";  ErrorCode = -1038; 
      } else if ( exc is System.BadImageFormatException ) {  ret = "BadImageFormatException";  ErrorCode = -1039; 
      } else if ( exc is System.IO.EndOfStreamException ) {  ret = "EndOfStreamException";  ErrorCode = -1040; 
      } else if ( exc is System.RankException ) {  ret = "RankException";  ErrorCode = -1041; 
      } else if ( exc is System.Net.ProtocolViolationException ) {  ret = "ProtocolViolationException";  ErrorCode = -1042; 
      } else if ( exc is System.Net.Sockets.SocketException ) {  ret = "SocketException";  ErrorCode = -1043; 
      } else if ( exc is System.Net.WebSockets.WebSocketException ) {  ret = "WebSocketException";  ErrorCode = -1044; 
      } else if ( exc is System.Resources.MissingManifestResourceException ) {  ret = "MissingManifestResourceException";  ErrorCode = -1045;
      } else if ( exc is Newtonsoft.Json.Schema.JsonSchemaException ) {  ret = "JsonSchemaException"; ErrorCode = -1046;
      } else if ( exc is Newtonsoft.Json.JsonWriterException ) {  ret = "JsonWriterException";  ErrorCode = -1047;
      } else if ( exc is System.ArrayTypeMismatchException ) {  ret = "ArrayTypeMismatchException";  ErrorCode = -1048;
      } else if ( exc is System.InvalidOperationException ) {  ret = "InvalidOperationException";  ErrorCode = -1049;
      } else if ( exc is System.InvalidProgramException ) {  ret = "InvalidProgramException";  ErrorCode = -1050;
      } else if ( exc is System.ComponentModel.InvalidAsynchronousStateException ) {  ret = "InvalidAsynchronousStateException";  ErrorCode = -1051;
      } else if ( exc is System.SystemException ) {  ret = "SystemException";  ErrorCode = -1017; 
      } else {  ret = exc.GetType().ToString(); }

      // A type that matches no branch returns its full type name, namespace included, and leaves
      // the code unchanged. For example, a plain System.Exception returns "System.Exception" and
      // ErrorCode stays -1.
      return ret;
    }


  }
}
