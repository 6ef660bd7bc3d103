/*
 * Wraps an exception and derives a numeric error code for it. The code is the HTTP status of a
 * WebException response when one exists; otherwise the message is searched for a three-digit
 * number. Loguj reads the AisType of the static NccFaktory.Core to decide whether a failure is
 * reported and wrapped in an NccException or handed back unchanged. ToXml renders the wrapped
 * exception as a result document, which NccFaktory returns in place of normal output.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using valvivex.lib;
using raldezo.Tokeny;
using Newtonsoft.Json;

namespace raldezo.NCC
{
    [ComVisible(false)]
    internal class NccException : Exception
    {
        public int ErrorCode { get; private set; }
        private Exception inner;

        public NccException(Exception e)
        {
            inner = e;

            // ErrorCode is computed once, here at construction.
            TryGetErrorCodeByHttp();
        }

        public static Exception Loguj(Exception e, string ident, StackTrace stackTrace)
        {
            // This reads the static NccFaktory.Core, so a NccFaktory must have set it first.
            // Outside DENTIST the error is reported and wrapped, so callers can catch
            // NccException. For DENTIST it is only traced, and the original exception is returned
            // for the caller to throw.
            if (NccFaktory.Core.AisType != "DENTIST")
            {
                ValvivexContainer.FailException(e, $"{ident}: '{e.Message}'", stackTrace);
                return new NccException(e);
            }
            Trace.WriteLine($"[NccFaktory]|*{ident}|{DateTime.Now:o}|{e.Message}|");
            return e;
        }

        /// <summary>
        /// Vrati vnitrni vyjimku  v XML
        /// <result>
        ///  <exception>Bad Request+TypeOfException</exception>
        ///  <errorCode>400</errorCode>
        ///  <errorMessage>The remote server returned an error: (400) Bad Request.</errorMessage>
        ///</result>
        /// </summary>
        public XmlDocument ToXml()
        {
            var doc = new XDocument(new XElement("result"));
            doc.Root.Add(new XElement("exception", this.ExceptionType()));
            doc.Root.Add(new XElement("errorCode", this.ErrorCode.ToString()));
            doc.Root.Add(new XElement("errorMessage", this.inner.Message));
            // The inner exception's own InnerException is added as text only when present.
            if (this.inner.InnerException != null)
            {
                doc.Root.Add(new XElement("errorInnerText", this.inner.InnerException));
            }
            return DocumentBuilder.ToXmlDocument(doc);
        }

        private void TryGetErrorCodeByHttp()
        {
            // A WebException with a response gives its HTTP status directly. If it has no
            // response, or reading the response fails, the message is searched instead. Any other
            // exception is searched too, with 600 as the last fallback.
            if (ToWebException() != null)
            {
                try
                {
                    var response = (HttpWebResponse)ToWebException().Response;
                    if (response != null)
                    {
                        ErrorCode = (int)response.StatusCode;
                    }
                    else
                    {
                        ErrorCode = TryGetErrorCode();
                    }

                    response = null;
                }
                catch (Exception)
                {
                    ErrorCode = TryGetErrorCode();
                }
            }
            else
            {
                try
                {
                    ErrorCode = TryGetErrorCode();

                }
                catch (Exception)
                {
                    ErrorCode = 600;
                }
            }
        }

        /// <summary>
        /// Pokusi se ziskat trimistny chybovy kod z textu vnitrni vyjimky
        /// </summary>
        private int TryGetErrorCode()
        {
            // Matches three digits that do not touch other digits, together with one neighbouring
            // char. "The remote server returned an error: (400) Bad Request." matches "(400)", and
            // removing the parentheses lets TryParse give 400. A match with another neighbour,
            // such as a colon, fails to parse and the next match is tried. If none parses,
            // ErrorCode keeps its value.
            const string pattern = @"([^\d]|^)\d{3}([^\d]|$)";
            const RegexOptions options = RegexOptions.Multiline;
            try
            {
                foreach (Match match in Regex.Matches(inner.Message, pattern, options))
                {
                    if (int.TryParse(match.Value.Replace("(", "").Replace(")", ""), out int val))
                    {
                        ErrorCode = val;
                        break;
                    }
                }

                // Prozatimni oprava pro chybny kod u timeouteu
                if (ErrorCode == 600 || ErrorCode == 0)
                {
                    if (inner.Message.Contains("Platnost operace vypršela."))
                    {
                        ErrorCode = 408;
                    }
                }
            }
            catch (Exception)
            {
                // 601 marks a failure of the search itself.
                ErrorCode = 601;
            }
            return ErrorCode;
        }

        /// <summary>
        /// Vrati vnitrni vyjimku jako WebException, jinak null
        /// </summary>
        private WebException ToWebException()
        {
            return inner as WebException;
        }

        private string ExceptionType()
        {
            // The type name comes from ExceptionTypeConvert, which is disposed after use.
            using (var converter = new ExceptionTypeConvert(inner))
            {
                return converter.ExceptionType();
            }
        }

    }

}
