// Stand-in for Gnu.Getopt.Getopt of the outside GNU getopt library for .NET (not served by a registry):
// short options only, with the members db3Updater calls (constructor, getopt(), Optarg, Optopt).
using System;

namespace Gnu.Getopt
{
	/// <summary>
	/// Parses short command line options the way POSIX/GNU getopt(3) does: "-a", grouped "-ab", an argument
	/// attached ("-bvalue") or in the next word ("-b value") for a letter followed by ':' in the option string,
	/// an optional attached argument for "::". "--" ends the options; words that are no options are passed over.
	/// An unknown option or a missing argument gives '?' (':' for a missing argument when the option string
	/// starts with ':') with the letter in Optopt.
	/// </summary>
	public class Getopt
	{
		private readonly string progname;
		private readonly string[] argv;
		private readonly string optstring;
		private int optind;
		private int nextchar;
		private string optarg;
		private int optopt;

		public Getopt(string progname, string[] argv, string optstring)
		{
			this.progname = progname;
			this.argv = argv ?? new string[0];
			this.optstring = optstring ?? string.Empty;
			if (this.optstring.StartsWith("+") || this.optstring.StartsWith("-"))
			{
				this.optstring = this.optstring.Substring(1);
			}
		}

		/// <summary>the argument of the option last returned, or null</summary>
		public string Optarg
		{
			get { return optarg; }
		}

		/// <summary>the option letter that was unknown or lacked its argument</summary>
		public int Optopt
		{
			get { return optopt; }
		}

		/// <summary>
		/// Returns the next option letter, or -1 when there is none left.
		/// </summary>
		public int getopt()
		{
			optarg = null;
			if (nextchar == 0)
			{
				while (optind < argv.Length && !isOption(argv[optind]))
				{
					optind++;
				}
				if (optind >= argv.Length)
				{
					return -1;
				}
				if (argv[optind] == "--")
				{
					optind = argv.Length;
					return -1;
				}
				nextchar = 1;
			}

			string word = argv[optind];
			char c = word[nextchar++];
			bool last = nextchar >= word.Length;
			int pos = c == ':' ? -1 : optstring.IndexOf(c);
			if (pos < 0)
			{
				optopt = c;
				advance(last);
				Console.Error.WriteLine("{0}: invalid option -- {1}", progname, c);
				return '?';
			}

			bool takesArg = pos + 1 < optstring.Length && optstring[pos + 1] == ':';
			bool optionalArg = takesArg && pos + 2 < optstring.Length && optstring[pos + 2] == ':';
			if (!takesArg)
			{
				advance(last);
				return c;
			}
			if (!last)
			{
				optarg = word.Substring(nextchar);
				advance(true);
				return c;
			}
			advance(true);
			if (optionalArg)
			{
				return c;
			}
			if (optind < argv.Length)
			{
				optarg = argv[optind++];
				return c;
			}
			optopt = c;
			if (!optstring.StartsWith(":"))
			{
				Console.Error.WriteLine("{0}: option requires an argument -- {1}", progname, c);
			}
			return optstring.StartsWith(":") ? ':' : '?';
		}

		private static bool isOption(string word)
		{
			return word != null && word.Length > 1 && word[0] == '-';
		}

		private void advance(bool wordDone)
		{
			if (wordDone)
			{
				optind++;
				nextchar = 0;
			}
		}
	}
}
