using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Galnobex.Tools.logger
{
	[ComVisible(false)]
	internal class LoggerTraceListener : IDisposable
	{

		private static string modulename { get; } = "TraceListner_" + Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace(".", "_");

		#region FileHandler
		/// <summary>
		/// Kontrola na prekroceni velikosti souboru
		/// </summary>
		private Boolean DetermineOverQuota()
		{
			Boolean quotedetected = false;

			if (circularStream.IsOverQuota)
			{
				circularStream.Flush();
				circularStream.SwitchFiles();
				quotedetected = true;
			}

			if (circularStream.stream.Opened != DateTime.Today)
			{
				circularStream.Flush();
				circularStream.SwitchFiles();
				quotedetected = true;
			}

			return quotedetected;
		}
		#endregion

		/**********************************************************/

		/// <summary>
		/// Název jména souboru v případě, že není definován, tak se použije nastavení výchozího jména
		/// </summary>
		public String DefaultTraceFile { get; private set; } = "{0}.log";

		/// <summary>
		/// aktivni stream pro logovani, je to de facto stream do souboru.
		/// </summary>
		public static LoggerStream circularStream = null;

		private static readonly Object streamLock = new Object();
		private static Int32 instanceCount = 0;
		private Boolean disposed = false;

		/// <summary>
		/// Loger do zadaneho souboru.
		/// </summary>
		/// <param name="file">je jen ten file name protoze full name je dano projektem</param>
		public LoggerTraceListener(String file)
		{
			lock (streamLock)
			{
				circularStream?.Dispose();
				circularStream = new LoggerStream(file);


				circularStream.SwitchFiles(false);
				instanceCount++;
			}
		}

		/// <summary>
		/// Loger pro ladění aplikace (Trace methody).
		/// </summary>
		public LoggerTraceListener()
		{
			lock (streamLock)
			{
				circularStream?.Dispose();
				circularStream = new LoggerStream(String.Format(DefaultTraceFile, (Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace(".", "_"))));

				circularStream.SwitchFiles(false);
				instanceCount++;
			}
		}

		/// <summary>
		/// Zapise hlaseni do streamu
		/// </summary>
		private void WriteToStream(String message, Boolean newLine = true)
		{
			Byte[] data;
			if (newLine)
			{
				data = Encoding.Default.GetBytes(message + Environment.NewLine);
			}
			else
			{
				data = Encoding.Default.GetBytes(message);
			}

			circularStream.Seek(0, SeekOrigin.End);
			circularStream.Write(data, 0, data.Length);
			DetermineOverQuota();
		}

		/// <summary>
		/// Writes the type name and value of the object followed by '\n'.
		/// </summary>
		public void WriteLine(Object o)
		{
			this.WriteFormat("{0},{1}", o.GetType().Name, o.ToString());
		}

		/// <summary>
		/// The same as WriteLine but before using string.Format().
		/// </summary>
		public void WriteFormat(String message, params Object[] args)
		{
			String formatted = String.Format(message, args);
			this.WriteLine(formatted);
		}

		/// <summary>
		/// Writes the message without '\n'.
		/// </summary>
		public void Write(String message)
		{
			this.WriteToStream(message, false);
		}

		/// <summary>
		/// The same as Write but writes also '\n'.
		/// </summary>
		public void WriteLine(String message)
		{
			this.WriteToStream(message, true);
		}

		public void Dispose()
		{
			lock (streamLock)
			{
				if (disposed)
				{
					return;
				}
				disposed = true;
				instanceCount--;
				if (instanceCount == 0 && circularStream != null)
				{
					circularStream.Dispose();
					circularStream = null;
				}
			}
		}
	}
}
