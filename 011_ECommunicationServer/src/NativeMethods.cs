using System;
using System.Runtime.InteropServices;

namespace ECommunicationServer
{
	/// <summary>
	/// crypt32 functions and OIDs of the certificate look-ups (the certificate store of a Windows service).
	/// </summary>
	internal static class NativeMethods
	{
		public const string szOID_KEY_USAGE = "2.5.29.15";
		public const string szOID_ENHANCED_KEY_USAGE = "2.5.29.37";

		[DllImport("crypt32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr CertOpenStore(int lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, string pvPara);

		[DllImport("crypt32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CertCloseStore(IntPtr hCertStore, uint dwFlags);
	}
}
