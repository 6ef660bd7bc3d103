/*
 * Runs a regular expression and returns the chosen capture groups joined with "|", so a caller
 * that only handles strings can take them apart by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace dialogfrmtools {
	[Guid("2B15AFAC-38F2-4155-8778-29DD3B4A6ABE")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class MumpsSupport {
		public String RegexMatch(String regex, String input, String groups) {
			// Every listed name yields exactly one field, and a missing or failed group gives an
			// empty field. For example, pattern (?<a>\d+)-(?<b>\w+) with input "12-ab" and groups
			// "a|b|c" returns "12|ab|".
			var arGroups = groups.Trim().Split('|');
			var m = Regex.Match(input, regex);
			var result = new Queue<String>();
			foreach (var group in arGroups) {
				var g = m.Groups[group];
				if (g != null && g.Success) {
					result.Enqueue(g.Value);
				} else {
					result.Enqueue(string.Empty);
				}
			}
			return string.Join("|", result);
		}
	}
}
