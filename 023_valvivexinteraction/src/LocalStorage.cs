/*
 * Produces local-storage XML documents and the matching service link for two kinds of interaction
 * pages, using the server contract that ServerSettings allocates from the input. The constructor
 * creates that ServerSettings and Dispose releases it. CreateLocalStorageLIO builds a drugs
 * document from the input's drug codes without a token and rethrows failures.
 * CreateLocalStorageOneToMany builds a SUKL-code document with token, AllowLio and state, and
 * turns failures into an ExceptionBuilder error document. Each Create method overwrites Link, so
 * Link reflects the last one called.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using valvivex.interaction.LocalStorages;
using valvivex.interaction.Tools;
using valvivex.interaction.logger;

namespace valvivex.interaction
{
    [ComVisible(false)]
    internal class LocalStorage : IDisposable
    {
        public string Link { get; private set; }

        Xml input { get; set; }
        ServerSettings serverSettings { get; set; }
        /// <summary>
        /// Finds StateCodes nested at least one level below the context element. Inside
        /// CreateLocalStorageLIO the parameter of the same name hides this property.
        /// </summary>
        private string state => input?.SelectSingleValue(".//*/StateCodes") ?? "cs";

        public LocalStorage(Xml xmlInput)
        {
            Logger.Method();
            this.input = xmlInput;

            this.serverSettings = new ServerSettings(xmlInput);
        }

        public void Dispose()
        {
            serverSettings.Dispose();
            Logger.Result();
        }

        public Xml CreateLocalStorageLIO(string state)
        {
            Logger.MethodAndTrace();
            XDocument xmlOutput;
            try
            {
                // For example, ServerUrl "base/{0}#frag" with UseValvivexServer and Invoke K
                // formats to "base/?Invoke=K#frag". Splitting at '#' keeps "base/?Invoke=K".
                Link = string.Format(serverSettings.Contract.ServerUrl
                                    , serverSettings.Contract.UseValvivexServer ? "?Invoke=" + serverSettings.Contract.Invoke : ""
                ).Split('#')[0].Replace("#", "");

                // No token is passed for the LIO variant.
                using (var builder = new LocalStorageBuilder(null, serverSettings.Contract, Link, state))
                {
                    string codes = builder.BuildDrugCodes(input);
                    xmlOutput = builder.BuildXDocument("drugs", codes);
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, false);
                // Unlike the one-to-many variant, failures propagate to the caller after logging.
                throw;
            }
            Logger.ResultAndTrace(new LoggerParams("return", xmlOutput.ToString()));
            return XmlTool.ToXml(xmlOutput);
        }

        public Xml CreateLocalStorageOneToMany()
        {
            Logger.MethodAndTrace();
            XDocument xmlOutput;
            try
            {
                // Same link rule as above, but the placeholder also receives the
                // one-to-many-interactions path.
                Link = string.Format(serverSettings.Contract.ServerUrl
                                    , serverSettings.Contract.UseValvivexServer ? "one-to-many-interactions?Invoke=" + serverSettings.Contract.Invoke : "one-to-many-interactions"
                                    ).Split('#')[0].Replace("#", "");

                using (var builder = new LocalStorageBuilder(input.SelectSingleValue("Token"), serverSettings.Contract, Link, state))
                {
                    builder.AllowLio = Tool.IsBool(input.SelectSingleValue("AllowLio"));
                    // Receives the raw StateCodes value, without the cs fallback that the
                    // constructor argument gets.
                    builder.State = input.SelectSingleValue("StateCodes");

                    xmlOutput = builder.BuildXDocument("oneToManySuklCode", input.SelectSingleValue("SuklCode"));
                }
            }
            catch (Exception exc)
            {
                // The caller receives an error document as a normal return value, not an
                // exception.
                Logger.Exception(exc, false, new LoggerParams("xmlInput", input));
                using (var excBilder = new ExceptionBuilder(exc))
                {
                    excBilder.Build();
                    return excBilder.ToXml();
                }
            }
            Logger.ResultAndTrace(new LoggerParams("return", xmlOutput.ToString()));
            return XmlTool.ToXml(xmlOutput);
        }
    }
}
