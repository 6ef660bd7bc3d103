/*
 * Extracts an HTTP status code and an endpoint description from an exception, mainly a
 * WebException. The constructor resolves ErrorCode once. A response's status code takes
 * precedence; otherwise the first standalone three-digit number in the message is used, with 408
 * for one fixed message text. 600 means no code was found and 601 means the message scan failed.
 * ResponseUri and WriteHeaderToLog read the same wrapped exception later, so they must be called
 * before Dispose clears it.
 */
using Galnobex.Tools.logger;
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace valvivex.HttpServiceException
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    internal class WebExceptionInfo: IDisposable
    {
        public Exception inner{ get; private set; }

        /// <summary>
        /// 600 marks that no code has been detected; TryGetErrorCode tests for this value before
        /// applying its timeout fallback.
        /// </summary>
        public int ErrorCode { get; set; } = 600;

        public String LastErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// Reads inner directly, so it throws after Dispose or when constructed with null.
        /// </summary>
        public String ErrorMessage { get => inner.Message;}

        public String InnerMessage {get => inner.InnerException?.ToString(); }

        public WebExceptionInfo(Exception exc)
        {
            inner = exc;
            // The return value is discarded; the result is stored in ErrorCode.
            TryGetErrorCodeByHttp();
        }

        public void Dispose()
        {
            inner = null;
        }

        /// <summary>
        /// Write last HttpWebResponse to log
        /// </summary>
        public void WriteHeaderToLog()
        {
            if (WebException() != null)
                Logger.HttpResponse((HttpWebResponse)WebException().Response);
        }

        /// <summary>
        /// Return web exception Uri
        /// </summary>
        /// <returns></returns>
        public string ResponseUri()
        {
            String result = null;
            // A WebException with no response skips straight to the message-based fallback.
            if (WebException() != null && WebException().Response != null)
                try
                {
                    if (WebException().Response?.ResponseUri != null)
                    {
                        result = WebException().Response?.ResponseUri?.OriginalString;
                        // cut parameters
                        int i = result.LastIndexOf("?");
                        if (i > 0)
                        {
                            result = result.Substring(0, i);
                        }
                    }
                }
                catch { }
            // if nothing from above
            if (result == null)
            {
                // Without a response URI the text comes from the messages; a fixed phrase is
                // removed from the inner message and the rest is kept.
                if (inner.InnerException != null)
                {
                    var txt = inner.InnerException.Message;
                    result = txt.Replace("Nemohlo být vytvořeno žádné připojení, protože cílový počítač je aktivně odmítl", "");
                }
                else
                {
                    result = inner.Message;
                }
            }
            if (result != null)
                result = result.Trim();
            return result;
        }

        /// <summary>
        /// HTTP error code detection
        /// </summary>
        /// <returns></returns>
        private int TryGetErrorCodeByHttp()
        {
            if (WebException() != null)
            {
                try
                {
                    HttpWebResponse webResponse = WebException().Response as HttpWebResponse;
                    if (webResponse != null)
                    {
                        // An actual response takes precedence; for example, a 404 response gives
                        // 404 without any message scan.
                        ErrorCode = (int)(webResponse.StatusCode);
                    }
                    else
                    {
                        // try to detect http error in the error message
                        ErrorCode = TryGetErrorCode();
                    }
                    webResponse = null;
                }
                catch
                {
                    // response not readable; detect from the error message
                    ErrorCode = TryGetErrorCode();
                }
            }
            else
            {
                try
                {
                    ErrorCode = TryGetErrorCode();
                }
                catch { ErrorCode = 600; }
            }
            return ErrorCode;
        }

        /// <summary>
        /// Try to detect a http code in the error message
        /// </summary>
        /// <returns></returns>
        private int TryGetErrorCode()
        {
            try
            {
                // Matches three digits not touching other digits, together with the neighbouring
                // character: in "error: (404) Not Found" the match is "(404)".
                var regex = @"([^\d]|^)\d{3}([^\d]|$)";
                foreach (Match match in Regex.Matches(inner.Message, regex, RegexOptions.Multiline))
                {
                    int i;
                    // Removing the parentheses gives "404"; surrounding spaces are accepted by
                    // TryParse, but a letter neighbour makes the parse fail and the loop moves on
                    // to the next match.
                    if (Int32.TryParse(match.Value.Replace("(", "").Replace(")", ""), out i))
                    {
                        ErrorCode = i;
                        break;
                    }
                }
                // Maps a fixed message text to 408, but only when no number was found in the
                // message.
                if (ErrorCode == 600 && inner.Message.Contains("Platnost operace vypršela."))
                {
                    ErrorCode = 408;
                }
            }
            catch
            {
                // For example, a null inner makes Regex.Matches throw, which gives 601.
                ErrorCode = 601;
            }
            return ErrorCode;
        }

        /// <summary>
        /// Return web exception; null for non web exceptions
        /// </summary>
        /// <returns></returns>
        private WebException WebException()
        {
            // Returns null when inner is not a WebException or is null; callers invoke this
            // repeatedly instead of caching the result.
            WebException webExe = inner as WebException;
            if (webExe != null)
                return webExe;
            return null;
        }
    }
}
