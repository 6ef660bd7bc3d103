/*
 * Turns an exception into a small XML Result document with exception, message and data elements
 * and hands that text out as a string, an IStream or an Xml object. The constructor logs the
 * exception and keeps it. Build renders the text into output, so Build has to run before ToString,
 * ToIStream or ToXml, which otherwise see a null output. Failures inside the class are passed to
 * the logger instead of propagating.
 */
using System;
using System.Xml.Linq;
using valvivex.interaction.Tools;
using valvivex.interaction.logger;

namespace valvivex.interaction
{
    internal class ExceptionBuilder : IDisposable
    {
        Exception exception;

        string output { get; set; }

        /// <summary>
        /// If logging the exception throws, the exception field stays null and Build later produces
        /// empty message and data elements.
        /// </summary>
        public ExceptionBuilder(Exception exc)
        {
            try
            {
                Logger.Exception(exc, false);
                exception = exc;
            }
            catch (Exception exc2)
            {
                Logger.Exception(exc2, true);
            }
        }

        public void Dispose()
        {
            exception = null;
        }

        /// <summary>
        /// The null-conditional accesses give XElement null content, which yields empty elements
        /// such as &lt;message /&gt; rather than an error.
        /// </summary>
        internal void Build()
        {
            try
            {
                XDocument doc = new XDocument(
                    new XElement("Result",
                          new XElement("exception", "Exception"),
                          new XElement("message", exception?.Message),
                          new XElement("data", exception?.ToString())
                    )
                );

                output = doc.ToString();
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, true);
            }
        }

        /// <summary>
        /// Returns the XML text built by Build, or null if Build has not run or has failed.
        /// </summary>
        internal string ToString()
        {
            return output;
        }

        internal void ToIStream(System.Runtime.InteropServices.ComTypes.IStream stream)
        {
            try
            {
                StreamConventor.StringToIStream(stream, output);
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, true);
            }
        }

        /// <summary>
        /// Wraps the current output, so the result depends on Build having filled it first.
        /// </summary>
        internal valvivex.interaction.Tools.Xml ToXml()
        {
            return new valvivex.interaction.Tools.Xml(output);
        }
    }
}
