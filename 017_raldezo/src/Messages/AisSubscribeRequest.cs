using System;
using valvivex.lib;
using System.Text;

namespace raldezo.Messages
{
    /// <summary>
    /// Represents a AisSubscribe request.
    /// </summary>
    public class AisSubscribeRequest : IRequest
    {
        /// <summary>
        /// The text of the request.
        /// </summary>
        private string requestString;

        /// <summary>
        /// Initializes a new instance of the <see cref="AisSubscribeRequest"/>.
        /// </summary>
        /// <param name="AisType">Type of the ais.</param>
        /// <param name="AisUrl">The ais URL.</param>
        /// <param name="Certificate">The certificate.</param>
        public AisSubscribeRequest(string AisType, string AisUrl, string Certificate)
        {
            StringBuilder builder = new System.Text.StringBuilder();

            builder.AppendFormat(@"<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><AisSubscribe xmlns=""http://cz.valvivex.com/""><AisType>{0}</AisType><AisUrl>{1}</AisUrl><Certificate>{2}</Certificate></AisSubscribe></s:Body></s:Envelope>", AisType, AisUrl, Certificate);

            this.requestString = builder.ToString();
        }

        /// <summary>
        /// Gets the text of the request.
        /// </summary>
        public string RequestString => this.requestString;

        /// <summary>
        /// Gets the SOAP Action that the request uses.
        /// </summary>
        public string SoapAction => "http://cz.valvivex.com/IAuth/AisSubscribe";

        /// <summary>
        /// return an instance of the Response
        /// </summary>
        /// <param name="responseString">the text from the input stream</param>
        /// <returns></returns>
        public IResponse OpenResponse(string responseString)
            => new AisSubscribeResponse(responseString);
    }
}
