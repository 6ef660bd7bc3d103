/*
 * Formats trace messages as pipe-separated lines and writes them to System.Diagnostics.Trace only
 * when the "PDFView" switch is enabled. The exception and stream overloads turn their payload into
 * a string and pass it to the four-argument string overload, which alone checks the switch and
 * writes. Each overload swallows any exception, so logging never interrupts the caller.
 */
using System;
using System.Text;
using System.IO;

namespace PDFView
{
	public static class TraceHelper
	{
		public static void WriteLine(object holder, string sign, string message)
		{
			WriteLine(holder, sign, message, "");
		}
		public static void WriteLine(object holder, string sign, string message, string data)
		{
			try
			{
				if (ssIntf.Enabled)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("[PDFView]");						//prepínač
					sb.Append("|");
					string sholder = holder.GetType().ToString();
					// Split always yields at least one part, so the last part is the type name
					// without its namespace, e.g. "PDFView.Viewer" becomes "Viewer".
					string[] holderTypeNameParts = holder.GetType().ToString().Split('.');
					if (holderTypeNameParts.Length > 0)
					{
						sholder = holderTypeNameParts[holderTypeNameParts.Length - 1];
					}
					sb.Append(sholder);							//objekt
					sb.Append("|");
					// The "s" format gives local time in sortable ISO form.
					sb.Append(DateTime.Now.ToString("s"));
					sb.Append("|");
					// Sign and message are joined without a separator.
					sb.Append(sign);							//+/*-
					sb.Append(message);							//INIT
					if (!string.IsNullOrEmpty(data))
					{
						sb.Append("|");
						sb.Append(data);						//&XXX
					}
					System.Diagnostics.Trace.WriteLine(sb.ToString());
				}
			}
			catch { } // cokoliv se stane, nenarušíme běh aplikace logovaním.
		}
		public static void WriteLine(object holder, string sign, string message, Exception e)
		{
			try
			{
				if (e == null)
				{
					WriteLine(holder, sign, message, "Není předána exception");
				}
				else
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(e.GetType().FullName);			//TypException
					sb.Append("|");
					sb.Append(e.Message);						//Text chyby
					sb.Append("|");
					if(e.StackTrace!=null) sb.Append(e.StackTrace.Trim());	//Stack trace
					WriteLine(holder, sign, message, sb.ToString());	//zavolá WriteLine s Ex
					if (e.InnerException != null)
					{
						// Recursion writes one extra line per nesting level, with
						// "|InnerException" appended once more at each level.
						WriteLine(holder, sign, message + "|InnerException", e.InnerException);
					}
				}
			}
			catch { } // cokoliv se stane, nenarušíme běh aplikace logovaním.
		}
		public static void WriteLine(object holder, string sign, string message, string data1, Stream data2)
		{
			try
			{
				string sdata = "";
				// Rewinding before and after reading leaves the stream at position 0 for the
				// caller; the stream must support seeking.
				data2.Seek(0, SeekOrigin.Begin);
				byte[] ssdata = new byte[data2.Length];
				if (data2.Length >= Int32.MaxValue)
				{
					sdata = "Neumím zalogovat dlouhý stream.";
				}
				else
				{
					data2.Read(ssdata, 0, (int)data2.Length);
					// Content is decoded as UTF-8 text.
					sdata = Encoding.UTF8.GetString(ssdata);
				}
				data2.Seek(0, SeekOrigin.Begin);
				if (!string.IsNullOrEmpty(data1))
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(data1);
					sb.Append("|");
					sb.Append(sdata);
					WriteLine(holder, sign, message, sb.ToString());
				}
				else
				{
					WriteLine(holder, sign, message, sdata);
				}
				// cokoliv se stane, nenarušíme běh aplikace logovaním.
			}
			catch { }
		}
		/// <summary>
		/// The third argument "1" makes the switch enabled by default unless configuration
		/// overrides it.
		/// </summary>
		private static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch("PDFView","Protokoluje eDokument","1");
	}
}
