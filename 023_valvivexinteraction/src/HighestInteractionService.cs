/*
 * Sends the medicament codes from an input XML document to the highest-interaction API and keeps
 * the reply as XML. Any of the three constructors normalises the input to Xml and can write
 * WaitForm=false into it. Send reads the codes and request options from that same input, asks
 * ServerSettings for the allocated server contract, builds the query string, posts through
 * HttpSender and converts the JSON reply into Output under a Result root. Send returns the HTTP
 * status, 403 when no status arrived, or -1 for empty input or any exception, in which case Output
 * holds an error document. ToIStream and ToString read Output, so they belong after Send.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using System.Xml.Linq;
using valvivex.interaction.Tools;
using valvivex.interaction.logger;
using valvivex.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace valvivex.interaction
{
    internal class HighestInteractionService : IDisposable
    {
        #region Const
        /// <summary>
        /// Relative API path; Send appends locale, allowLio, invoke, token and jti as query
        /// parameters.
        /// </summary>
        public const string c_apiUrl = "api/highestInteraction";
        #endregion
        #region Public Properties
        bool tokenRequested { get; set; }
        private Xml Input { get; set; }
        public Xml Output { get; private set; }
        #endregion

        #region Konstruktor & Destruktor

        public HighestInteractionService(IStream xmlInput, bool hideWiatForm = false) 
            : this(new Xml(xmlInput), hideWiatForm) { }

        public HighestInteractionService(string xmlInput, bool hideWaitForm = false)
            : this(new Xml(xmlInput), hideWaitForm) { }
         
        public HighestInteractionService(Xml xmlInput, bool hideWaitForm = false)
        {
            Logger.Method();
            // An empty input is reported through Logger.Exception rather than by a throw in this
            // constructor; Send checks emptiness again and returns -1.
            if (xmlInput == null || xmlInput.IsEmpty)
            {
                Logger.Exception(new ArgumentException(Localization.GetResource("argumentCantBeEmpty", nameof(xmlInput))), ComStarter.ShowErrorRequested);
            }
            Input = xmlInput;
            // Send reads this WaitForm value to decide whether HttpSender shows its wait dialog.
            if (hideWaitForm)
            {
                this.Input.CreateOrEditSingleValue("WaitForm", "false");
            }
        }

        public void Dispose()
        {
            ((IDisposable)Input)?.Dispose();
            Logger.Result();
        }

        #endregion

        #region Public Methodss

        internal Int32 Send()
        {
            // Stays 403 when the request yields no answer or an answer without a status code.
            int returning = 403;
            Logger.Method();

            if (Input.IsEmpty)
            {
                Logger.Exception(new ArgumentException(Localization.GetResource("parametrCantBeEmpty", "xmlInput")), ComStarter.ShowErrorRequested);
                return -1;
            }

            SenderResult answer = null;
            JArray jArr = null;
            JObject strToClean = null;
            try
            {
                jArr = JsonConvert.DeserializeObject<JArray>(@"[]");
                // Each Medicament child of the root adds its code attribute. For example, codes A
                // and B give {"Code":["A","B"]}. A Medicament without a code attribute throws
                // here, and the catch block turns that into -1.
                foreach (XmlNode xmlNode in this.Input.DocumentElement.SelectNodes("Medicament"))
                {
                    jArr.Add(xmlNode.Attributes["code"].InnerText);
                }
                strToClean = new JObject(new JProperty("Code", jArr));

                using (ServerSettings configuration = new ServerSettings(this.Input))
                {
                    using (RequestSettings requestSettings = new RequestSettings())
                    {
                        requestSettings.ShowWaitForm = this.Input.SelectSingleBool("WaitForm", false);
                        // Missing DelayCancelButton falls back to 3 seconds in both places.
                        requestSettings.DelayCancelButtonSec = this.Input.SelectSingleInt("DelayCancelButton", 3) ?? 3;
                        // The state code, with cs as the default, serves both as the locale
                        // parameter and as the token locale.
                        string localState = this.Input.SelectSingleValue("StateCodes") ?? "cs";
                        string apiUrl = c_apiUrl;
                        UrlBuilder.AddParam(ref apiUrl, "locale", localState);
                        // Without an AllowLio element the parameter is the text "false".
                        UrlBuilder.AddParam(ref apiUrl, "allowLio", this.Input.SelectSingleValue("AllowLio") ?? false.ToString().ToLower());
                        // The invoke parameter is added only when a contract exists and asks for
                        // the Valvivex server.
                        if (configuration.Contract?.UseValvivexServer ?? false)
                        {
                            UrlBuilder.AddParam(ref apiUrl, "invoke", configuration.Contract.Invoke);
                        }

                        // JTI v http hlavičce
                        string token = TokenManipulator.Token(
                                this.Input.SelectSingleValue("Token"), configuration.Contract.ID, out string jti, localState);
                        // Only a token longer than 512 characters is sent; a shorter or null token
                        // adds nothing. The jti parameter and both custom headers are added only
                        // when a jti was produced.
                        if (token?.Length > 512)
                        {
                            UrlBuilder.AddParam(ref apiUrl, "token", token);
                            if (Tool.IsNotNullOrEmpty(jti))
                            {
                                UrlBuilder.AddParam(ref apiUrl, "jti", jti);
                                requestSettings.Headers.Add("X-VALVIVEX-TOKEN", token);
                                requestSettings.Headers.Add("X-VALVIVEX-JTI", jti);
                            }
                        }

                        requestSettings.ApiMethod = apiUrl;
                        requestSettings.DataIsJArray = true;
                        // Timeout comes from the input, with 30000 as the fallback given to
                        // Tool.ToInt.
                        requestSettings.TimeOut = Tool.ToInt(this.Input.SelectSingleValue("Timeout"), 30000);
                        requestSettings.Json = strToClean;
                        using (HttpSender httpSender = new HttpSender())
                        {
                            // JsonSend blocks until the background request completes and its wait
                            // dialog closes.
                            answer = httpSender.JsonSend(configuration, requestSettings);
                        }
                        if (answer != null)
                        {
                            // Without an answer, Output keeps its previous value and the method
                            // returns 403.
                            returning = answer.HttpStatus ?? 403;
                            this.Output = new Xml(JsonTool.JsonToXmlStr(answer.json, "Result"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error document has the same shape as the one ExceptionBuilder produces, so
                // callers can read Output the same way on failure.
                returning = -1;
                string strXml = new XDocument(new XElement("Result", new XElement("exception", "Exception"), new XElement("message", ex?.Message), new XElement("data", ex?.ToString()))).ToString();
                Output = new Xml(strXml);
                Logger.Exception(ex, false
                    , new LoggerParams("xmlOutput", Output?.ToString())
                );
            }
            finally
            {
                // Output has already been converted to its own Xml before this point, so emptying
                // the JSON objects here does not affect it.
                jArr?.Clear();
                answer?.json?.RemoveAll();
                answer = null;
                strToClean?.RemoveAll();
                strToClean = null;
            }
            Logger.Result(new LoggerParams("return", returning), new LoggerParams("xmlOutput", Output));
            return returning;
        }

        /// <summary>
        /// Needs a non-null Output, which is set by Send.
        /// </summary>
        internal void ToIStream(IStream xmlOutput)
        {
            Logger.Method();
            StreamConventor.StringToIStream(xmlOutput, Output.ToString());
            Logger.Result();
        }

        internal string ToString()
        {
            Logger.Method();
            return Output.ToString();
        }

        #endregion

        #region Public Static

        /// <summary>
        /// Returns the message element of an output document, or a fixed fallback text when the
        /// document is empty or has no message.
        /// </summary>
        internal static string FailedAsync(Xml outputXml)
        {
            string msg = "neznámý.";
            if (!outputXml.IsEmpty)
            {
                Xml caboose = new Xml(outputXml);
                msg = caboose.SelectSingleValue("message") ?? "neznámý.";
            }
            return msg;
        }

        #endregion
    }
}
