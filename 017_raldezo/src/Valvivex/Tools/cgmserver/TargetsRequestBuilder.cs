/*
 * Builds the JSON body of a targets request from publicKey, publicKeyThumbprint, target and
 * userId. getObject returns the same JObject that the setters fill, and setting one key twice
 * makes JObject.Add throw.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALVIVEX.Tools.cgmserver
{
    public class TargetsRequestBuilder
    {
        private JObject obj;

        public TargetsRequestBuilder()
        {
            obj = new JObject();
        }

        public JObject getObject()
        {
            return obj;
        }

        internal void setPublicKey(string value)
        {
            obj.Add("publicKey", value);
        }

        internal void setPublicKeyThumbprint(string value)
        {
            obj.Add("publicKeyThumbprint", value);
        }

        internal void setTarget(string value)
        {
            obj.Add("target", value);
        }

        internal void setUserId(string zamId)
        {
            obj.Add("userId", zamId);
        }
    }
}
