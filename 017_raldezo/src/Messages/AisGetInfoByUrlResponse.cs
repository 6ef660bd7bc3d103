using System;
using System.IO;
using System.Text;
using System.Xml;
using valvivex.lib;

namespace raldezo.Messages
{
    /// <summary>
    /// Represents the response of the AisGetInfoByUrl method to the valvivexServer.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    class AisGetInfoByUrlResponse : Response, IAisGetInfoByUrlResponse
    {
        /// <summary>
        /// The SOAP action that must be used when sending this request.
        /// </summary>
        public const string SOAP_ACTION = @"http://cz.valvivex.com/IAuth/AisGetInfoByUrl";

        /// <summary>
        /// Initializes a new instance of the AisGetInfoByUrlResponse class.
        /// </summary>
        /// <param name="outStream">The response message.</param>
        public AisGetInfoByUrlResponse(string outStream)
            : base(outStream)
        { }

        /// <summary>
        /// Gets the database id.
        /// </summary>
        public Guid AisDbId
        {
            get
            {
                Guid value = Guid.Empty;
                XmlNode node = this.doc.SelectSingleNode(@"/s:Envelope/s:Body/c:AisGetInfoByUrlResponse/c:AisDbId/text()", this.mgr);
                if (node != null)
                {
                    string tmpValue = node.Value;
                    if (tmpValue != null)
                    {
                        try
                        {
                            value = new Guid(tmpValue.Trim());
                        }
                        catch (Exception ex)
                        {
                            ValvivexContainer.LogException(ex, "Selhalo hledani AisDbId v xml");
                        }
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the response is successful.
        /// </summary>
        public bool IsSuccesful
        {
            get
            {
                bool isSuccesful = false;
                XmlNode node = this.doc.SelectSingleNode(@"/s:Envelope/s:Body/c:AisGetInfoByUrlResponse/c:AisGetInfoByUrlResult/text()", this.mgr);
                if (node != null)
                {
                    string tmpValue = node.Value;
                    if (tmpValue != null)
                    {
                        isSuccesful = XmlConvert.ToBoolean(tmpValue.Trim());
                    }
                }

                return isSuccesful;
            }
        }

        /// <summary>
        /// Gets the server name.
        /// </summary>
        public string ServerName
        {
            get
            {
                string value = null;
                XmlNode node = this.doc.SelectSingleNode(@"/s:Envelope/s:Body/c:AisGetInfoByUrlResponse/c:ServerName/text()", this.mgr);
                if (node != null)
                {
                    string tmpValue = node.Value;
                    if (tmpValue != null)
                    {
                        value = tmpValue.Trim();
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Gets the server port.
        /// </summary>
        public string ServerPort
        {
            get
            {
                string value = null;
                XmlNode node = this.doc.SelectSingleNode(@"/s:Envelope/s:Body/c:AisGetInfoByUrlResponse/c:ServerPort/text()", this.mgr);
                if (node != null)
                {
                    string tmpValue = node.Value;
                    if (tmpValue != null)
                    {
                        value = tmpValue.Trim();
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Generates the request string.
        /// </summary>
        /// <param name="AisType">Type of the ais.</param>
        /// <param name="AisUrl">The ais URL.</param>
        public static string GenerateRequestString(string AisType, string AisUrl)
        {
            StringBuilder response = new System.Text.StringBuilder();

            response.AppendFormat(@"<s:Envelope xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><AisGetInfoByUrl xmlns=""http://cz.valvivex.com/""><AisType>{0}</AisType><AisUrl>{1}</AisUrl></AisGetInfoByUrl></s:Body></s:Envelope>", AisType, AisUrl);

            return response.ToString();
        }

        /// <summary>
        /// Writes the response.
        /// </summary>
        /// <param name="aisGetInfoByUrlResponse">The ais get information by URL response.</param>
        /// <param name="sa">The sa.</param>
        internal static void WriteResponse(IAisGetInfoByUrlResponse aisGetInfoByUrlResponse, Stream sa)
        {
            Response.WriteResponse(aisGetInfoByUrlResponse, sa, (System.Xml.XmlWriter w) =>
            {
                w.WriteElementString(@"ServerName", aisGetInfoByUrlResponse.ServerName);
                w.WriteElementString(@"ServerPort", aisGetInfoByUrlResponse.ServerPort);
                w.WriteElementString(@"AisDbId", aisGetInfoByUrlResponse.AisDbId.ToString());
            });
        }
    }
}
