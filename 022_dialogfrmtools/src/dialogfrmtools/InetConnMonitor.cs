/*
 * Checks whether servers answer a ping, without blocking the COM caller. TestServer starts an
 * asynchronous ping and uses the host string as the user state. The completion handler files the
 * latest result under that host in lowercase. GetServerStatus later looks that result up and turns
 * it into a number, which the caller polls until it changes. Close disposes the shared Ping, and
 * after that no further tests can be started.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace dialogfrmtools {

	[Guid("3D083ADF-2F35-4607-82CE-65BC91EE64EC")]
	[ComVisible(true)]
	public class InetConnMonitor {
		/// <summary>
		/// The numeric values 0, 1 and 2 are what GetServerStatus returns to COM callers.
		/// </summary>
		private enum ResponseStatus {
			NoResponseYet,
			Error,
			Reply
		}

		private Ping ping;
		/// <summary>
		/// Holds only the latest completed ping for each host, keyed in lowercase.
		/// </summary>
		private SortedDictionary<string, PingCompletedEventArgs> responses = new SortedDictionary<string, PingCompletedEventArgs>();

		public InetConnMonitor() {
			ping = new Ping();
			ping.PingCompleted += ping_PingCompleted;
		}

		public void Close() {
			ping.Dispose();
		}

		/// <summary>
		/// Lookup ignores case, so "Host" and "host" share one entry. The result is 0 until a ping
		/// has completed, 1 if it completed without a reply object, and 2 if a reply exists. A
		/// reply can still carry a failed status such as a timeout.
		/// </summary>
		public int GetServerStatus(string host) {
			int res = (int)ResponseStatus.NoResponseYet;
			var hostNo = host.ToLowerInvariant();
			PingCompletedEventArgs e;
			bool found;
			lock (responses) {
				found = responses.TryGetValue(hostNo, out e);
			}
			if (found) {
				res = (int)ResponseStatus.Error;
				var sb = new StringBuilder();
				sb.AppendFormat("ping_PingCompleted\r\n");
				sb.AppendFormat("UserState: {0}\r\n", e.UserState);
				sb.AppendFormat("Cancelled: {0}\r\n", e.Cancelled);
				sb.AppendFormat("Error: {0}\r\n", e.Error);
				sb.AppendFormat("Reply: {0}\r\n", e.Reply);
				if (e.Reply != null) {
					res = (int)ResponseStatus.Reply;
					sb.AppendFormat("Address: {0}\r\n", e.Reply.Address);
					sb.AppendFormat("Buffer: {0}\r\n", e.Reply.Buffer);
					sb.AppendFormat("Options: {0}\r\n", e.Reply.Options);
					sb.AppendFormat("RoundtripTime: {0}\r\n", e.Reply.RoundtripTime);
					sb.AppendFormat("Status: {0}\r\n", e.Reply.Status);
				}
				sb.AppendFormat("UserState: {0}\r\n", e.UserState);
			}
			return res;
		}

		/// <summary>
		/// A Ping instance allows only one pending SendAsync at a time, so a new test must wait
		/// until the previous one has completed.
		/// </summary>
		public void TestServer(string server) {
			ping.SendAsync(server, server);
		}

		private void ping_PingCompleted(object sender, PingCompletedEventArgs e) {
			// Cancelled pings are dropped, so an earlier result for that host stays in place.
			if (!e.Cancelled) {
				string serverNo = (e.UserState).ToString().ToLowerInvariant();
				lock (responses) {
					if (responses.ContainsKey(serverNo)) {
						responses[serverNo] = e;
					} else {
						responses.Add(serverNo, e);
					}
				}
			}
		}
	}
}
