/*
 * Classifies one assistant event message by its top-level name and state values. Assistant startup
 * is host/new and patient scan is scanpatient/open. Partner host open or close is host/open or
 * host/close whose annotations.origin equals a fixed value. Each check returns false for a null,
 * blank or literal "null" string, while text that is not a JSON object makes JObject.Parse throw.
 */
using Newtonsoft.Json.Linq;

namespace raldezo.VelsaTo {
	public class VelsatoEventAnalyzer {
		public static bool IsVelsatoInitialized(string json) {
			bool ret = false;
			if (!string.IsNullOrWhiteSpace(json) && !"null".Equals(json)) {
				var jtoken = (JToken)JObject.Parse(json);
				var name = jtoken.SelectToken("name") as JValue;
				var state = jtoken.SelectToken("state") as JValue;
				// Equals on the string literal is case-sensitive and false for non-string values,
				// so a numeric or differently cased name or state never matches.
				if((name != null) && (state != null) && ("host".Equals(name.Value) && ("new".Equals(state.Value)))) {
					ret = true;
				}
			}
			return ret;
		}
		public static bool IsScanPatient(string json) {
			bool ret = false;
			if (!string.IsNullOrWhiteSpace(json) && !"null".Equals(json)) {
				var jtoken = (JToken)JObject.Parse(json);
				var name = jtoken.SelectToken("name") as JValue;
				var state = jtoken.SelectToken("state") as JValue;
				if ((name != null) && (state != null) && ("scanpatient".Equals(name.Value) && ("open".Equals(state.Value)))) {
					ret = true;
				}
			}
			return ret;
		}
		public static bool IsVitaxClosed(string json) {
			bool ret = false;
			if (!string.IsNullOrWhiteSpace(json) && !"null".Equals(json)) {
				JObject parsed = JObject.Parse(json);
				var name = parsed.SelectToken("name") as JValue;
				var state = parsed.SelectToken("state") as JValue;
				if ((name != null) && (state != null) && ("host".Equals(name.Value) && ("close".Equals(state.Value)))) {
					// An event without annotations.origin is not treated as the partner host.
					var keyOrigin = parsed.SelectToken("annotations.origin") as JValue;
					if (keyOrigin != null) {
						if ("vitax".Equals(keyOrigin.Value)) {
							ret = true;
						}
					}
				}
			}
			return ret;
		}
		public static bool IsVitaxInitialized(string json) {
			bool ret = false;
			if (!string.IsNullOrWhiteSpace(json) && !"null".Equals(json)) {
				JObject parsed = JObject.Parse(json);
				var name = parsed.SelectToken("name") as JValue;
				var state = parsed.SelectToken("state") as JValue;
				if ((name != null) && (state != null) && ("host".Equals(name.Value) && ("open".Equals(state.Value)))) {
					var keyOrigin = parsed.SelectToken("annotations.origin") as JValue;
					if (keyOrigin != null) {
						if ("vitax".Equals(keyOrigin.Value)) {
							ret = true;
						}
					}
				}
			}
			return ret;
		}
	}
}
