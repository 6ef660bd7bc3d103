/*
 * Wraps an exception to derive a numeric error code and a short description of the failed target.
 * The constructor sets the code at once from the HTTP status of a WebException response when one
 * is present. Otherwise it uses the first standalone three-digit number found in the exception
 * message. A code of 600 means no number was found, 601 means the scan itself failed, and 408
 * marks a message carrying a known timeout text. ResponseUri and WriteHeaderToLog read the same
 * wrapped exception, which Dispose clears.
 */
using valvivex.interaction.logger;
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace valvivex.interaction
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    internal class WebExceptionInfo: IDisposable
    {
        public Exception inner { get;  private set; }
        public Exception Inner => inner;
        public int ErrorCode { get; set; } = 600;
        public string LastErrorMessage { get; set; } = string.Empty;
        public string ErrorMessage { get => inner.Message; }
        /// <summary>
        /// Returns the inner exception's full ToString text, stack trace included, or null when
        /// there is no inner exception.
        /// </summary>
        public string InnerMessage {
            get { if (inner.InnerException == null) return null;
                return inner.InnerException.ToString(); } 
        }

        public WebExceptionInfo(Exception exc)
        {
            inner = exc;
            TryGetErrorCodeByHttp();
        }

        public void Dispose()
        {
            inner = null;
        }

        /// <summary>
        /// Logs only when the wrapped exception is a WebException; other exceptions write nothing.
        /// </summary>
        public void WriteHeaderToLog()
        {
            if (webException()!=null) Logger.HttpResponse((HttpWebResponse)webException().Response);
        }
        /// <summary>
        /// Returns the response URI without its query string, so a URI ending in /items?id=5 yields
        /// one ending in /items. Without a response it falls back to the inner exception's message
        /// with a fixed connection-refused phrase removed, or else to the outer message, trimmed
        /// either way.
        /// </summary>
        public string ResponseUri()
        {
            string returnString = null;

            if (webException() != null && webException().Response!=null)
            {
                string errorResponseString = webException().Response?.ResponseUri.OriginalString;
                int lastIndex = errorResponseString.LastIndexOf("?");
                if (lastIndex > 0)
                {
                    errorResponseString = errorResponseString.Substring(0, lastIndex);    
                }
                returnString = errorResponseString;
            }

            if (returnString == null)
            {
                if (inner.InnerException != null)
                {
                    returnString = inner.InnerException.Message.Replace("Nemohlo být vytvořeno žádné připojení, protože cílový počítač je aktivně odmítl", "");
                }
                else
                {
                    returnString = inner.Message;
                }
            }
            return returnString.Trim();
        }
        private int TryGetErrorCodeByHttp()
        {
            if (webException() != null )
            {
                try
                {
                    // A response of another type makes the cast throw, which is caught and falls
                    // back to scanning the message.
                    HttpWebResponse response = (HttpWebResponse)webException().Response;

                    if (response != null)
                    {
                        ErrorCode = (int)response.StatusCode;
                    } else
                    {
                        ErrorCode = TryGetErrorCode();
                    }
                    response = null;
                }
                catch
                {
                    ErrorCode = TryGetErrorCode();
                }

            } else
            {
                try
                {
                    ErrorCode = TryGetErrorCode();
                }
                catch
                {
                    ErrorCode = 600;
                }
            }
            return ErrorCode;
        }

        private int TryGetErrorCode()
        {
            try
            {
                // Matches three digits not touching other digits, plus the neighbouring character;
                // for a message containing "error: (404) Not Found" the match is "(404)", the
                // brackets are stripped and 404 is taken, and the first match that parses wins.
                string regexString = @"([^\d]|^)\d{3}([^\d]|$)";
                RegexOptions options = RegexOptions.Multiline;

                foreach (Match m in Regex.Matches(inner.Message, regexString, options))
                {
                    int number;
                    if (int.TryParse(m.Value.Replace("(", "").Replace(")", ""), out number))
                    {
                        ErrorCode = number;
                        break;
                    }
                }
                //Platnost operace vypršela
                if (ErrorCode == 600 && inner.Message.Contains("Platnost operace vypršela."))
                {
                    // Applies only when no number was found, since 600 is the initial value.
                    ErrorCode = 408;
                }

            }
            catch
            {
                ErrorCode = 601;
            }

            return ErrorCode;
        }
        /// <summary>
        /// Returns null for any exception that is not a WebException, and also after Dispose clears
        /// the wrapped exception.
        /// </summary>
        private WebException webException()
        {
            if (inner is WebException)
            {
                return (WebException)inner;
            }
            return null;
        }


    }
}
