using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Galnobex.Tools.logger
{
	[ComVisible(false)]
	class LoggerCleaner : IDisposable
	{
		private IAsyncResult asynchResultCompress { get; set; }
		private IAsyncResult asynchResultFind { get; set; }

		private object callback { get; set; }

		private delegate void CompressLogCallback(string filename, LoggerStream stream, bool compressCurrentFile = true);
		public void CompressAndCleanLog(LoggerStream logStream, string logFile,  bool compressCurrentFile = true)
		{
			if (LoggerSettings.Settings.CompressLog)
			{
				CompressLogCallback callback = CompressAndClean;
				this.callback = callback;
				asynchResultCompress = callback.BeginInvoke(logFile, logStream, compressCurrentFile, null, null);
			}
		}

		private delegate void FindOldLogsCallback();
		public void FindAndCompressOldLog()
		{
			if (LoggerSettings.Settings.CompressLog)
			{
				FindOldLogsCallback callback = FindAndCompressOldLogs;
				this.callback = callback;
				asynchResultFind = callback.BeginInvoke(null, null);
			}
		}

		private static void FindAndCompressOldLogs()
		{
			if (string.IsNullOrEmpty(LoggerSettings.Settings.PathLog))
				return;

			string fileNameOrigin = string.Format("{0}.log", Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace(".", "_"));

			for (int i = 1; i <= LoggerSettings.Settings.LogDeleteAfterDay; i++) // Kontroluješ logy od času, který je uveden v nastavení LogDeleteAfterDay
			{
				// Maska pro uvažovaný starý log
				string filter = string.Format("{0}_{1}*", Path.GetFileNameWithoutExtension(fileNameOrigin), DateTime.Today.AddDays(-i).ToString("yyyyMMdd"));

				string[] fileNames = Directory.GetFiles(LoggerSettings.Settings.PathLog, filter + ".log");  // Jen .log soubory (i soubory, dokud nejsou zkomprimovány na .zip)

				foreach (string fileName in fileNames)
				{
					// Získám bázi názvu souboru bez datumu
					string logName = Path.GetFileNameWithoutExtension(string.Format("{0}.log", Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace(".", "_")));
					// logName je například Galnobex_GlobalConnections_EX (bez datum a časového markeru) - a to jsou 2 informace, které potřebuju pro novou komprimaci.

					// V ziskane logName je datum promazan, prevedu na 'Pattern' a pak znovu na 'filename'
					// A vrati mi jmeno souboru na stejnem miste, ale s priponou ZIP, .
					string logNamePattern = string.Format("{0}_{1}", Path.GetFileNameWithoutExtension(logName), DateTime.Today.AddDays(-i).ToString("yyyyMMdd"));
					string fileLogName = logNamePattern.Replace("*", "");
					string filePath = Path.GetDirectoryName(fileName);
					fileLogName = string.Format("{0}\\{1}_{2}.zip", filePath, fileLogName, LoggerSettings.Settings.CurrentFile(filePath + "\\" + fileLogName, 
						logNamePattern, ".zip"), i);

					// Získám informace z logu
					CompressLog(fileName, fileLogName);
				}
			}
		}

		private static void CompressAndClean(string filename, LoggerStream loggerStream,bool compressCurrentFile = true)
		{
			if (LoggerSettings.Settings.CompressLog)
			{
				if (compressCurrentFile) // Pokud je nastavena komprimace a parametr je TRUE, tak udělám i komprimaci vybraného logu 
				{
					string fileLogName = loggerStream.FileLogMask.Replace("*", "");
					string filePath = Path.GetDirectoryName(filename);
					fileLogName = string.Format("{0}\\{1}_{2}.zip", filePath, fileLogName, LoggerSettings.Settings.CurrentFile(filePath + "\\" + fileLogName, loggerStream.FileLogMask, ".zip"), 0);
					CompressLog(filename, fileLogName);
				}
			}

			// V této funkci kontroluji, zda-li nejsou v logu 'staré soubory' a tím i mazání.
			// Z toho vyplývá, že jsou to 'stare logy' a nemusim je komprimovat (v lepším případě se v tom zamotám). 

			// Kontroluji, zda je nastaveno mazání logů - časově.
			if (LoggerSettings.Settings.LogDeleteAfterDay > 0)
			{
				ClearByLongTime(loggerStream);
			}

			// Kontroluji, zda je nastavený limit pro logy za den
			if (LoggerSettings.Settings.CountConfigPerDay > 0)
			{
				ClearByDailyCount(loggerStream);
			}

			// Mazání logů nad celkovou velikostí
			if (LoggerSettings.Settings.SizeMbAllLogs > 0)
			{
				ClearByAllSize(loggerStream);
			}

			// Mazání logů v dané denní velikosti
			if (LoggerSettings.Settings.SizeMbLogsPerDay > 0)
			{
				ClearByDailySize(loggerStream);
			}
		}

		private static void CompressLog(string fileLog, string fileZip)
		{
			ZipArchive logZip;

			// Pokud je to první soubor, tak CREATE 
			if (!File.Exists(fileZip))
			{
				logZip = ZipFile.Open(fileZip, ZipArchiveMode.Create);
			}
			else // V ostatních případech, updatuješ dané info v logu.
			{
				logZip = ZipFile.Open(fileZip, ZipArchiveMode.Update);
			}
			try
			{
				logZip.CreateEntryFromFile(fileLog, Path.GetFileName(fileLog), CompressionLevel.Optimal);
			}
			finally
			{
				logZip.Dispose();
			}
			File.Delete(fileLog);
			Logger.Info(string.Format("Smazání logu '{0}' po jeho archivaci {1}.", Path.GetFileName(fileLog), fileZip));
		}

		public bool ReceiveResult(int timeout)
		{
			var asynchResult = callback is FindOldLogsCallback ? asynchResultFind : asynchResultCompress;
			var result = asynchResult.AsyncWaitHandle.WaitOne(timeout);
			if (result)
			{

				if (callback is CompressLogCallback)
				{
					((CompressLogCallback)callback).EndInvoke(asynchResult);
				}
				else if (callback is FindOldLogsCallback)
				{
					((FindOldLogsCallback)callback).EndInvoke(asynchResult);
				}
				else
				{
					throw new InvalidOperationException(string.Format("[{0}]|Neocekavany typ callbacku {1}",
						LoggerSettings.Settings.modulename, callback.GetType().ToString()));
				}
			}
			return result;
		}

		/// <summary>
		/// Metoda pro smazní starých logů. Určeno parametrem <see cref="LoggerSettings.LogDeleteAfterDay"/>
		/// </summary>
		/// <param name="loggerStream"></param>
		private static void ClearByLongTime(LoggerStream loggerStream)
		{
			// Pro 0 anebo méně než mazat nemám
			if (LoggerSettings.Settings.LogDeleteAfterDay < 1)
				return;

			// Projdu všechny soubory, které mi vyhovují.
			var files = SortFilesDescMany(loggerStream, loggerStream.FileLogBase + "_*", new string[] { ".log", ".zip" });

			// Kontroluji seznam od nejnovějších
			var sorted = files?.OrderByDescending(key => key.Key);
			if (sorted != null)
			{
				foreach (var item in sorted)
				{
					// Datum poslední změny souboru
					var datetime = File.GetLastWriteTime(item.Value);
					if (datetime.Date < DateTime.Today.Add(-TimeSpan.FromDays(LoggerSettings.Settings.LogDeleteAfterDay)))
					{
						File.Delete(item.Value);
						Logger.Info("CleanOldFiles.ClearByLongTime " + item.Value);
					}
				}
			}
		}

		private static void ClearByDailyCount(LoggerStream loggerStream)
		{
			// Pro 0 anebo méně než mazat nemám
			if (LoggerSettings.Settings.CountConfigPerDay < 1)
				return;

			// Projdu všechny soubory, které mi vyhovují.
			var files = SortFilesDescMany(loggerStream, loggerStream.FileLogMask, new string[] { ".log", ".zip" });

			// Kontroluji seznam od nejnovějších
			var sorted = files?.OrderByDescending(key => key.Key);

			int i = 0;
			if (sorted != null)
			{
				foreach (var item in sorted)
				{
					i++;
					if (i > LoggerSettings.Settings.CountConfigPerDay)
					{
						File.Delete(item.Value);
						Logger.Info("CleanOldFiles.ClearByDailyCount " + item.Value);
					}
				}
			}
		}

		private static void ClearByAllSize(LoggerStream loggerStream)
		{
			if (LoggerSettings.Settings.SizeMbAllLogs < 1)
				return;

			var files = SortFilesDescMany(loggerStream, loggerStream.FileLogBase + "_*", new string[] { ".log", ".zip" });

			// Kontroluji seznam od nejnovějších
			var sorted = files?.OrderByDescending(key => key.Key);

			long size = 0;
			if (sorted != null)
			{
				foreach (var item in sorted) // Projdu od nejnovějších logů
				{
					size += new FileInfo(item.Value).Length;
					if (size > LoggerSettings.Settings.SizeMbAllLogs * 1024L * 1024)
					{
						File.Delete(item.Value);
						Logger.Info("CleanOldFiles.ClearByAllSize " + item.Value);
					}
				}
			}
		}

		private static void ClearByDailySize(LoggerStream loggerStream)
		{
			if (LoggerSettings.Settings.SizeMbLogsPerDay < 1)
				return;

			long size = 0;

			var files = SortFilesDescMany(loggerStream, loggerStream.FileLogMask, new string[] { ".log", ".zip" });

			// Kontroluji seznam od nejnovějších
			var sorted = files?.OrderByDescending(key => key.Key);

			if (sorted != null)
			{
				foreach (var item in sorted)
				{
					size += new FileInfo(item.Value).Length;
					if (size > LoggerSettings.Settings.SizeMbLogsPerDay * 1024L * 1024)
					{
						File.Delete(item.Value);
						Logger.Info("CleanOldFiles.ClearByDailySize " + item.Value);
					}
				}
			}
		}

		private static Dictionary<DateTime, string> SortFilesDescMany(LoggerStream loggerStream, string fileMask, params string[] extension)
		{
			Dictionary<DateTime, string> files = new Dictionary<DateTime, string>();
			if (!string.IsNullOrEmpty(loggerStream.FileLogPath))
			{
				string[] files2 = new string[] { };
				// Pokud se to hlavní loghovací soubor, tak se patří uvažovat jen ten 
				foreach (string ext in extension)
				{
					if (Path.GetExtension(fileMask) == ext)
					{
						files2 = files2.Concat(Directory.GetFiles(loggerStream.FileLogPath, fileMask)).ToArray();
					}
					else
					{
						files2 = files2.Concat(Directory.GetFiles(loggerStream.FileLogPath, fileMask + ext)).ToArray();
					}
				}

				if (files2.Count() == 0)
					return null;

				foreach (string file in files2)
				{
					DateTime date = File.GetLastWriteTime(file);
					while (files.ContainsKey(date))
						date = date.AddTicks(1);
					files.Add(date, file);
				}
			}
			return files;
		}

		public void Dispose()
		{
			asynchResultCompress = null;
			asynchResultFind = null;
			callback = null;
			GC.SuppressFinalize(this);
		}
	}
}
