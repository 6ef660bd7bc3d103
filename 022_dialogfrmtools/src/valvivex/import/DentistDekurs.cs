/*
 * A dentist's treatment note (dekurz) as the dental program hands it over, to be put into the host's own
 * free-text record. Nothing in the code tells the dental note's format beyond that it comes as text; it is taken
 * as the note's plain text, and ConvertToPcDoktor gives it back in the host's text form, with Windows line breaks.
 */
using System;
using System.Text.RegularExpressions;

namespace valvivex.import
{
	public class DentistDekurs
	{
		private readonly string blob;

		public DentistDekurs(string blob)
		{
			this.blob = blob;
		}

		public string ConvertToPcDoktor()
		{
			return Regex.Replace(blob, "\r\n|\r|\n", "\r\n");
		}
	}
}
