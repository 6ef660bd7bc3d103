/*
 * Describes a product shared from this machine. CentralUpgradePublishDir finds the local folder
 * behind the product's share name. On NT-family systems it reads the lanmanserver Shares registry
 * value; otherwise it calls NetShareGetInfo level 50 from svrapi.dll. CentralUpgradeDir is the UNC
 * path \\machine\share\, returned only when that local lookup succeeds. Nothing is cached, so
 * every property read repeats the lookup, and ToString performs it several times.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Dialog
{
	public class PCDDcomServer : IPCDClientConfig,IPCDCentralUpgradePublish
	{
        /// <summary>
        /// ANSI export that fills a caller-allocated buffer. cbBuffer is a ushort, so the buffer
        /// cannot exceed 65535 bytes.
        /// </summary>
        [DllImport("svrapi.dll",CharSet=CharSet.Ansi)]
        static extern int NetShareGetInfo
            ([MarshalAs(UnmanagedType.LPTStr)]string lpServerName,
            [MarshalAs(UnmanagedType.LPTStr)]string pszNetName,
            int dwLevel,
            IntPtr lpBuffer,
            ushort cbBuffer,
            out ushort pcbTotalAvail);
		/// <summary>
		/// The low values are mutually exclusive kinds; Special is the high bit.
		/// </summary>
		[Flags]
			public enum ShareType : int
		{
			Disk = 0x00000000,
			Printer = 0x00000001,
			Device = 0x00000002,
			IPC = 0x00000003,
			Special = unchecked((int)0x80000000)
		}


		/// <summary>
		/// Pack=1 matches the byte-packed level-50 layout. The name and the two passwords are
		/// fixed-size inline ANSI arrays, while Remark and Path are pointers into the same buffer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)]
			private struct SHARE_INFO_50 
		{
			[MarshalAs(UnmanagedType.ByValTStr,SizeConst=13)]public string NetName;
			public byte bShareType;
			public ushort Flags;
			[MarshalAs(UnmanagedType.LPTStr)] public string Remark;
			[MarshalAs(UnmanagedType.LPTStr)] public string Path;
			[MarshalAs(UnmanagedType.ByValTStr,SizeConst=9)]public string PasswordRW;
			[MarshalAs(UnmanagedType.ByValTStr,SizeConst=9)]public string PasswordRO;
			public ShareType ShareType
			{
				get
				{
					// Masks off bit 0x80 of the raw byte, so 0x81 reads as Printer and 0x80 as
					// Disk.
					return (ShareType) (bShareType & 0x7f);
				}
			}
	
		}

        private string productCode;




        public PCDDcomServer(string productCode)
        {
            this.productCode = productCode;

        }



        /// <summary>
        /// Example: machine SRV and share name app give "\\SRV\app\".
        /// </summary>
        private static string generateDirectory(string productCode)
        {
            string productShareName = PCDhelper.GetShareNameX(productCode);
            string directory = "\\\\" +
                System.Environment.MachineName +
                "\\" + productShareName + "\\";

            return directory;

        }




        #region IPCDClientConfig Members

        public string ProductCode
        {
            get { return productCode; }
        }

        #endregion


        #region IPCDClientCentralUpgradeConfig Members


        public bool IsCentralUpgradePublish
        {
            get
            {
                return CentralUpgradePublishDir != null;
            }

        }




        /// <summary>
        /// The registry value is a multi-string read as string[]. The first line starting with
        /// "path=" (compared case-insensitively) supplies the folder, with its original case kept
        /// and one trailing backslash. Example: "Path=D:\Apps" gives "D:\Apps\". It returns null if
        /// the key, the value or the line is missing.
        /// </summary>
        private static string getShareDirectoryNt(string shareName)
        {
            string shareDir = null;
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\lanmanserver\Shares",
                false
                );

            if (rk != null)
            {

                object shareDirObj = rk.GetValue(shareName);

                string[] rkValue = shareDirObj as string[];

                if (rkValue != null)
                {
                    foreach (string line in rkValue)
                    {
                        //nacitam adresar, ktery je v tomto serveru sdileny
                        if (line.ToLower().StartsWith(@"path="))
                        {
                            shareDir = line.Remove(0, "path=".Length).TrimEnd('\\') + @"\";
                            // Only the first matching line is used.
                            break;//nemelo by tady byt cele
                        }

                    }
                }



                rk.Close();
            }

            return shareDir; //muze byt null

        }

        /// <summary>
        /// Allocates 4096 unmanaged bytes for the result. The finally block frees them even if the
        /// call or the marshaling throws.
        /// </summary>
        private static string getShareDirectory9x(string shareName)
        {
            string shareDir = null;
            Type shariInfo50type = typeof(SHARE_INFO_50);
            ushort siSize = 4096;
            ushort totalAvail;
            IntPtr lpShareInfo = Marshal.AllocHGlobal(siSize);

            try
            {
                int result = NetShareGetInfo(null, shareName, 50, lpShareInfo, siSize, out totalAvail);

                // Any nonzero status gives null.
                if (result == 0)	// NERR_SUCCESS
                {
                    // PtrToStructure copies the strings out of the buffer before it is freed.
                    shareDir = ((SHARE_INFO_50)Marshal.PtrToStructure(lpShareInfo, shariInfo50type)).
                        Path.TrimEnd('\\') + @"\";
                }
                else
                {
                    shareDir = null;
                }

            }
            finally
            {
                Marshal.FreeHGlobal(lpShareInfo);
            }

            return shareDir;
        }




        #region IPCDCentralUpgradeClientConfig Members


        public string CentralUpgradePublishDir
        {
            get
            {
                string publishDir;
                string shareName = PCDhelper.GetShareNameX(ProductCode);

                // Win32NT covers every NT-family Windows; anything else takes the svrapi.dll path.
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    publishDir = getShareDirectoryNt(shareName);
                }
                else
                {
                    publishDir = getShareDirectory9x(shareName);
                }

                return publishDir;

            }
        }


        #endregion

        #endregion



        #region IPCDClientCentralUpgradeConfig Members

        public bool IsCentralUpgrade
        {
            get
            {
                return CentralUpgradeDir != null;
            }

        }

        public string CentralUpgradeDir
        {
            get
            {
                string centralUpgradeDir;


                // Reading CentralUpgradePublishDir performs the full share lookup just to test for
                // null.
                if (this.CentralUpgradePublishDir != null)
                {
                    centralUpgradeDir = generateDirectory(ProductCode);

                }
                else
                {
                    centralUpgradeDir = null;
                }

                return centralUpgradeDir;

            }


        }


        #endregion

        #region IPCDClientConfig Members

        public string Directory
        {

            get
            {


                return PCDhelper.GetApplicationPath_(ProductCode);
            }
        }
        #endregion

        #region IPCD Members

        public ConfigType Type
        {

            get {  return ConfigType.PCDDcomServer;}
        }


        #endregion

        /// <summary>
        /// Each property read here repeats the lookups, so one call hits the registry or
        /// NetShareGetInfo three times.
        /// </summary>
        public override string ToString()
        {
            return string.Format("CentralUpgradeDir:{0}|CentralUpgradePublishDir:{1}|Directory:{2}|IsCentralUpgrade:{3}|IsCentralUpgradePublish:{4}|ProductCode:{5}|Type:{6}|",
                this.CentralUpgradeDir,
                this.CentralUpgradePublishDir,
                this.Directory,
                this.IsCentralUpgrade,
                this.IsCentralUpgradePublish,
                this.ProductCode,
                this.Type);
        }



    }

}
