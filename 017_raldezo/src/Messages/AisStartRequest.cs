using System;
using valvivex.lib;
using raldezo.Common;
using System.Text;

namespace raldezo.Messages
{
    /// <summary>
    /// Represents an AisStart request.
    /// </summary>
    public class AisStartRequest : IRequest
    {
        /// <summary>
        /// The text of the request.
        /// </summary>
        private string requestString;

        /// <summary>
        /// Initializes a new instance of the AisStartRequest class.
        /// </summary>
        /// <param name="dbId">The database id.</param>
        /// <param name="serial">The serial number</param>
        /// <param name="key">The cypher key.</param>
        /// <param name="productCodes">The product codes.</param>
        public AisStartRequest(Guid dbId, string serial, string key, string[] productCodes)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat(@"<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><AisStart xmlns=""http://cz.valvivex.com/""><dbId>{0}</dbId><serial>{1}</serial><key>{2}</key>", dbId, serial, key);

            builder.Append(@"<productCode xmlns:a=""http://schemas.microsoft.com/2003/10/Serialization/Arrays"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">");
            foreach (string productCode in productCodes)
            {
                builder.AppendFormat("<a:string>{0}</a:string>", productCode);
            }

            builder.Append(@"</productCode></AisStart></s:Body></s:Envelope>");

            this.requestString = builder.ToString();
        }

        /// <summary>
        /// Gets the text of the request.
        /// </summary>
        public string RequestString => this.requestString;

        /// <summary>
        /// Gets the SOAP Action that the request uses.
        /// </summary>
        public string SoapAction => "http://cz.valvivex.com/IAuth/AisStart";

        /// <summary>
        /// Returns the suitable response instance
        /// </summary>
        /// <param name="responseString">the text from the input stream</param>
        /// <returns></returns>
        public IResponse OpenResponse(string responseString)
             => new AisStartResponse(responseString);
    }
}
