/*
 * Supplies server configuration directly. The root directory is the installed location that MSI
 * reports for a fixed product code, and a constant value is returned as the PostgreSQL port.
 */
namespace raldezo
{
	using System.Text;
	using valvivex.lib;

	public class ValvivexServerConfigDirect : IValvivexServerConfig
	{
		[System.Runtime.InteropServices.DllImport("msi")]
		static extern int MsiGetProductInfo(string szProduct, string szProperty, System.Text.StringBuilder lpValueBuf,
			ref int pcchValueBuf);

		#region IValvivexServerConfig Members

		public string ResolveValvivexServerRootDir()
		{
			StringBuilder sb = new StringBuilder(4096);
			int outlen = sb.Capacity;
			int ret = 0;
			ret = MsiGetProductInfo("{8FE2C676-72E8-4024-9066-710FE32112E8}", "InstallLocation", sb, ref outlen);

			// A nonzero MSI return code is raised as a Win32Exception carrying that code, so no
			// partial path is returned.
			if (ret != 0)
				throw new System.ComponentModel.Win32Exception(ret);

			return sb.ToString();
		}

		public string ResolvePostgressPort()
		{
			return "12343";
		}

		#endregion
	}
}
