/*
 * Reads the target names out of a JSON response that holds a targets array of objects.
 */
using Newtonsoft.Json.Linq;

namespace VALVIVEX.Tools.cgmserver
{
    public class GetTargetsResponseWrapper
    {
        private JObject obj;

        public GetTargetsResponseWrapper(JObject obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Returns null when targets is missing or is not an array. An item that is not an object,
        /// or has no string target, leaves null in its slot, so [{target: a}, 5] gives a and null.
        /// </summary>
        internal string[] GetTargets()
        {
            string[] res = null;

            JArray jarr = obj.GetValue("targets") as JArray;
            if (jarr != null)
            {
                res = new string[jarr.Count];
                for (int i = 0; i < jarr.Count; i++)
                {
                    JObject itemObj = jarr[i] as JObject;
                    if (itemObj != null)
                    {
                        JValue target = itemObj.GetValue("target") as JValue;
                        string s = (target != null) ? target.Value as string : null;
                        res[i] = s;
                    }
                }
            }
            return res;
        }
    }
}
