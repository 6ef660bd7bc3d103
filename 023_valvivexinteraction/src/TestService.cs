using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using valvivex.interaction.logger;
using valvivex.interaction.Tools;

namespace valvivex.interaction
{
    /// <summary>
    /// Zkouška a ping serveru interakcí, který vstupní XML přidělí (stejné klíče jako HighestInteraction).
    /// Send pošle zkušební dotaz na nejvyšší interakci léků ze vstupu (bez formuláře čekání) a vrátí
    /// HTTP stav; Ping zjistí dostupnost kořene API serveru (GET) a vrátí jeho HTTP stav.
    /// </summary>
    [ComVisible(false)]
    internal class TestService : IDisposable
    {
        private Xml Input { get; set; }
        private Xml Output { get; set; }

        public TestService(IStream xmlInput) : this(new Xml(xmlInput)) { }

        public TestService(string xmlInput) : this(new Xml(xmlInput)) { }

        private TestService(Xml xmlInput)
        {
            Logger.Method();
            Input = xmlInput;
        }

        public void Dispose()
        {
            Input = null;
            Logger.Result();
        }

        public int Send()
        {
            using (var service = new HighestInteractionService(Input, true))
            {
                int result = service.Send();
                Output = service.Output;
                return result;
            }
        }

        public int Ping()
        {
            Logger.Method();
            int result;
            try
            {
                using (var serverSettings = new ServerSettings(Input))
                using (var requestSettings = new RequestSettings { RequestMethod = RequestMethod.GET, ApiMethod = "", TimeOut = Tool.ToInt(Input.SelectSingleValue("Timeout"), 30000) })
                using (var httpSender = new HttpSender())
                {
                    result = httpSender.JsonSend(serverSettings, requestSettings)?.HttpStatus ?? -1;
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, false);
                result = -1;
            }
            Logger.Result(new LoggerParams("return", result));
            return result;
        }

        public void ToIStream(IStream xmlOutput)
        {
            StreamConventor.StringToIStream(xmlOutput, ToXml());
        }

        public string ToXml()
        {
            return Output?.ToString();
        }
    }
}
