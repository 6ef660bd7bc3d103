/*
 * Static helpers for the CSSZ exchange. They provide a buffered stream copy, serialisation of an
 * exception into XML elements, and conversion of an IResult into an XmlDocument by writing it to
 * memory and reading it back.
 */
using System.Xml;
using System;
using System.IO;
using valvivex.eNeschopenka.dto;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using valvivex.lib.Extensions;
using System.Runtime.Remoting.Contexts;
using valvivex.eNeschopenka.Dtos;
using valvivex.eNeschopenka.logger;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CsszToolbox
    {
		/// <summary>
		/// Reads into the buffer and writes each chunk until Read returns 0, then flushes the
		/// destination. For example, a 300-byte source with a 128-byte buffer takes writes of 128,
		/// 128 and 44 bytes. Neither stream is closed.
		/// </summary>
		public static void Copy(Stream source, Stream destination, byte[] buffer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // Buffers under 128 bytes are rejected.
            if (buffer.Length < 128)
            {
                throw new ArgumentException("Buffer is too small", "buffer");
            }

            bool copying = true;

            while (copying)
            {
                int bytesRead = source.Read(buffer, 0, buffer.Length);
                if (bytesRead > 0)
                {
                    destination.Write(buffer, 0, bytesRead);
                }
                else
                {
                    destination.Flush();
                    copying = false;
                }
            }
        }


        /// <summary>
        /// Writes an Exception element with the type, then either an HTTP status code when a
        /// WebException has an HttpWebResponse or else its WebExceptionStatus, and the full
        /// ToString text. After it comes a Message element with one Line for the exception and one
        /// for each of up to two levels of inner exception.
        /// </summary>
        public static void ExceptionToXml(Exception exception, XmlWriter w)
        {
            w.WriteStartElement("Exception");
            w.WriteAttributeString("type", exception.GetType().ToString());
            var webExt = exception as System.Net.WebException;
            if (webExt != null)
            {
                var httpResponse = webExt.Response as System.Net.HttpWebResponse;
                if (httpResponse != null)
                {
                    w.WriteAttributeString("HttpStatusCode", ((int)httpResponse.StatusCode).ToString());
                }
                else
                {
                    w.WriteAttributeString("WebExceptionStatus", webExt.Status.ToString());
                }
            }
            w.WriteString(exception.ToString());
            w.WriteEndElement();
            w.WriteStartElement("Message");
            w.WriteElementString("Line", exception.Message);
            if (exception.InnerException != null)
            {
                w.WriteElementString("Line", exception.InnerException.Message);
                if (exception.InnerException.InnerException != null)
                    w.WriteElementString("Line", exception.InnerException.InnerException.Message);
            }
            w.WriteEndElement();
        }


        /// <summary>
        /// Serialises the result under a Result root into memory and parses it back. csszResult is
        /// handed to the result's ToXml so it can add protocol and status data. r must implement
        /// IInterubleResult.
        /// </summary>
        public static XmlDocument ResponseToXmlDocument(IResult r, epnResult csszResult)
        {
           
            var result = new XmlDocument
            {
                PreserveWhitespace = true,
                XmlResolver = null
            };
            
            using (var ms = new MemoryStream())
            {
                // With CheckCharacters off, characters that are invalid in XML pass through the
                // writer without an exception.
                var settings = new XmlWriterSettings()
                {
                    CheckCharacters = false,
                    Encoding = System.Text.Encoding.UTF8,
                    NamespaceHandling = NamespaceHandling.OmitDuplicates
                };
                using (var w = XmlWriter.Create(ms, settings))
                {
                    w.WriteStartDocument();
                    var rr = r as IInterubleResult;
                    rr.ToXml("Result", w, csszResult);
                    w.WriteEndDocument();
                    // Closing first flushes the buffered XML into the stream, and the rewind lets
                    // Load read from the start; loading earlier would see an empty or partial
                    // document.
                    w.Close();
                    ms.Position = 0;
                    result.Load(ms);
                }
            }
            return result;
        }
    }
}
