using valvivex.lib;

namespace raldezo.Messages
{
    /// <summary>
    /// Represents the response of the AisInitModule method to the valvivexServer.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    public class AisInitModuleResponse : Response, IResponse
    {
        /// <summary>
        /// Initializes a new instance of the class cointaining response string.
        /// </summary>
        /// <param name="responseString">The response message.</param>
        public AisInitModuleResponse(string responseString)
             : base(responseString)
        {
        }
    }
}
