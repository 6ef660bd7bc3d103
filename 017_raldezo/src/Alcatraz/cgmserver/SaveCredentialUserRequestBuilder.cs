/*
 * Builds a credential-save request for a particular user. It delegates to
 * SaveCredentialRequestBuilder and adds authUserId and userId directly onto the same JObject.
 * Every setter adds a property, so calling any setter twice throws from JObject.Add.
 */
using valvivex.lib.cgmserver;
using Newtonsoft.Json.Linq;

namespace raldezo.Alcatraz.cgmserver
{
    public class SaveCredentialUserRequestBuilder
    {
        private SaveCredentialRequestBuilder inner;

        public SaveCredentialUserRequestBuilder()
        {
            inner = new SaveCredentialRequestBuilder();
        }

        public JObject getObject()
        {
            return inner.getObject();
        }

        public void setLoginName(string value)
        {
            inner.setLoginName(value);
        }

        public void setPassword(string value)
        {
            inner.setPassword(value);
        }
        
        internal void setAuthUserId(string value)
        {
            // Written into the inner builder's live object, so it appears in what getObject
            // returns.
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
