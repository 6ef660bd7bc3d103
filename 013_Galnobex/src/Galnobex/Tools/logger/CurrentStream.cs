/*
 * Pairs the open log FileStream with its full path and the date it was opened; assigning a stream
 * resets Opened to today.
 */
using System;
using System.Runtime.InteropServices;

namespace Galnobex.Tools.logger
{
	[ComVisible(false)]
	class CurrentStream : IDisposable
	{
		System.IO.FileStream _current;
		public System.IO.FileStream current
		{
			get
			{
				return _current;
			}
			set
			{
				_current = value;
				Opened = DateTime.Today;
			}
		}

		public DateTime Opened { get; set; } = DateTime.Today;
		public string FileFullPath { get; set; } = "";

		public void Dispose()
		{
			current = null;
			GC.Collect();
		}
	}
}
