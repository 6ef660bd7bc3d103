/*
 * Wraps one parsed JSON event object and reads named fields from it. TryParse parses a string and
 * builds a wrapper only when its "type" field matches one fixed value; otherwise it returns false
 * with a null wrapper. The getters read "error" and "callid" from the top level, and the error
 * message, module error code and whole return payload from a nested "json" object, each returning
 * a fallback when a field is absent.
 */
using Newtonsoft.Json.Linq;

namespace raldezo.VelsaTo {
  public class AsyncEventWrapper {
    JObject json;

    public AsyncEventWrapper(JObject json) {
      this.json = json;
    }

    public int GetCallResult() {
      JToken token = json.GetValue("error") as JValue;
      // A missing "error" field, or one that is not a plain value, yields -999 rather than an
      // exception.
      if (token == null)
        return -999;
      return System.Convert.ToInt32(((JValue)token).Value);
    }

    public string GetErrorMessage() {
      string s = null;
      JObject jObject = json.GetValue("json") as JObject;
      if (jObject != null) {
        JToken token = jObject.GetValue("errormessage") as JValue;
        if (token != null)
          s = ((JValue)token).Value as string;
      }
      // A missing nested object, a missing field or a non-string value all give an empty string.
      if (s == null)
        return "";
      return s;
    }

    public string GetModuleErrorCode() {
      string s = null;
      JObject jObject = json.GetValue("json") as JObject;
      if (jObject != null) {
        JToken token = jObject.GetValue("moduleerrorcode") as JValue;
        if (token != null)
          s = ((JValue)token).Value as string;
      }
      if (s == null)
        return "";
      return s;
    }

    public string GetRawAssistAsyncCookie() {
      JToken token = json.GetValue("callid") as JValue;

      if (token == null)
        return null;

      return ((JValue)token).Value as string;
    }

    public string GetReturnParamJson() {
      JToken token = json.GetValue("json") as JObject;

      // Returns the text "null", not a null reference, when "json" is absent or not an object.
      if (token == null)
        return "null";

      return token.ToString();
    }

    public override string ToString() {
      return string.Format("AsyncEventWrapper:{0}", json);
    }

    internal static bool TryParse(string json, out AsyncEventWrapper asyncEvent) {
      // JObject.Parse throws on malformed text or a non-object root, so this method can throw
      // instead of returning false.
      JObject jObject = JObject.Parse(json);

      JToken token = jObject.GetValue("type") as JValue;
      string type = (token != null) ? ((JValue)token).Value as string : null;

      // Ordinal, case-sensitive comparison; a missing type gives false.
      bool isExpectedClass = "customfunctioncallbackfunction".Equals(type);

      if (isExpectedClass) {
        asyncEvent = new AsyncEventWrapper(jObject);
        return isExpectedClass;
      }

      asyncEvent = null;
      return isExpectedClass;
    }
  }
}
