using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Galnobex.Tools.logger
{
	[ComVisible(false)]
	internal class LoggerStream : Stream
	{
		#region SizeRegion
		/* ********************************** */
		private String CurrentLogPath
		{
			get
			{
				var file = String.Empty;
				if (!String.IsNullOrEmpty(FileLogPath))
				{
					file = Path.Combine(FileLogPath, FileLogMask.Replace("*", "")) + ".log";
				}
				return file;
			}
		}
		#endregion

		#region FileSizeHandler
		/* ********************************** */
		object semafor = new object();
		/* ********************************** */
		private Int64 DataWritten { get; set; }
		/* ********************************** */
		private Int64 FileQuota
		{
			get
			{
				return ((LoggerSettings.Settings.SizeMbOneLog) * 1024) * 1024; // quota bajtech
			}
		}
		#endregion

		/*****************************************************************************************************/

		#region FileHandler

		/// <summary>
		/// Promenna pro ulozeni informaci o prave pouzivanem file streamu
		/// </summary>
		public CurrentStream stream { get; private set; } = new CurrentStream();

		/* ********************************** */
		/// <summary>
		/// název souboru i s nastavenou cestou, pokud konstruktor nemá parametr cesty tak bude ukládáno do BaseDirectory
		/// </summary>
		private String _filePath { get; set; }
		/* ********************************** */
		/// <summary>
		/// jen cesta k file handleru
		/// </summary>
		public String FileLogPath
		{
			get
			{
				if (String.IsNullOrEmpty(_filePath))
				{
					return AppDomain.CurrentDomain.BaseDirectory;
				}
				return Path.GetDirectoryName(_filePath);
			}
			private set
			{
				_filePath = value;
			}
		}
		/* ********************************** */
		/// <summary>
		/// Filemask pro maskovani jmen
		/// </summary>
		public String FileLogMask
		{
			get
			{
				return String.Format("{0}_{1}*", FileLogBase, DateTime.Today.ToString("yyyyMMdd"));
			}
		}
		/* ********************************** */
		/// <summary>
		/// Vrati cisty nazev zakladu souboru
		/// </summary>
		public String FileLogBase
		{
			get
			{
				return Path.GetFileNameWithoutExtension(FileLogName);
			}

		}

		/* ********************************** */
		/// <summary>
		/// promenna pro uložení názvu souboru
		/// </summary>
		public String FileLogName { get; private set; } = String.Empty;
		/* ********************************** */
		private Boolean CanOpen { get; set; }
		/* ********************************** */
		/// <summary>
		/// Maximalni velikost souboru v bajtech
		/// </summary>
		public Int64 MaxQuotaSize
		{
			get
			{
				return FileQuota;
			}
		}
		/* ********************************** */
		/// <summary>
		/// Indikuje se soubor prekrocil quotu
		/// </summary>
		public Boolean IsOverQuota
		{
			get
			{
				return (DataWritten >= FileQuota);
			}
		}
		#endregion

		#region stream

		/// <summary>
		/// Vrati jestli je povoleno cteni na otevřené souboru.
		/// </summary>
		public override Boolean CanRead
		{
			get
			{
				try
				{
					return this.stream.current.CanRead;
				}
				catch (Exception) // jakákoliv chyba
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Vrati jestli je povoleno seekování na otevřené souboru.
		/// </summary>
		public override Boolean CanSeek
		{
			get
			{
				try
				{
					return this.stream.current.CanSeek;
				}
				catch (Exception) // jakákoliv chyba
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Vrati delku otevřeného souboru.
		/// </summary>
		public override Int64 Length
		{
			get
			{
				try
				{
					return this.stream.current.Length;
				}
				catch (Exception) // jakákoliv chyba
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Getruje/Settruje aktuální pozici streamu v soubore.
		/// </summary>
		public override Int64 Position
		{
			get
			{
				try
				{
					return this.stream.current.Position;
				}
				catch (Exception) // jakákoliv chyba
				{
					return -1;
				}
			}
			set
			{
				try
				{
					this.stream.current.Position = value;
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
				}

			}
		}

		/// <summary>
		/// Vrati jestli je povoleno zapisovani do otevřeného souboru.
		/// </summary>
		public override Boolean CanWrite
		{
			get
			{
				try
				{
					return this.stream.current.CanWrite;
				}
				catch (Exception) // jakákoliv chyba
				{
					return true;
				}
			}
		}
		#endregion

		/*******************************************************************/


		/// <summary>
		/// Otevre nebo vytvori logovaci soubor pro aktualni den
		/// </summary>
		/// <param name="FileName"></param>
		public LoggerStream(String FileName)
		{

			this.LoadSettings();

			this.FileLogName = FileName;

			if (String.IsNullOrEmpty(this.CurrentLogPath)) { return; } // jsem v listneru

			try
			{
				if (File.Exists(CurrentLogPath))
				{
					this.stream.current = new FileStream(CurrentLogPath, FileMode.Open);
					DataWritten = this.stream.current.Seek(0, SeekOrigin.End);
				}
				else
				{
					this.stream.current = new FileStream(CurrentLogPath, FileMode.Create);
				}
				this.stream.FileFullPath = CurrentLogPath;
				CanOpen = true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("LoggerStream.ErrorOpenFile. Exception.Messages: " + ex.Message);
			}
		}

		/// <summary>
		/// Free dispose
		/// </summary>
		public new void Dispose()
		{
			if (CanOpen)
			{
				this.stream.current.Close();
			}
			this.stream.current = null;
			base.Dispose();
		}

		/// <summary>
		/// Nacte aktualni nastaveni z nastaveni aplikace
		/// </summary>
		private void LoadSettings()
		{
			FileLogPath = LoggerSettings.Settings.PathLog;
		}

		/*************************************************************************/

		/// <summary>
		/// prepne hlavni aktivni soubor, starý zavře a zkopíruje ke kompresi. aktualni soubor = defaultsoubor_20181111.log
		/// při compressCurrentFile se stary soubor zkopíruje (defaultsoubor_20181111_1.log) a aktualni se vytvori znovu -- Create
		/// 	jinak se otevre existujici aktualni soubor -- Open
		/// </summary>
		public void SwitchFiles(Boolean compressCurrentFile = true)
		{

			try
			{

				String zipFile = String.Empty; // umozni bez kompresniho

				if (this.stream.current != null)
				{
					this.stream.current.Flush();
					this.stream.current.Close();
					DataWritten = 0;

					CanOpen = false;
					try { Application.DoEvents(); } catch (TypeInitializationException) { } // Mono without a display: no message queue
					if (compressCurrentFile)
					{
						if (LoggerSettings.Settings.CompressLog)
						{
							zipFile = Path.Combine(FileLogPath, (FileLogMask.Replace("*", "_" + LoggerSettings.Settings.CurrentFile(FileLogPath + "\\" + FileLogMask, FileLogMask, ".zip").ToString())) + ".log");
						}
						else
						{
							zipFile = Path.Combine(FileLogPath, (FileLogMask.Replace("*", "_" + LoggerSettings.Settings.CurrentFile(FileLogPath + "\\" + FileLogMask, FileLogMask, ".log").ToString())) + ".log");
						}
						if (!File.Exists(zipFile))
						{
							File.Copy(stream.FileFullPath, zipFile);
						}
						try { Application.DoEvents(); } catch (TypeInitializationException) { } // Mono without a display: no message queue
					}

				}

				this.stream.current = new FileStream(CurrentLogPath, compressCurrentFile ? FileMode.Create : FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				DataWritten = this.stream.current.Seek(0, SeekOrigin.End);

				this.stream.FileFullPath = CurrentLogPath;

				CanOpen = true;

				// kompresni vlakno
				using (LoggerCleaner cleaner = new LoggerCleaner())
				{
					cleaner.CompressAndCleanLog(this, zipFile, compressCurrentFile);
					cleaner.ReceiveResult(1);
				}
			}
			catch (Exception exc)
			{

				Trace.WriteLine("LoggerStream.Error. Exception.Hint " + exc.Message);
				if (!CanOpen)
				{
					try
					{
						this.stream.current = new FileStream(CurrentLogPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
						DataWritten = this.stream.current.Seek(0, SeekOrigin.End);
						this.stream.FileFullPath = CurrentLogPath;
						CanOpen = true;
					}
					catch (Exception ex)
					{
						Trace.WriteLine("LoggerStream.ErrorOpenFile. Exception.Messages: " + ex.Message);
					}
				}
			}

		}

		private Dictionary<DateTime, String> SortFilesDescMany(String fileMask, params String[] extension)
		{
			Dictionary<DateTime, String> files = new Dictionary<DateTime, String>();

			if (!String.IsNullOrEmpty(FileLogPath))
			{
				String[] fileEntries = new String[] { };
				foreach (String ext in extension)
				{
					if (Path.GetExtension(fileMask) == ext)
					{
						fileEntries = Directory.GetFiles(FileLogPath, fileMask);
					}
					else
					{
						fileEntries = Directory.GetFiles(FileLogPath, fileMask + ext);
					}
				}
				if (fileEntries.Length == 0)
				{
					return null;
				}

				foreach (var file in fileEntries)
				{
					DateTime created = File.GetLastWriteTime(file);
					files.Add(created, file);
				}
			}
			return files;
		}

		/// <summary>
		/// Z cache zapise do streamu
		/// </summary>
		public override void Flush()
		{
			try
			{
				stream.current?.Flush();
			}
			catch (IOException) { }
		}

		/// <summary>
		/// Seekuje zadaným směrem v souboru.
		/// </summary>
		public override Int64 Seek(Int64 offset, SeekOrigin origin)
		{
			try
			{
				return this.stream.current.Seek(offset, origin);
			}
			catch (Exception) // jakákoliv chyba
			{
				return -1;
			}
		}

		/// <summary>
		/// Nastavi delku souboru
		/// </summary>
		public override void SetLength(Int64 value)
		{
			try
			{
				this.stream.current.SetLength(value);
			}
			catch (IOException) { }
		}

		/// <summary>
		/// Zapisuje do current streamu.
		/// </summary>
		public override void Write(Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				if ((this.stream?.current != null) && (this.stream.current.CanWrite))
				{
					lock (semafor)
					{
						this.stream?.current?.Write(buffer, offset, count);
						DataWritten += count;
						this.stream.current?.Flush();
					}
				} // current nemuze psat

			}
			catch (IOException)
			{
				throw;
			}
		}

		/// <summary>
		/// Cte z current streamu.
		/// </summary>
		public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				return this.stream.current.Read(buffer, offset, count);
			}
			catch (IOException)
			{
				throw;
			}
		}

		/// <summary>
		/// Ukonci stream
		/// </summary>
		public override void Close()
		{
			try
			{
				this.stream.current?.Flush();
				this.stream.current?.Close();
			}
			catch (IOException) { }
		}
	}
}
