/*
 * Wraps exception details into small XML documents with a result root element. They are returned
 * either as an XmlDocument or as its OuterXml text.
 */
using valvivex.interaction.Tools;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;

namespace valvivex.interaction
{
    internal class ExceptionMessage
    {
        /// <summary>
        /// The element content is the InnerException of exc, written as its ToString text. When
        /// there is no inner exception exc itself is written, and a null exc throws.
        /// </summary>
        private static XDocument ToXDocument(Exception exc, string exceptionElement, StackTrace stack = null)
        {
            XDocument xDoc = null;

            // With a stack, the exception text goes into a message child and the stack follows as
            // a sibling element. Without one, the text sits directly in the named element.
            if (stack != null)
            {
                xDoc = new XDocument(
                    new XElement("result",
                     new XElement(exceptionElement,
                    new XElement("message", exc.InnerException ?? exc)),
                    new XElement("stack", stack.ToString())
                       ));
            }
            else
            {
                xDoc = new XDocument(
                    new XElement("result",
                     new XElement(exceptionElement, exc.InnerException ?? exc)));
            }
            return xDoc;
        }

        public static XmlDocument ToXmlDocument(Exception exc, StackTrace stack)
        {
            return XmlTool.ToXmlDocument(ToXDocument(exc, "exception", stack));
        }

        public static string ExceptionToString(Exception exc, StackTrace stack)
        {
            return XmlTool.ToXmlDocument(ToXDocument(exc, "exception", stack)).OuterXml;
        }

        public static string ErrorMessageToString(Exception exc)
        {
            return XmlTool.ToXmlDocument(ToXDocument(exc, "errormessage")).OuterXml;
        }

    }
}
