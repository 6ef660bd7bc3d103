/*
 * Sends credential and target requests to a server as JSON through an ICgmserverInvoker. Each
 * public method takes a request builder, gets its JObject, and passes it under the fixed context
 * path with its own function name, together with the window handle given to the constructor.
 * Methods that return data wrap the parsed JObject reply in a response wrapper. The rest discard
 * the reply, though it is still parsed.
 */
using System;
using System.Diagnostics;
using VALVIVEX.Tools.cgmserver;
using valvivex.lib.cgmserver;
using Newtonsoft.Json.Linq;

namespace VALVIVEX.Tools.cgmserver
{
    /// <summary>
    /// Komunikace mezi Alcatrazem a Cgmserverem je v JSON.
    /// </summary>
    public class CgmserverAlcatrasPasswordRepository
    {
        /// <summary>
        /// Every function is addressed relative to this path, and the function name is passed to
        /// Invoke as a separate argument.
        /// </summary>
        private const string ALCATRAS_CONTEXT_PATH = "/servercore/alcatraz/";
        private const string ALCATRAS_DELETECREDENTIAL = "deletecredential";
        private const string ALCATRAS_DELETETARGETS = "deletetargets";
        private const string ALCATRAS_GETTARGETS = "gettargets";
        private const string ALCATRAS_LOADCREDENTIAL = "loadcredential";
        private const string ALCATRAS_LOADCREDENTIALUSER = "loadcredentialuser";
        private const string ALCATRAS_SAVECREDENTIAL = "savecredential";
        private const string ALCATRAS_SAVECREDENTIALUSER = "savecredentialuser";
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(CgmserverAlcatrasPasswordRepository).Name.ToLowerInvariant()
                                                        , "Protokoluje rozhranni " + typeof(CgmserverAlcatrasPasswordRepository).ToString(), "1");

        /// <summary>
        /// Window handle that is forwarded unchanged to the invoker on every call.
        /// </summary>
        private int hwnd;
        valvivex.lib.cgmserver.ICgmserverInvoker invoker;

        public CgmserverAlcatrasPasswordRepository(int hwnd, valvivex.lib.cgmserver.ICgmserverInvoker invoker)
        {
            this.hwnd = hwnd;
            this.invoker = invoker;
        }

        public void DeleteCredential(AlcatrasPasswordRequestBuilder alcatrasPasswordRequest)
        {
            var jsonObject = alcatrasPasswordRequest.getObject();
            // The reply is discarded, but InvokeAlcatras still parses it, so a reply that is not a
            // JSON object throws here as well.
            InvokeAlcatras(hwnd, ALCATRAS_DELETECREDENTIAL, jsonObject);            
        }

        public void DeleteTargets(TargetsRequestBuilder request)
        {
            var jsonObject = request.getObject();
            InvokeAlcatras(hwnd, ALCATRAS_DELETETARGETS, jsonObject);
        }

        public GetTargetsResponseWrapper GetTargets(TargetsRequestBuilder request)
        {
            var jsonObject = request.getObject();
            // The wrapper receives the whole parsed reply object.
            return new GetTargetsResponseWrapper(InvokeAlcatras(hwnd, ALCATRAS_GETTARGETS, jsonObject));
        }

        public AlcatrasPasswordResponseWrapper LoadCredential(AlcatrasPasswordRequestBuilder alcatrasPasswordRequest)
        {
            var jsonObject = alcatrasPasswordRequest.getObject();
            return new AlcatrasPasswordResponseWrapper(InvokeAlcatras(hwnd, ALCATRAS_LOADCREDENTIAL, jsonObject));
        }
        public AlcatrasPasswordResponseWrapper LoadCredentialUser(AlcatrasPasswordUserRequestBuilder alcatrasPasswordRequest)
        {
            var jsonObject = alcatrasPasswordRequest.getObject();
            return new AlcatrasPasswordResponseWrapper(InvokeAlcatras(hwnd, ALCATRAS_LOADCREDENTIALUSER, jsonObject));
        }

        public void SaveCredential(raldezo.Alcatraz.cgmserver.SaveCredentialRequestBuilder saveCredentialRequest)
        {
            var jsonObject = saveCredentialRequest.getObject();
            InvokeAlcatras(hwnd, ALCATRAS_SAVECREDENTIAL, jsonObject);            
        }
        public void SaveCredentialUser(raldezo.Alcatraz.cgmserver.SaveCredentialUserRequestBuilder saveCredentialRequest)
        {
            var jsonObject = saveCredentialRequest.getObject();
            InvokeAlcatras(hwnd, ALCATRAS_SAVECREDENTIALUSER, jsonObject);
        }

        /// <summary>
        /// The hwnd parameter shadows the field; each caller passes the field's value.
        /// </summary>
        private JObject InvokeAlcatras(Int32  hwnd, string function, JObject input)
        {
            // JObject.ToString() produces indented JSON text.
            string inp = input.ToString();
            // JObject.Parse throws JsonReaderException when the reply text is not a single JSON
            // object, for example an array or an empty string.
            return JObject.Parse(invoker.Invoke(hwnd, ALCATRAS_CONTEXT_PATH, function, inp));
        }
    }
}
