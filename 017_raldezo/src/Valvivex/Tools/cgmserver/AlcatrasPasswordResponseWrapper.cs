/*
 * Reads encryptedPassword and login from a JSON response object. Either getter returns null when
 * its key is missing, is not a plain value, or holds something other than a string.
 */
using Newtonsoft.Json.Linq;

namespace VALVIVEX.Tools.cgmserver
{
    public class AlcatrasPasswordResponseWrapper
    {
        private JObject obj;

        public AlcatrasPasswordResponseWrapper(JObject obj)
        {
            this.obj = obj;
        }

        public string getEncryptedPassword()
        {
            JValue value = obj.GetValue("encryptedPassword") as JValue;
            if (value == null)
                return null;

            return value.Value as string;
        }

        public string getLoginName()
        {
            JValue value = obj.GetValue("login") as JValue;
            if (value == null)
                return null;

            return value.Value as string;
        }
    }
}
