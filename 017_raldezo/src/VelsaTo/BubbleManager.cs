/*
 * Keeps the list of bubbles currently on screen and moves each one through its lifecycle from two
 * sources. A 300 ms timer lets every bubble check whether its display time has run out, and DpJson
 * hands each incoming assistant message to every bubble. StartBubble requests a new bubble and
 * tracks it only when that request starts. A bubble is removed as soon as it reports Terminal. The
 * timer callback, DpJson, StartBubble and Dispose all take bubbleLock, so only one of them changes
 * the list or the bubbles' fields at a time.
 */
using valvivex.lib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace raldezo.VelsaTo {
	internal class BubbleManager: IDisposable {
		private const int POOLING_INTERVAL_MILISECONDS = 300;
		private static BooleanSwitch ssIntf;

		private IBubbleLogicParent parent;
		private IDisposable subscription;
		private List<BubbleState> bubbleStates = new List<BubbleState>();
		private readonly object bubbleLock = new object();

		public BubbleManager(IBubbleLogicParent parent) {
			this.parent = parent;
			// Ticks arrive on a background thread. The Where filter skips ticks while nothing is
			// tracked, and the count is checked again inside the lock. Looping over ToArray lets a
			// finished bubble be removed from the list during the loop.
			subscription = Observable.Interval(TimeSpan.FromMilliseconds(POOLING_INTERVAL_MILISECONDS)).Where(tick => bubbleStates.Count > 0).Subscribe(
				tick => {
					lock (bubbleLock) {
						if (bubbleStates.Count > 0) {
							foreach (var bubbleState in bubbleStates.ToArray()) {
								if (bubbleState.ProcessTick(DateTime.Now, this.parent) == BubbleState.AutomatState.Terminal) {
									Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|bubble is going to close|{DateTime.Now.ToString("o")}|{bubbleState}");
									bubbleStates.Remove(bubbleState);
								}
							}
						}
					}
				},
				(ex) => { ValvivexContainer.FailException(ex, "getPendingAppointmentsSubscription", new StackTrace(true)); }
			);
		}

		public void Dispose() {
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Dispose|{DateTime.Now.ToString("o")}");
			if (subscription != null) {
				try { subscription.Dispose(); } catch (Exception ex) { Trace.WriteLine(ex.ToString()); };
				subscription = null;
			}

			// DateTime.MaxValue lies past any deadline, so every shown bubble that is not yet
			// closing gets a close request. All states are then dropped without waiting for
			// confirmations, and bubbles not yet shown are dropped without a close.
			lock (bubbleLock) {
				if (bubbleStates.Count > 0) {
					foreach (var bubbleState in bubbleStates.ToArray()) {
						bubbleState.ProcessTick(DateTime.MaxValue, parent);
						bubbleStates.Remove(bubbleState);
					}
				}
			}

			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Dispose|{DateTime.Now.ToString("o")}");
		}

		[System.Runtime.InteropServices.DispId(999)]
		public void DpJson(string json) {
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|DpJson|{DateTime.Now.ToString("o")}|{json}");
			try {
				lock (bubbleLock) {
					if (bubbleStates.Count > 0) {
						foreach (var bubbleState in bubbleStates.ToArray()) {
							if (bubbleState.ProcessJson(parent, json) == BubbleState.AutomatState.Terminal) {
								bubbleStates.Remove(bubbleState);
							}
						}
					}
				}
			} catch (Exception ex) { ValvivexContainer.LogException(ex, $"{nameof(BubbleManager)}.{nameof(DpJson)}", new StackTrace(true)); }
		}

		public int StartBubble(string bubbleId, int timeout, string title, string skin, string content, string url) {
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{nameof(StartBubble)}|{DateTime.Now.ToString("o")}|{bubbleId}|{timeout}|{title}|{skin}|{content}|{url}");

			int res;
			lock (bubbleLock) {
				string cookie;
				res = AssistBubbleRawManipulator.AddBubble(parent, bubbleId, title, skin, content, url, out cookie);

				var bubbleState = new BubbleState(bubbleId, timeout, cookie);
				// A non-zero result means the add request did not start, so the state is not
				// tracked and the result goes back to the caller.
				if (res == 0) {
					//started
					bubbleStates.Add(bubbleState);
				}
			}

			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{nameof(StartBubble)}|{DateTime.Now.ToString("o")}|{bubbleId}|{timeout}|{title}|{skin}|{content}|{url}");
			return res;
		}


		#region loging interface

		static BubbleManager() {
			var type = typeof(BubbleManager);
			ssIntf = new BooleanSwitch(type.Name.ToLowerInvariant(), "Protokoluje rozhranni " + type.ToString(), "1");
		}
		#endregion

	}
}
