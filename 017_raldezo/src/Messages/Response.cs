/*
 * Parses a SOAP reply string into an XmlDocument with fixed XPath prefixes that the derived
 * response types query. It reports whether the reply is a fault and what its message is. It also
 * writes an indented summary to a stream: a result element with optional caller payload, the user
 * fields of any IAuthInfo response, and a copy of the original envelope.
 */
using System;
using System.Xml;

namespace raldezo.Messages
{
    public class Response
    {
        public const string URL_DIR = "/servercore/Auth";

        /// <summary>
        /// Set once in the constructor and shared with derived classes; every property queries this
        /// document through mgr.
        /// </summary>
        protected System.Xml.XmlDocument doc;
        protected System.Xml.XmlNamespaceManager mgr;

        public delegate void writerRsultPayloadCallback(System.Xml.XmlWriter wOutput);

        public Response(string outStream)
        {
            doc = new System.Xml.XmlDocument();
            // With no resolver, DTD and external entity references in the reply are not fetched.
            doc.XmlResolver = null;
            // Empty or malformed text throws XmlException here, so every instance holds a
            // well-formed document.
            doc.LoadXml(outStream);
            mgr = new System.Xml.XmlNamespaceManager(doc.NameTable);
            // The prefixes belong to this manager, not to the reply, so "s" matches the SOAP
            // envelope namespace whatever prefix the server wrote.
            mgr.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
            mgr.AddNamespace("c", "http://cz.valvivex.com/");
            mgr.AddNamespace("m", "http://schemas.datacontract.org/2004/07/System.ServiceModel");
        }

        public System.Xml.XmlDocument Doc { get { return doc; } }

        public string ErrorMessage
        {
            get
            {
                string error = null;
                // A SOAP 1.1 faultstring has no namespace, hence no prefix. Without it, the nested
                // exception message in the fault detail is tried; with neither, the result is
                // null.
                var node = doc.SelectSingleNode("/s:Envelope/s:Body/s:Fault/faultstring", mgr);
                if (node != null)
                {
                    error = node.InnerText;
                }
                else
                {
                    var node2 = doc.SelectSingleNode("/s:Envelope/s:Body/s:Fault/detail/m:ExceptionDetail/m:InnerException/m:Message/text()", mgr);
                    if (node2 != null)
                    {
                        error = node2.InnerText;
                    }
                }
                return error;

            }
        }

        public bool IsFailure
        {
            get
            {
                bool isFailure = false;
                // Any Fault element directly in the Body counts as a failure, whatever it
                // contains.
                XmlNode node = doc.SelectSingleNode("/s:Envelope/s:Body/s:Fault", mgr);
                if (node != null)
                {
                    isFailure = true;
                }
                return isFailure;
            }
        }



        public static void WriteResponse(IResponse response, System.IO.Stream sa, writerRsultPayloadCallback writerRsultPayload = null)
        {
            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter w = XmlWriter.Create(sa, settings))
            {
                w.WriteStartDocument();
                w.WriteStartElement("response");
                // Attributes must be written before the callback adds child content, because
                // XmlWriter throws InvalidOperationException for an attribute written after
                // content.
                w.WriteStartElement("result");
                if (response is LoginResponse)
                {
                    LoginResponse loginResponse = (LoginResponse)response;
                    w.WriteAttributeString("isValid", response != null ? System.Xml.XmlConvert.ToString(loginResponse.IsValid) : System.Xml.XmlConvert.ToString(false));
                }
                else if (response is LookupResponse)
                {
                    LookupResponse lookupResponse = (LookupResponse)response;
                    w.WriteAttributeString("isSuccesful", response != null ? System.Xml.XmlConvert.ToString(lookupResponse.IsSuccesful) : System.Xml.XmlConvert.ToString(false));
                }
                if (writerRsultPayload != null)
                {
                    writerRsultPayload(w);
                }
                if (response is LoginResponse)
                {
                    w.WriteElementString("sessionId", ((LoginResponse)response).SessionId ?? "");
                }

                w.WriteEndElement(); // result

                // User fields and the copied envelope follow result as its siblings, so a login
                // writes result, then guid through email, then serverResponse.
                if (response != null)
                {
                    if (response is IAuthInfo)
                    {
                        writeAuthInfo((IAuthInfo)response, w);
                    }
                    w.WriteStartElement("serverResponse");
                    response.Doc.DocumentElement.WriteTo(w);
                    w.WriteEndElement();
                }

                w.WriteEndElement(); //response
                w.WriteEndDocument();
                w.Flush();
            }
            // Disposing the writer leaves sa open because CloseOutput keeps its default of false,
            // so the caller's stream is flushed here.
            sa.Flush();
        }

        /// <summary>
        /// Each field is written only when non-null, in the order guid, fullName, firstName,
        /// lastName, email. Every property is read twice, and the response types re-run their XPath
        /// on each read.
        /// </summary>
        private static void writeAuthInfo(IAuthInfo loginResponse, System.Xml.XmlWriter wOutput)
        {

            if (loginResponse.Guid.HasValue)
            {
                wOutput.WriteElementString("guid", System.Xml.XmlConvert.ToString(loginResponse.Guid.Value));
            }
            if (loginResponse.FullName != null)
            {
                wOutput.WriteElementString("fullName", loginResponse.FullName);
            }
            if (loginResponse.FirstName != null)
            {
                wOutput.WriteElementString("firstName", loginResponse.FirstName);
            }
            if (loginResponse.LastName != null)
            {
                wOutput.WriteElementString("lastName", loginResponse.LastName);
            }
            if (loginResponse.Email != null)
            {
                wOutput.WriteElementString("email", loginResponse.Email);
            }
        }
    }
}
