/*
 * Collects publicKey, publicKeyThumbprint and target into one JObject, which getObject returns
 * without copying. Each setter uses JObject.Add, which throws if the same key is set a second
 * time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALVIVEX.Tools.cgmserver
{
    public class AlcatrasPasswordRequestBuilder
    {
        private JObject obj;

        public AlcatrasPasswordRequestBuilder()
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
    }
}
