using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace Galnobex.Tools.logger
{
	[ComVisible(false)]
	public sealed class LoggerSettings
	{
		private static LoggerSettings settings { get; set; } = null;
		private static object padlock { get; set; } = new object();
		public static LoggerSettings Settings
		{
			get
			{
				if (padlock == null) return null;
				lock (padlock)
				{
					if (settings == null)
					{
						settings = new LoggerSettings();
					}
					return settings;
				}
			}
		}
		public string modulename { get; } = Assembly.GetExecutingAssembly().GetName().Name + "_logger";

		/// <summary>
		/// Velikost v MB, pro všechny logy (omezuje rozvíjení). Pokud je 0, nic se nemaže.
		/// </summary>
		public int SizeMbAllLogs { get; private set; } = 1024;

		/// <summary>
		/// Velikost v MB, omezuje počet logů jen na dnešek. Pokud je 0, nemažu.
		/// </summary>
		public int SizeMbLogsPerDay { get; private set; } = 500;

		/// <summary>
		/// Velikost v MB, pro jeden log (pokud je 0 - pak jede donekonečna).
		/// </summary>
		public int SizeMbOneLog { get; private set; } = 100;

		/// <summary>
		/// Počet verzí logu za den - pokud je 0, nic se nebude mazat. Pokud je 1, pak v rámci jednoho dne, se bude nakonec zachovávat jen poslední log.
		/// </summary>
		public int CountConfigPerDay { get; private set; } = 10;

		/// <summary>
		/// Kolik dnu se mají uchovávat logy po sobě.
		/// </summary>
		public int LogDeleteAfterDay { get; private set; } = 14;

		/// <summary>
		/// True - bude kompromovat logy i po jejich naplnění. False - kompromovat se nebude.
		/// </summary>
		public bool CompressLog { get; private set; } = true;

		private string _pathLog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VALVIVEX\\Logs\\";

		/// <summary>
		/// Logovat vyjímky
		/// </summary>
		public bool LoggedException { get; set; } = true;

		/// <summary>
		/// Logovat HttpRequests
		/// </summary>
		public bool LoggedHttpRequest { get; set; } = true;

		/// <summary>
		/// Logovat HttpResponse
		/// </summary>
		public bool LoggedHttpResponse { get; set; } = true;

		/// <summary>
		/// Logovat info o spotřebvání paměti
		/// </summary>
		public bool LoggedMemory { get; set; } = true;

		private LoggerSettings()
		{
			Load();
		}

		/// <summary>
		/// Uvolni objekt <see cref="LoggerSettings"/>. Nutné kvůli kolizi objektů a mezi jednotlivými doménami (aplikacemi)
		/// </summary>
		public static void Release()
		{
			settings = null;
			padlock = null;
		}

		private LoggerConfigWatcher watcher { get; set; } = null;
		private bool loggedParams = false;
		private bool SectionAsString(NameValueCollection moduleSection, string key, out string returnString)
		{
			returnString = string.Empty;
			bool hasValue = false;
			if (moduleSection[key] != null)
			{
				returnString = moduleSection[key];
				hasValue = true;
			}
			return hasValue;
		}
		private XDocument ToXDocument(XmlDocument xmlDocument)
		{
			using (var nodeReader = new XmlNodeReader(xmlDocument))
			{
				nodeReader.MoveToContent();
				return XDocument.Load(nodeReader);
			}
		}
		private XmlDocument ToXmlDocument(XDocument xDocument)
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlDeclaration xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null);

			using (var xmlReader = xDocument.CreateReader())
			{
				xmlDocument.Load(xmlReader);

				XmlElement root = xmlDocument.DocumentElement;
				xmlDocument.InsertBefore(xmldecl, root);
			}
			return xmlDocument;
		}

		/// <summary>
		/// Adresa logu
		/// </summary>
		public string PathLog
		{
			get
			{
				if (!Directory.Exists(_pathLog))
				{
					try
					{
						Directory.CreateDirectory(_pathLog);
					}
					catch
					{
						return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\";
					}
				}
				return _pathLog;
			}
			private set
			{
				_pathLog = Environment.ExpandEnvironmentVariables(value);
				if (!Directory.Exists(_pathLog))
				{
					try
					{
						Directory.CreateDirectory(_pathLog);
					}
					catch (Exception)
					{
						_pathLog = string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Povolit vstupní parametry metody do logu
		/// </summary>
		public bool LoggedInputMethod { get; set; }

		/// <summary>
		/// Povolit výstupní parametry metody do logu
		/// </summary>
		public bool LoggedResultMethod { get; set; }

		/// <summary>
		/// Logovat výchozí nastavení (jen pokud je logováno LoggerInputMethod)
		/// </summary>
		public bool LoggedParams
		{
			get
			{
				return loggedParams;
			}
			set
			{
				if (value)
				{
					if (!LoggedInputMethod)
					{
						LoggedInputMethod = value;
					}
				}
				loggedParams = value;
			}
		}

		/// <summary>
		/// Logovat informaci HINT
		/// </summary>
		public bool LoggedHint { get; set; }

		/// <summary>
		/// Logovat informaci INFO
		/// </summary>
		public bool LoggedInfo { get; set; }

		/// <summary>
		/// Logovat informaci WARNING
		/// </summary>
		public bool LoggedWarning { get; set; }

		/// <summary>
		/// Logovat informaci SEPARATOR
		/// </summary>
		public bool LoggedSeparator { get; set; }


		/// <summary>
		/// Uloží daná nastavení do conf.
		/// </summary>
		public void Save()
		{
			string moduleName = modulename.Replace(".", "_");
			XDocument xDoc = null;
			XmlDocument doc = new XmlDocument();
			bool configModification = false;


			void UpdateAttribute(string key, object value)
			{
				string valueString = "";
				if (value.GetType() == typeof(string))
				{
					valueString = value.ToString();
				}
				else if (value.GetType() == typeof(bool))
				{
					valueString = ((bool)value) ? "1" : "0";
				}
				else if (value.GetType() == typeof(int))
				{
					valueString = value.ToString();
				}
				else
				{
					valueString = value.ToString();
				}

				string xPath = string.Format("{0}/add[@key='{1}']/@value", moduleName, key);
				XmlNode el = doc.SelectSingleNode(xPath);
				if (el == null)
				{
					configModification = true;
					xDoc.Root.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", valueString)));
					return;
				}

				if (el.InnerText != valueString)
				{
					configModification = true;
					el.InnerText = valueString;
					foreach (XElement add in xDoc.Root.Elements("add"))
					{
						if ((string)add.Attribute("key") == key)
						{
							add.SetAttributeValue("value", valueString);
						}
					}
				}
			}

			try
			{
				// Informace o konfiguraci
				Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

				ConfigurationSection customSection = config.Sections[moduleName];

				if (customSection == null)
				{
					configModification = true;
					customSection = new LoggerSection();
					customSection.SectionInformation.Type = "System.Configuration.NameValueSectionHandler";
					config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
					config.Sections.Add(moduleName, customSection);
				}

				// informace o sekci
				customSection.SectionInformation.ForceSave = true;
				string rawXmlSection = customSection.SectionInformation.GetRawXml();
				if (!string.IsNullOrEmpty(rawXmlSection))
				{
					doc.LoadXml(rawXmlSection);
					xDoc = XDocument.Parse(rawXmlSection);
				}
				else
				{
					doc.LoadXml(string.Format("<{0} />", moduleName));
					xDoc = XDocument.Parse(string.Format("<{0} />", moduleName));
					customSection.SectionInformation.SetRawXml(xDoc.Root.ToString());
					config.Save(ConfigurationSaveMode.Modified, false);
					config = null;
					config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
					customSection = config.Sections[moduleName];
				}

				UpdateAttribute("SizeOneLog", SizeMbOneLog.ToString());
				UpdateAttribute("SizeLogsPerDay", SizeMbLogsPerDay.ToString());
				UpdateAttribute("SizeAllLogs", SizeMbAllLogs.ToString());
				UpdateAttribute("DayConfigFiles", CountConfigPerDay.ToString());
				UpdateAttribute("DirectoryLogs", PathLog);
				UpdateAttribute("DeletesConfigAfterDay", LogDeleteAfterDay);
				UpdateAttribute("CompressUnusedLogs", CompressLog);
				UpdateAttribute("LoggedHint", LoggedHint);
				UpdateAttribute("LoggedInfo", LoggedInfo);
				UpdateAttribute("LoggedWarning", LoggedWarning);
				UpdateAttribute("LoggedException", LoggedException);
				UpdateAttribute("LoggedHttpRequest", LoggedHttpRequest);
				UpdateAttribute("LoggedHttpResponse", LoggedHttpResponse);
				UpdateAttribute("LoggedInputMethod", LoggedInputMethod);
				UpdateAttribute("LoggedParams", LoggedParams);
				UpdateAttribute("LoggedResultMethod", LoggedResultMethod);
				UpdateAttribute("LoggedSeparator", LoggedSeparator);
				UpdateAttribute("LoggedMemory", LoggedMemory);

				if (configModification)
				{
					customSection.SectionInformation.SetRawXml(xDoc.Root.ToString());
					try
					{
						config.Save(ConfigurationSaveMode.Modified, false);
						ConfigurationManager.RefreshSection(moduleName);
					}
					catch (Exception ex)
					{
						Logger.Exception(ex, false);
					}
				}

			}
			catch (Exception ex)
			{
				Logger.Exception(ex, false);
			}
			finally
			{
				if (xDoc != null)
				{
					xDoc.Root.RemoveAll();
					xDoc = null;
				}
				if (doc != null)
				{
					doc.RemoveAll();
					doc = null;
				}
			}
		}

		/// <summary>
		/// Uvolni daný prvek hlídajíci změny v App.conf
		/// </summary>
		public void ReleaseWatches()
		{
			if (watcher != null)
			{
				watcher.StopWatches();
				watcher.OnConfigChanged -= Logger.ConfigChanged;
				watcher = null;
			}
		}

		/// <summary>
		/// Načte se informace ze souboru APP.CONFIG
		/// </summary>
		public void Load()
		{
			string moduleName = modulename.Replace(".", "_");
			Configuration config = null;
			try
			{
				config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			}
			catch
			{
				return;
			}
			try
			{
				string filename = Path.GetFileName(config.FilePath).ToLower();

				if (watcher == null && filename != "galnobex.exe.config")
				{
					watcher = new LoggerConfigWatcher();
					watcher.OnConfigChanged += Logger.ConfigChanged;
					watcher.StartWatches(config.FilePath);
				}

				var customSection = config.GetSection(moduleName);
				ConfigurationManager.RefreshSection(customSection?.SectionInformation.Name);

				var configSection = config.GetSection(moduleName)?.SectionInformation;
				NameValueCollection section = null;

				try
				{
					if (configSection != null)
					{
						section = ConfigurationManager.GetSection(moduleName) as NameValueCollection;
						if (section != null)
						{
							int size = 0;
							string s = string.Empty;
							bool b = false;

							// velikost logu
							if (int.TryParse(section["SizeOneLog"], out size))
							{
								SizeMbOneLog = size;
							}

							// Velikost logů za den
							if (int.TryParse(section["SizeLogsPerDay"], out size))
							{
								SizeMbLogsPerDay = size;
							}

							// Velikost všech logů
							if (int.TryParse(section["SizeAllLogs"], out size))
							{
								SizeMbAllLogs = size;
							}

							// počet configu za den
							if (int.TryParse(section["DayConfigFiles"], out size))
							{
								CountConfigPerDay = size;
							}

							// Po jaké době se mají mazat logy
							if (int.TryParse(section["DeletesConfigAfterDay"], out size))
							{
								LogDeleteAfterDay = size;
							}

							// Komprimování nepoužitých logů
							if (int.TryParse(section["CompressUnusedLogs"], out size))
							{
								CompressLog = size == 1;
							}

							// Adresář pro logy
							if (SectionAsString(section, "DirectoryLogs", out s))
							{
								PathLog = s;
							}

							if (TryParseFlag(section["LoggedHint"], out b))
							{
								LoggedHint = b;
							}

							if (TryParseFlag(section["LoggedInfo"], out b))
							{
								LoggedInfo = b;
							}

							if (TryParseFlag(section["LoggedWarning"], out b))
							{
								LoggedWarning = b;
							}

							if (TryParseFlag(section["LoggedException"], out b))
							{
								LoggedException = b;
							}

							if (TryParseFlag(section["LoggedHttpRequest"], out b))
							{
								LoggedHttpRequest = b;
							}

							if (TryParseFlag(section["LoggedHttpResponse"], out b))
							{
								LoggedHttpResponse = b;
							}

							if (TryParseFlag(section["LoggedInputMethod"], out b))
							{
								LoggedInputMethod = b;
							}

							if (TryParseFlag(section["LoggedParams"], out b))
							{
								LoggedParams = b;
							}

							if (TryParseFlag(section["LoggedResultMethod"], out b))
							{
								LoggedResultMethod = b;
							}

							if (TryParseFlag(section["LoggedSeparator"], out b))
							{
								LoggedSeparator = b;
							}

							if (TryParseFlag(section["LoggedMemory"], out b))
							{
								LoggedMemory = b;
							}
						}
					}
				}
				catch (Exception e)
				{
					Logger.Exception(e, false);
				}
				finally
				{
					section = null;
					configSection = null;
					config = null;
				}
			}
			catch (Exception e)
			{
				Logger.Exception(e, true);
			}
		}

		/// <summary>
		/// Metoda určí poslední log 
		/// </summary>
		/// <param name="filename">Cesta k logu (path\\filelog.log, path\\filename.zip atp.)</param>
		/// <param name="fileMask">Maska souboru bez přípony</param>
		/// <param name="extension">Přípona</param>
		/// <returns>Vrací poslední číslo souboru, kam se otevře další log.</returns>
		public int CurrentFile(string filename, string fileMask, string extension)
		{
			int max = 0;
			var fileLog = new System.Collections.Generic.List<string>();
			var directory = new DirectoryInfo(Path.GetDirectoryName(filename));
			try
			{
				if (directory.Exists)
				{
					int currentLog = 0;

					// Kontroluji všechny logy, které odpovídají dané masce
					var files = directory.GetFiles(fileMask + extension);

					if (files.Length > 0)
					{
						foreach (var file in files)
						{
							string name = file.FullName; // Plná cesta k souboru
							string pattern = directory + "\\" + fileMask.Replace("*", ""); // Pattern - first part name
																						   // Číslo logu, které je mi nutné pro komprimaci - 0 je před komprimací, nebo níže uvažuji otevření dalšího souboru.
							var successFile = int.TryParse(Path.GetFileNameWithoutExtension(name.Replace(pattern, "").Replace("_", "")), out currentLog);
							if (successFile)
							{
								if (currentLog > max)
								{
									max = currentLog;
								}
							}
						}
					}

					// Další soubor, znamená + i 0 je dané -> vrací se o +1 vyšší - command code versus komprimace
					if (Settings.CompressLog)
					{
						max++;
					}
				}
			}
			finally
			{
				fileLog.Clear();
			}
			return max;
		}

		/// <summary>
		/// Loguje úplně všechno.
		/// </summary>
		public void FullLog()
		{
			Settings.LoggedException = true;
			Settings.LoggedHint = true;
			Settings.LoggedHttpRequest = true;
			Settings.LoggedHttpResponse = true;
			Settings.LoggedInfo = true;
			Settings.LoggedInputMethod = true;
			Settings.LoggedMemory = true;
			Settings.LoggedParams = true;
			Settings.LoggedResultMethod = true;
			Settings.LoggedSeparator = true;
			Settings.LoggedWarning = true;
		}

		internal static bool TryParseFlag(string input, out bool stav)
		{
			stav = false;
			bool parsed = false;
			if (!string.IsNullOrEmpty(input))
			{
				stav = input == "1" || input == "-1";
				parsed = stav || input == "0";
			}
			return parsed;
		}
	}
}
