using valvivex.lib;

namespace raldezo.Messages
{
    /// <summary>
    /// Represents the response of the AisStart method to the valvivexServer.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    public class AisStartResponse : Response, IResponse
    {
        /// <summary>
        /// Initializes a new instance of the AisStartResponse class.
        /// </summary>
        /// <param name="responseString">The response message.</param>
        public AisStartResponse(string responseString) : base(responseString)
        {
        }
    }
}
