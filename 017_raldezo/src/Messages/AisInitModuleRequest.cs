using System;
using valvivex.lib;

namespace raldezo.Messages
{
    /// <summary>
    /// Builder for request for controll valvivex server version of module
    /// </summary>
    public class AisInitModuleRequest : IRequest
    {
        /// <summary>
        /// The text of the request.
        /// </summary>
        private string requestString;

        /// <summary>
        /// Initializes a new instance of the class <see cref="AisInitModuleRequest"/>.
        /// </summary>
        /// <param name="dbId">A valvivex server DB id.</param>
        /// <param name="moduleName">Name of module.</param>
        /// <param name="moduleVersion">Minimal version of module.</param>
        public AisInitModuleRequest(Guid dbId, string moduleName, int moduleVersion)
        {
            this.requestString = String.Format(@"<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><AisInitModule xmlns=""http://cz.valvivex.com/""><DbId>{0}</DbId><ModuleName>{1}</ModuleName><ModuleVersion>{2}</ModuleVersion></AisInitModule></s:Body></s:Envelope>", dbId, moduleName, moduleVersion);
        }

        /// <summary>
        /// Gets the text of the request.
        /// </summary>
        public string RequestString => this.requestString;

        /// <summary>
        /// Gets the SOAP Action that the request uses.
        /// </summary>
        public string SoapAction => "http://cz.valvivex.com/IAuth/AisInitModule";

        /// <summary>
        /// Returns the suitable response instance
        /// </summary>
        /// <param name="responseString">the text from the input stream</param>
        /// <returns></returns>
        public IResponse OpenResponse(string responseString)
             => new AisInitModuleResponse(responseString);

    }
}
