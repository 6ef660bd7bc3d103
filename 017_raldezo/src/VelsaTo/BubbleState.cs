/*
 * Follows one bubble through three asynchronous assistant requests, add, show and close, each
 * identified by the cookie returned when it was started. ProcessJson picks completion messages out
 * of the assistant's JSON. PerformRequestedAction matches their cookie against the stage cookies
 * and starts the next request. ProcessTick, called on the manager's timer, starts the close once
 * the display time has passed. A failed start, a non-zero call result or a confirmed close ends
 * the bubble by returning Terminal.
 */
using valvivex.lib;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;

namespace raldezo.VelsaTo {
	internal class BubbleState {
		internal enum AutomatState {
			InProcess,
			Terminal
		}

		private static BooleanSwitch ssIntf;
		/// <summary>
		/// Stage cookies start empty and are filled as each request starts, so their presence
		/// records how far the bubble has got. showBubbleTime is set only once the show is
		/// confirmed.
		/// </summary>
		private readonly string addBubbleCookie;
		private string closeBubbleCookie;
		private string showBubbleCookie;
		private DateTime? showBubbleTime;
		public readonly string BubbleId;
		public readonly int Timeout;
		public BubbleState(string bubbleId, int timeout, string addBubbleCookie) {
			BubbleId = bubbleId;
			Timeout = timeout;
			this.addBubbleCookie = addBubbleCookie;
		}
		public override string ToString() {
			return string.Format("BubbleState|{0}|{1}|{2}|{3}", Timeout, addBubbleCookie, closeBubbleCookie, showBubbleCookie);
		}
		internal AutomatState ProcessJson(IBubbleLogicParent parent, string json) {
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+ProcessJson|{DateTime.Now.ToString("o")}|{json}");
			var res = AutomatState.InProcess;
			// Only messages with operation StateCallCustomfunctionAsync and a non-blank
			// asynccookie are acted on; anything else leaves the state InProcess. Invalid JSON
			// throws out of this method.
			JObject response = JObject.Parse(json); var operation = response.SelectToken("operation") as JValue;
			if (operation != null && "StateCallCustomfunctionAsync".Equals("" + operation)) {
				var asynccookie = response.SelectToken("asynccookie") as JValue;
				if (asynccookie != null) {
					var cookie = "" + asynccookie;
					if (!string.IsNullOrWhiteSpace(cookie)) {
						long callResult = -1;
						string errorcode = null;
						var callResultJ = response.SelectToken("callResult") as JValue;
						// A missing or non-integer callResult stays -1, which every stage treats
						// as failure.
						if (callResultJ != null && callResultJ.Type == JTokenType.Integer) {
							callResult = (Int64)callResultJ.Value;
						}

						var errorcodeJ = response.SelectToken("returnParamJson.errorcode") as JValue;
						if (errorcodeJ != null) {
							errorcode = "" + errorcodeJ;
						}
						res = PerformRequestedAction(parent, cookie, callResult, errorcode);
					}
				}
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-ProcessJson|{DateTime.Now.ToString("o")}|{res}|{json}");
			return res;
		}
		internal AutomatState ProcessTick(DateTime tickTime, IBubbleLogicParent parent) {
			var res = AutomatState.InProcess;
			// The close starts only after the show is confirmed, and only once, because a set
			// closeBubbleCookie blocks this branch. Example: shown at 10:00:00 with Timeout 5, the
			// deadline is 10:00:05, so the first tick after that, at most one polling interval
			// later, starts the close.
			if (string.IsNullOrWhiteSpace(closeBubbleCookie) && !string.IsNullOrWhiteSpace(showBubbleCookie) && showBubbleTime != null) {
				var time = showBubbleTime.Value.AddSeconds(Timeout);
				if (time.CompareTo(tickTime) < 0) {
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|CloseBubble|{DateTime.Now.ToString("o")}|{BubbleId}|{time}");
					string cookie;
					var asyncStart = AssistBubbleRawManipulator.CloseBubble(parent, BubbleId, out cookie);
					closeBubbleCookie = cookie;
					// A close that failed to start can never be confirmed, so the bubble ends
					// here. Otherwise it stays InProcess until the close message arrives.
					if (asyncStart != 0) {
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|CloseBubble NOT possible - invalid res|{DateTime.Now.ToString("o")}|{BubbleId}|{asyncStart}");
						res = AutomatState.Terminal;
					}
				}

			}
			return res;
		}

		private AutomatState PerformRequestedAction(IBubbleLogicParent parent, string cookie, long callResult, string error) {
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+PerformRequestedAction|{DateTime.Now.ToString("o")}|{cookie}|{callResult}|{error}");
			var res = AutomatState.InProcess;
			// A cookie that matches no stage leaves the state unchanged. The error value is only
			// logged.
			if (string.Equals(addBubbleCookie, cookie)) {
				parent.CancelAsync(addBubbleCookie);
				if (callResult == 0) {
					//add bubble finished
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ShowBubble|{DateTime.Now.ToString("o")}|{cookie}|{BubbleId}");
					string cookieIn;
					var asyncStart = AssistBubbleRawManipulator.ShowBubble(parent, BubbleId, out cookieIn);
					showBubbleCookie = cookieIn;
					if (asyncStart != 0) {
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ShowBubble NOT possible - invalid res|{DateTime.Now.ToString("o")}|{cookie}|{asyncStart}|{BubbleId}");
						res = AutomatState.Terminal;
					}
				} else {
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ShowBubble NOT possible - invalid callresult|{DateTime.Now.ToString("o")}|{cookie}|{callResult}|{BubbleId}");
					res = AutomatState.Terminal;
				}
			} else if (string.Equals(showBubbleCookie, cookie)) {
				parent.CancelAsync(showBubbleCookie);
				if (callResult == 0) {
					//show bubble finished
					showBubbleTime = DateTime.Now;
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ShowBubble finished success|{DateTime.Now.ToString("o")}|{cookie}|{showBubbleTime}|{BubbleId}");
				} else {
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ShowBubble NOT possible - invalid callresult|{DateTime.Now.ToString("o")}|{cookie}|{callResult}|{BubbleId}");
					res = AutomatState.Terminal;
				}
			} else if (string.Equals(closeBubbleCookie, cookie)) {
				//close bubble finished
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ShowBubble finished|{DateTime.Now.ToString("o")}|{cookie}|{BubbleId}");
				parent.CancelAsync(closeBubbleCookie);
				res = AutomatState.Terminal;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-PerformRequestedAction|{DateTime.Now.ToString("o")}|{res}|{cookie}|{BubbleId}");
			return res;
		}

		#region logging interface

		static BubbleState() {
			var type = typeof(BubbleState);
			ssIntf = new BooleanSwitch(type.Name.ToLowerInvariant(), "Protokoluje rozhranni " + type.ToString(), "1");
		}
		#endregion
	}
}
