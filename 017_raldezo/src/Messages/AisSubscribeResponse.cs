using valvivex.lib;

namespace raldezo.Messages
{
    /// <summary>
    /// Represents the response of the AisSubscribe method to the valvivexServer.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    public class AisSubscribeResponse : Response, IResponse
    {
        /// <summary>
        /// Initializes a new instance of the class with input string.
        /// </summary>
        /// <param name="responseString">The response message.</param>
        public AisSubscribeResponse(string responseString) : base(responseString)
        {
        }
    }
}
