/*
 * Turns an XML mail request into JSON and posts it to the cgmserver mail endpoint.
 * SendEmailFactory owns the input XML, the client and an NccCore built from that client. Send
 * hands the XML to an EmailWrapper, which checks it field by field, fills EmailFields and
 * serializes them with Newtonsoft.Json. The serialized properties of EmailFields and
 * EmailAttachment make up the JSON request, while the JsonIgnore setters only feed values into
 * them. Send then sets up the shared NccCore, creates an invoker through ValvivexContainer and
 * posts the request, returning the wrapper's or the web error writer's code on failure and 0
 * otherwise.
 */
namespace raldezo.SendEmail
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using Jalralix;
    using NCC;
    using Tokeny;
    using valvivex.lib;
    using valvivex.lib.cgmserver;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.Xml;

    /// <summary>
    /// One attachment as it appears in the JSON request, a name plus Base64 content, filled either
    /// directly through AttachmentBody or from a file through AttachmentFile.
    /// </summary>
    public class EmailAttachment
    {
        /// <summary>
        /// Přepínač pro protokolování
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(SendEmailFactory).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(SendEmailFactory)}", "1");

        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public string AttachmentName
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "content")]
        public string AttachmentBody
        {
            get;
            set;
        }

        /// <summary>
        /// Write-only and left out of the JSON; setting a path loads the file into AttachmentBody.
        /// If the file does not exist or cannot be read, AttachmentBody keeps its previous value,
        /// which is null on a fresh instance, and LoadFromXml checks for that null to detect a bad
        /// path.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string AttachmentFile
        {
            set
            {
                if (File.Exists(value))
                {
                    try
                    {
                        byte[] content = File.ReadAllBytes(value);
                        AttachmentBody = Convert.ToBase64String(content);
                    }
                    catch (Exception exc)
                    {
                        // The switch here is named after SendEmailFactory, so tracing for every
                        // class in this file is turned on or off together; a read failure is only
                        // traced, never rethrown.
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*raldezo.EmailAttachment.AttachmentFile|{DateTime.Now.ToString("o")}|{exc.Message}");
                    }
                }
            }
        }

    }

    /// <summary>
    /// Mail data serialized as the JSON request: template, subject, recipient, body, attachments
    /// and a credentials string; the remote user name and password reach the JSON only through
    /// Credentials.
    /// </summary>
    internal class EmailFields : IDisposable
    {
        /// <summary>
        /// Přepínač pro protokolování
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(SendEmailFactory).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(SendEmailFactory)}", "1");

        [Newtonsoft.Json.JsonProperty(PropertyName = "template")]
        public string Template
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "subject")]
        public string Subject
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "recipient")]
        public string Recipient
        {
            get;
            set;
        }

        /// <summary>
        /// Write-only: decodes Base64 text as UTF-8 into Subject, e.g. "QWhvag==" becomes "Ahoj".
        /// Input rejected by Tools.IsNotNullOrEmpty, or text that is not valid Base64, leaves
        /// Subject unchanged, so a subject that was never set leads LoadFromXml to report -24.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string SubjectAsBase64
        {
            set
            {
                try
                {
                    if (Tools.IsNotNullOrEmpty(value))
                    {
                        Subject = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
                    }
                }
                catch (Exception exc)
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*raldezo.SendEmail.EmailFields.SubjectAsBase64|{DateTime.Now.ToString("o")}|{exc.Message}");
                }
            }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "body")]
        public string Body
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "attachments")]
        public List<EmailAttachment> Attachments
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonIgnore]
        public string RemoteUserName
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonIgnore]
        public string RemotePassword
        {
            get;
            set;
        }

        /// <summary>
        /// Computed on read as Base64 of UTF-8 "user:password", e.g. user "a" with password "b"
        /// gives "YTpi". When either part is missing the result is an empty string, and any
        /// exception is traced and also gives an empty string, so this getter never throws.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "credentials")]
        public string Credentials
        {
            get
            {
                try
                {
                    if (Tools.IsNotNullOrEmpty(RemotePassword) && Tools.IsNotNullOrEmpty(RemoteUserName))
                    {
                        string cre = RemoteUserName + ":" + RemotePassword;
                        return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(cre));
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception exc)
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*raldezo.SendEmail.EmailFields.Credentials|{DateTime.Now.ToString("o")}|{exc.Message}");
                    return "";
                }
            }
        }

        /// <summary>
        /// Uvolní přílohy
        /// </summary>
        public void Dispose()
        {
            // Clearing and dropping the list lets go of the Base64 attachment strings this
            // instance holds.
            this.Attachments?.Clear();
            this.Attachments = null;
        }

        /// <summary>
        /// Přidá do emailu attachment ze souboru
        /// </summary>
        /// <param name="name">Názes souboru, který se objeví uvnitř emlu v attachmenty</param>
        /// <param name="filename">Umístění souboru na disku</param>
        public void AddAttachmentFile(string name, string filename)
        {
            // The list is created lazily, so Attachments stays null, and is written as null in the
            // JSON, when the XML has no attachments.
            if (Attachments == null)
            {
                Attachments = new List<EmailAttachment>();
            }
            // Because AttachmentFile is set in the initializer, the file is read right here; the
            // new attachment is always the last item, which LoadFromXml relies on when it checks
            // its body.
            Attachments.Add(new EmailAttachment() { AttachmentName = name, AttachmentFile = filename });
        }

        /// <summary>
        /// Přidá do emailu attachment z obsahu
        /// </summary>
        /// <param name="name">Jméno souboru, který se objeví uvnitř emlu v attachmenty</param>
        /// <param name="content">Obsah souboru zakodovaný do Base64</param>
        public void AddAttachmentContent(string name, string content)
        {
            if (Attachments == null)
            {
                Attachments = new List<EmailAttachment>();
            }
            Attachments.Add(new EmailAttachment() { AttachmentName = name, AttachmentBody = content });
        }

    }

    /// <summary>
    /// Wrapper okolo vstupního XML, který obstarává převod na JSON pro odeslání na server
    /// </summary>
    internal class EmailWrapper : IDisposable
    {
        /// <summary>
        /// Přepínač pro protokolování ad ncclogin
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(SendEmailFactory).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(SendEmailFactory)}", "1");

        /// <summary>
        /// ncclogin jádro
        /// </summary>
        private NccCore nccCore { get; set; }

        /// <summary>
        /// Návratová hodnota pro vlastní aplikaci
        /// </summary>
        public Int32 ErrorCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Created together with the wrapper and filled only by LoadFromXml; SaveAsJson serializes
        /// whatever it holds at that point.
        /// </summary>
        private EmailFields fields { get; set; } = new EmailFields();

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="nccCore">ncclogin jádro</param>
        public EmailWrapper(NccCore nccCore)
        {
            // The core is borrowed from SendEmailFactory, which disposes it; this wrapper only
            // reads AisType from it.
            this.nccCore = nccCore;
        }

        /// <summary>
        /// Úklid...
        /// </summary>
        public void Dispose()
        {
            // Only drops the reference; the core itself is disposed by its owner,
            // SendEmailFactory.
            nccCore = null;
        }

        /// <summary>
        /// Naplní interní data ze vstupního XML
        /// </summary>
        /// <param name="doc">Vstupní data</param>
        public bool LoadFromXml(Xml doc)
        {
            // Fields are read and checked in a fixed order, and the first failure sets ErrorCode
            // and returns false, so one code is reported: -26 template, -22 recipient missing, -23
            // recipient invalid, -24 subject, -25 body, -27 attachment name, -28 attachment
            // content.
            fields.Template = doc.DocumentElement?.SelectSingleNode("template")?.InnerText;
            if (Tools.IsNullOrEmpty(fields.Template))
            {
                ErrorCode = -26;
                return false;
            }

            fields.Recipient = doc.DocumentElement?.SelectSingleNode("recipient")?.InnerText;
            if (Tools.IsNullOrEmpty(fields.Recipient))
            {
                ErrorCode = -22;
                return false;
            }
            if (!Tools.IsValidEmail(fields.Recipient))
            {
                ErrorCode = -23;
                return false;
            }

            // The subject element carries Base64 text and the check below tests the decoded
            // Subject, so both a missing and an undecodable subject give -24.
            fields.SubjectAsBase64 = doc.DocumentElement?.SelectSingleNode("subject")?.InnerText;
            if (Tools.IsNullOrEmpty(fields.Subject))
            {
                ErrorCode = -24;
                return false;
            }

            fields.Body = doc.DocumentElement?.SelectSingleNode("body")?.InnerText;
            if (Tools.IsNullOrEmpty(fields.Body))
            {
                ErrorCode = -25;
                return false;
            }

            // Each attachment needs a name and either inline content or a file path; inline
            // content wins when both are present.
            XmlNodeList attatchments = doc.DocumentElement?.SelectNodes("attachments/attachment");
            foreach (XmlElement attatchment in attatchments)
            {
                string name = attatchment.SelectSingleNode("name")?.InnerText;
                if (Tools.IsNullOrEmpty(name))
                {
                    ErrorCode = -27;
                    return false;
                }

                if (Tools.IsNotNullOrEmpty(name))
                {
                    string path = attatchment.SelectSingleNode("path")?.InnerText;
                    string content = attatchment.SelectSingleNode("content")?.InnerText;

                    if (Tools.IsNotNullOrEmpty(content))
                    {
                        fields.AddAttachmentContent(name, content);
                    }
                    else if (Tools.IsNotNullOrEmpty(path))
                    {
                        fields.AddAttachmentFile(name, path);
                        // A missing or unreadable file leaves AttachmentBody null, so a bad path
                        // is reported with the same -28 as an attachment with no source at all.
                        if (fields.Attachments[fields.Attachments.Count - 1].AttachmentBody == null)
                        {
                            ErrorCode = -28;
                            return false;
                        }
                    }
                    else
                    {
                        ErrorCode = -28;
                        return false;
                    }
                }
            }

            // Remote credentials are optional and not checked; when either is missing, Credentials
            // serializes as an empty string.
            fields.RemoteUserName = doc.DocumentElement?.SelectSingleNode("remoteUser/username")?.InnerText;
            fields.RemotePassword = doc.DocumentElement?.SelectSingleNode("remoteUser/userpass")?.InnerText;

            return true;
        }

        /// <summary>
        /// Serializuje data emailu do JSON
        /// </summary>
        /// <returns>JSON</returns>
        public string SaveAsJson()
        {
            try
            {
                Newtonsoft.Json.JsonConvert.SerializeObject(fields);
                return Newtonsoft.Json.JsonConvert.SerializeObject(fields);
            }
            catch (Exception e)
            {
                // For AisType "DENTIST" a serialization failure is rethrown; other types report it
                // through ValvivexContainer.FailException and send an empty JSON object instead.
                if (nccCore.AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(e, $"ComStarter.SendEmail.SaveAsJson: '{e.Message}'", new StackTrace(true), null, null);
                    return "{}";
                }
                else
                {
                    throw;
                }
            }

        }

    }

    /// <summary>
    /// Factory pro odeslání emailu přes cgmserver
    /// </summary>
    internal class SendEmailFactory : IDisposable
    {
        /// <summary>
        /// Přepínač pro protokolování ad ncclogin
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(SendEmailFactory).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(SendEmailFactory)}", "1");

        /// <summary>
        /// Vstupní XML
        /// </summary>
        private Xml inner { get; set; }

        /// <summary>
        /// Připojení k serveru
        /// </summary>
        private ClientRaw client { get; set; }

        /// <summary>
        /// ncclogin jádro
        /// </summary>
        private NccCore nccCore { get; set; }

        /// <summary>
        /// Rozhraní pro komunikaci s cgmserver
        /// </summary>
        private ICgmserverInvoker valvivexServerInvoker { get; set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="xmlInput">Vstupní XML</param>
        /// <param name="client">Instance připojení k serveru</param>
        public SendEmailFactory(Xml xmlInput, ClientRaw client)
        {
            // The factory keeps the input document, the client and an NccCore built from that
            // client; it owns the core and disposes it in Dispose.
            this.inner = xmlInput;
            this.client = client;
            this.nccCore = new NccCore(client);
        }

        /// <summary>
        /// Uvolní prostředky
        /// </summary>
        public void Dispose()
        {
            // RemoveAll empties the caller's XML document itself, so that document cannot be
            // reused after the factory is disposed.
            inner?.RemoveAll();
            inner = null;

            this.valvivexServerInvoker = null;

            nccCore?.Dispose();
            nccCore = null;

            client = null;
        }

        /// <summary>
        /// Odešle email na server
        /// </summary>
        internal Int32 Send()
        {
            string request = string.Empty;
            try
            {
                // The wrapper is disposed right after serialization; a validation failure returns
                // its ErrorCode before anything is sent.
                using (EmailWrapper wrapper = new EmailWrapper(nccCore))
                {
                    if (!wrapper.LoadFromXml(inner))
                    {
                        return wrapper.ErrorCode;
                    }
                    request = wrapper.SaveAsJson();
                }
            }
            catch (Exception e)
            {
                // As in SaveAsJson, "DENTIST" rethrows and other types only report the exception;
                // then execution continues with request still empty, and that value is what gets
                // posted.
                if (nccCore.AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(e, $"ComStarter.SendEmail.Send: '{e.Message}'", new StackTrace(true), null, null);
                }
                else
                {
                    throw;
                }
            }

            // These settings are stored on the shared core before CreateValvivexServerInvoker
            // passes that core to the invoker factory.
            nccCore.HttpMethod = "POST";
            nccCore.Timeout = 5000;

            try
            {
                // A new invoker is created on every Send and stored in valvivexServerInvoker,
                // which the next line uses.
                CreateValvivexServerInvoker();

                valvivexServerInvoker.Invoke(0, nccCore.ValvivexServerUrl, "ncc/cgmsvet-api-mail", request);
            }
            catch (WebException exc)
            {
                // The body of the failed response is taken from the core and given to
                // WebExceptionWriter with the full endpoint URL; the produced XML is discarded and
                // only the writer's ErrorCode is returned.
                string resultStream = nccCore.WebExceptionResponseBody;
                var webExceptionWriter = new WebExceptionWriter(exc, $"{nccCore.ValvivexServerUrl}ncc/cgmsvet-api-mail");
                _ = webExceptionWriter.toXml(resultStream).OuterXml;
                return webExceptionWriter.ErrorCode;
            }
            catch (Exception e)
            {
                // Any other failure is traced and, except for "DENTIST", reported; it is never
                // rethrown, so Send still returns 0.
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*ComStarter.SendEmail.Send.Exception|{DateTime.Now.ToString("o")}|{e.Message}|");
                if (nccCore.AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(e, $"ComStarter.SendEmail.Send: '{e.Message}'", new StackTrace(true), null, null);
                }
            }

            // 0 comes back both after a successful post and after a non-web failure in the post
            // that was caught above.
            return 0;
        }

        /// <summary>
        /// Vytvoření rozhraní pro komunikaci s cgmserver
        /// </summary>
        private void CreateValvivexServerInvoker()
        {
            // A new container is created on each call to resolve the invoker factory, and the
            // invoker it creates is given this factory's core.
            var factory = new ValvivexContainer().Resolve<ICgmserverInvokerFactory>();
            this.valvivexServerInvoker = factory.CreateCgmserverInvoker(0, this.nccCore);
        }
    }
}
