using System.Diagnostics;
using System.Management;

namespace ECommunicationServer
{
	/// <summary>
	/// What the server knows about the process it runs in.
	/// </summary>
	internal static class ServerContext
	{
		/// <summary>
		/// Name of the Windows service this process runs as; null when it runs as no service.
		/// </summary>
		public static string GetCurrentServiceName()
		{
			int processId = Process.GetCurrentProcess().Id;
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_Service WHERE ProcessId = " + processId))
			{
				foreach (ManagementObject service in searcher.Get())
					return (string)service["Name"];
			}
			return null;
		}
	}
}
