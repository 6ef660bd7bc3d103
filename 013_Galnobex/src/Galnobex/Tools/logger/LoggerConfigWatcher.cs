/*
 * Watches one existing file for write or access changes and passes each change on through
 * OnConfigChanged. StartWatches replaces any earlier watcher. StopWatches keeps the watcher but
 * stops its events. Dispose releases the watcher.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Timers;

namespace Galnobex.Tools.logger
{
	/// <summary>
	/// Pro KLIENTSKY lob jenom
	/// </summary>
	[ComVisible(false)]
	class LoggerConfigWatcher : IDisposable
	{
		/// <summary>
		/// Sledování změn souboru
		/// </summary>
		private FileSystemWatcher fileSystemWatcher { get; set; }
		public string WatchesFile { get; private set; } = "";
		public bool IsWatches { get; private set; } = false;

		public event FileSystemEventHandler OnConfigChanged;

		public void StartWatches(string file)
		{
			// A missing file leaves the earlier watcher and its state unchanged.
			if (!File.Exists(file)) return;

			WatchesFile = file;
			fileSystemWatcher?.Dispose();
			fileSystemWatcher = new FileSystemWatcher();
			fileSystemWatcher.Path = Path.GetDirectoryName(WatchesFile);
			fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.LastAccess;
			fileSystemWatcher.Filter = Path.GetFileName(WatchesFile);
			// The lambda reads OnConfigChanged only when a change is raised, so handlers added
			// after starting still get events.
			fileSystemWatcher.Changed += new FileSystemEventHandler((sender, args) =>
			{
				OnConfigChanged?.Invoke(sender, args);
			});

			fileSystemWatcher.EnableRaisingEvents = true;
			IsWatches = true;
		}

		public void StopWatches()
		{
			// Before any successful start there is no watcher to stop.
			if (string.IsNullOrEmpty(WatchesFile))
				return;

			IsWatches = false;

			fileSystemWatcher.EnableRaisingEvents = false;

		}

		public void Dispose()
		{
			if (fileSystemWatcher != null) fileSystemWatcher.Dispose();
			GC.Collect();
		}
	}
}
