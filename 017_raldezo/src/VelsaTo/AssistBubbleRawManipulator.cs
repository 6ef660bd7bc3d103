/*
 * Sends add, show and close requests for assist bubbles to a bubble manager through the parent's
 * custom-function call. Each request passes a small JSON object and returns the parent's result
 * code and cookie. The target module name is chosen on every call from the parent's reported host
 * system version. Show and close are traced on entry and exit through a boolean switch that is on
 * by default.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json.Linq;

namespace raldezo.VelsaTo
{
    /// <summary>
    /// Helper, obalujici ladeni toho, jakou skrinku posilame
    /// </summary>
    internal class AssistBubbleRawManipulator
    {
        private const string BUBBLEMANAGER_MODULE_2018 = "bubblemanager";
        private const string BUBBLEMANAGER_MODULE_2019 = "host:bubblemanager";

        public static int AddBubble(IBubbleLogicParent parent, string bubbleId, string title, string skin, string content, string url, out string asyncCookie)
        {
            JObject jsonData = new JObject();
            jsonData.Add("id", new JValue(bubbleId));

            // Optional fields are added only when non-empty, so AddBubble(p, "b1", "Hi", null, "",
            // "u") sends only id, title and url.
            if (!string.IsNullOrEmpty(title))
            {
                jsonData.Add("title", new JValue(title));
            }
            if (!string.IsNullOrEmpty(skin))
            {
                jsonData.Add("skin", new JValue(skin));
            }

            if (!string.IsNullOrEmpty(content))
            {
                jsonData.Add("content", new JValue(content));
            }
            if (!string.IsNullOrEmpty(url))
            {
                jsonData.Add("url", new JValue(url));
            }

            // JObject.ToString() writes indented JSON, so the module receives a multi-line string.
            string jsonMessage = jsonData.ToString();
            return parent.StateCallCustomfunctionAsync(BUBBLEMANAGER_MODULE(parent.BubbleManagerHostSystemVersion), "addBubble", jsonMessage, out asyncCookie);
        }

        public static int CloseBubble(IBubbleLogicParent parent, string bubbleId, out string closeCookie)
        {
            // The + and - markers pair the entry and exit lines, and the "o" round-trip timestamps
            // show how long the call took.
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+CloseBubble|{DateTime.Now.ToString("o")}");
            JObject jsonData = new JObject();
            jsonData.Add("id", new JValue(bubbleId));

            string jsonMessage = jsonData.ToString();
            int result = parent.StateCallCustomfunctionAsync(BUBBLEMANAGER_MODULE(parent.BubbleManagerHostSystemVersion), "closeBubble", jsonMessage, out closeCookie);
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-CloseBubble|{DateTime.Now.ToString("o")}|{closeCookie}|{result}");
            return result;
        }

        public static int ShowBubble(IBubbleLogicParent parent, string bubbleId, out string showCookie)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+ShowBubble|{DateTime.Now.ToString("o")}");
            JObject jsonData = new JObject();
            jsonData.Add("id", new JValue(bubbleId));

            string jsonMessage = jsonData.ToString();
            int result = parent.StateCallCustomfunctionAsync(BUBBLEMANAGER_MODULE(parent.BubbleManagerHostSystemVersion), "showBubble", jsonMessage, out showCookie);
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-ShowBubble|{DateTime.Now.ToString("o")}|{showCookie}|{result}");
            return result;
        }

        /// <summary>
        /// V SPIS4 bubblemanager uz je jako soucast SPIS4 host aplikace.
        /// Primo vyzkousime pritomnost SPIS4 a to pak delame na host:bubblemanager.
        /// Ve vsech jinych pripadech jdeme na komponentu bubblemanager (ve SPIS3 neni host:bubblemanager)
        /// </summary>
        /// <param name="bubbleManagerHostSystemVersion"></param>
        /// <returns></returns>
        private static string BUBBLEMANAGER_MODULE(string bubbleManagerHostSystemVersion)
        {
            // An empty, blank or unparsable version keeps this default.
            string target = BUBBLEMANAGER_MODULE_2018; // default ve vetsine instalaci
            Version v;
            // Spaces are removed and commas become dots, so "1, 0, 0, 9500" parses as 1.0.0.9500.
            if (!string.IsNullOrWhiteSpace(bubbleManagerHostSystemVersion)
                && (Version.TryParse(bubbleManagerHostSystemVersion.Replace(" ", "").Replace(",", "."), out v)))
            {
                // 2019.1
                Version SPIS4 = new Version(1, 0, 0, 9437);     // SPIS3 a zacatek SPIS4 je bezici pod PIS 09039
                // Versions at or above 1.0.0.9437 switch to the host module. For example,
                // 1.0.0.9500 switches, while 1.0.0.9000 stays on the default; so does 1.0, whose
                // unset build and revision compare as lower.
                if (SPIS4.CompareTo(v) <= 0)
                {
                    target = BUBBLEMANAGER_MODULE_2019; // implicitne pouzivam host:bubblemanager => BubbleManagerHostSystemVersion = SystemVersion + imlementace IHostServices
                }
            }
            return target;
        }

        #region Trival methods

        /// <summary>
        /// The switch name is the lowercased class name "assistbubblerawmanipulator". The default
        /// value "1" keeps tracing enabled unless configuration sets the switch to 0.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(AssistBubbleRawManipulator).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(AssistBubbleRawManipulator).ToString()}", "1");

        #endregion Trival methods
    }
}
