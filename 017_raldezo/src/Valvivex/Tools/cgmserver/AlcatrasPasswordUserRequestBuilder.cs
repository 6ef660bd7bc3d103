/*
 * Builds the password request JSON by adding authUserId and userId to the JObject owned by the
 * inner password builder. getObject returns that live object, so setters called afterwards still
 * change it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALVIVEX.Tools.cgmserver
{
    public class AlcatrasPasswordUserRequestBuilder
    {
        private AlcatrasPasswordRequestBuilder inner;

        public AlcatrasPasswordUserRequestBuilder()
        {
            inner = new AlcatrasPasswordRequestBuilder();
        }

        public JObject getObject()
        {
            return inner.getObject();
        }

        /// <summary>
        /// JObject.Add throws if the key already exists, so each setter may be called only once per
        /// builder.
        /// </summary>
        public void setAuthUserId(string value)
        {
            inner.getObject().Add("authUserId", value);
        }

        internal void setPublicKey(string value)
        {
            inner.setPublicKey(value);
        }

        internal void setPublicKeyThumbprint(string value)
        {
            inner.setPublicKeyThumbprint(value);
        }

        internal void setTarget(string value)
        {
            inner.setTarget(value);
        }

        internal void setUserId(string value)
        {
            inner.getObject().Add("userId", value);
        }
    }
}
