using System;
using System.Text;

using Microsoft.Win32;
using System.Diagnostics;
using Dialog.Win32;

namespace Dialog
{
	class PCDhelper
	{
		static string getProductName_(string productCode)
		{
			string res;

			StringBuilder valueBuf=new StringBuilder(4096);
			int valueBufLen=valueBuf.Capacity;
			int lastError=Msi.MsiGetProductInfo(productCode,"InstalledProductName",valueBuf,ref valueBufLen);
			if (lastError==0)
			{
				valueBuf.Length=valueBufLen;
				res=valueBuf.ToString();
			}
			else
			{
				res=null; //potichu, nic nedělám...
			}
			return res;
		}

		public static string GetDoktorIniSection_(string productCode)
		{
			//{7E0BECF9-73F9-47A6-9CCB-9669FE2E4D33}nejde zjistit InstalledProductName.
			if(productCode=="{81F07A4F-A47E-4E0F-A75D-D24BD09BB2D8}")
			{
				string productName=getProductName_(productCode);
				if (productName!=null && productName.IndexOf("Armáda")!=-1)
				{
					return "Armáda ČR";
				}
				else
				{
					return "PC DOKTOR";
				}
			}
			else if (productCode=="{DAE0BCBC-03F9-4D57-B35D-3EB401D9C551}")
			{
				return "PC DOKTOR NIS";
			}
			else if (productCode=="{C22D63BF-A4D1-49D2-A778-2A6FE3E89D77}")
			{
				return "PC DOKTOR VET";
			}
			else if (productCode=="{69222209-239B-412D-8F2F-F3E1B5EDA5FC}")
			{
				return "DoktorGR";
			}
            else if (productCode == "{8926A554-D247-4384-9527-3A4FA536C0F1}")
            {
                return "PC DOKTOR";
            }
            else if (productCode == "{EAA8009B-C44A-491F-AA13-16A654F54A75}")
            {
                return "DoktorCH";
            } else
            {
                Debug.Fail("Nepodporovaný productCode "+productCode);
                return null;
            }
		}

		public static string GetApplicationPath_(string productCode)
		{
			//pouzit getSetupSettingsSection_ se vyrobi registry key
			//a pak se z toho dostane v HKLM ApplicationPath

            string section = getSetupSettingsSection_(productCode);
            if (section == null)
            {
                return null;
            }

            using (RegistryKey appPathKey = Registry.LocalMachine.OpenSubKey(
                "SOFTWARE\\SOLNENIX Ltd.\\" + section + "\\SetupSettings", false))
            {
                if (appPathKey == null)
                {
                    return null;
                }

                return appPathKey.GetValue("ApplicationPath") as string;
            }
		}

        static string getSetupSettingsSection_(string productCode)
        {
            string res = GetDoktorIniSection_(productCode);
            if (res == "Armáda ČR")
            {
                res = "PC DOKTOR";
            }
			return res;
		}

		//AppMod jen pro Windows Vista (pro NT však takovýto klíč neexistuje), 
		// to znamená, že každá databáze na vistě je jen pro tohoto uživatele platná a on s ní pracuje pro svý účty. 
		//Windows XP a Windows 2000 jsou systémy, jenž neznají pojem redirect, není tedy třeba jej řešit.

		static string get_appMod_(string productRegLabel)
		{
			string appMod=null;
			string key="Software\\SOLNENIX LTD.\\"+productRegLabel;
			using (RegistryKey lmKey=Registry.LocalMachine.OpenSubKey(key,false))
			{
				if (lmKey!=null)
				{
					appMod=lmKey.GetValue("AppMod") as string;
				}
			}
			return appMod;
		}

		static string get_netTypeReg_(string productRegLabel, string appmod)
		{
			string netType=null;

			RegistryKey rootKey;
			if (appmod=="CU")
			{
				rootKey=Registry.CurrentUser;
			}
			else if (appmod=="LM")
			{
				rootKey=Registry.LocalMachine;
			}
			else
			{
				rootKey=null;
			}

			if (rootKey!=null)
			{
				using (RegistryKey appSetKey=rootKey.OpenSubKey("Software\\SOLNENIX LTD.\\"+productRegLabel+"\\AppSet",false))
				{
					if (appSetKey!=null)
					{
						netType=appSetKey.GetValue("NetType") as string;
					}
				}
			}
			return netType;
		}

		static string get_netTypeIni_(string doktorIniPath, string productRegLabel)
		{
			string netType=null;
			string ERR=null;
			mtconflib.MTree T=new mtconflib.MTree();
			int res=mtconflib.MTini.GET(ref ERR,productRegLabel,T,doktorIniPath);
			if (res>=0)
			{
				string verS=T.GET("VERSION");
				int ver;
				if (verS==null)
				{
					ver=0;
				}
				else
				{
					ver=int.Parse(verS.Trim());
				}

				if (ver>=2)
				{
					string netTypeIni=T.GET("NETTYPE");
					if (netTypeIni!=null)
					{
						netType=netTypeIni;
					}
					else
					{
						netType="0"; //32x byl doktor.ini bez sekce netType.
					}
				}
			}
			else
			{
				Trace.WriteLine("Nekonzistentní konfigurace: konfigurace ini souboru "+doktorIniPath+" obsahuje chybu. "+ERR);
			}

			return netType;
		}

		/// <summary>returns success</summary>
		/// <param name="productCode"></param>
		/// <param name="nettype"></param>
		/// <returns></returns>
		public static bool GetNetType_(string productCode,out int nettype)
		{
			bool res=false;
			nettype=-1;

			string appdir_=GetApplicationPath_(productCode);

			string doktorIniPath=appdir_!=null ? appdir_+"doktor.ini" : null;
			string productRegLabel=GetDoktorIniSection_(productCode);//reglabel existuje ve všech produktech, proto lze napsat produsct code 32bit <-> regLabel (vč. productcode pro 64bit na generic msi guid) 

			if (doktorIniPath!=null && productRegLabel!=null)
			{
				string netType=get_netTypeIni_(doktorIniPath,productRegLabel);
				if (netType==null)
				{
					string appMod=get_appMod_(productRegLabel);
					netType=get_netTypeReg_(productRegLabel,appMod==null? "LM" : appMod);
				}

				if (netType!=null)
				{
					res=true;
					nettype=Convert.ToInt32(netType.Trim()); //netType nemuze byt null!!
				}
			}

			return res;
		}


		//Zjístíme jestli je druhá instalace lokální nebo daleko v síti
		// prohlížení informací z registů (viz klíč LocalServer32, kdy je určen útvar, odpovědný za provoz 32x proxy).
		public static bool IsDoktorProxyLocalX()
		{
			bool res; //docela paranoia, protože GUID je stejnej
			using (RegistryKey cu_key=Registry.ClassesRoot.OpenSubKey("CLSID\\{C6F764F2-B3B9-11D3-A549-444553540000}\\LocalServer32",false))
			{
				res=(cu_key!=null);
			}
			return res;
		}

        public static string GetShareNameX(string productCode)
        {
            if (productCode == "{DAE0BCBC-03F9-4D57-B35D-3EB401D9C551}")
            {
                return "NISUP";
            }
            else if (productCode == "{C22D63BF-A4D1-49D2-A778-2A6FE3E89D77}")
            {
                return "VETUP";
            }
            else
            { //{8926A554-D247-4384-9527-3A4FA536C0F1} {69222209-239B-412D-8F2F-F3E1B5EDA5FC}  doktor NIS GOR VET
                return "DIALOGUP";
            }
        }

		public static string GetDcomServerHost_()
		{
			string hostNameOfDialogProxy=null;
			using (RegistryKey cu_key = Registry.ClassesRoot.OpenSubKey("AppID\\{C6F764F2-B3B9-11D3-A549-444553540000}",false))
			{
				if (cu_key!=null)
				{
					//hostname proxyserveru (jména netbios upper):
					hostNameOfDialogProxy= cu_key.GetValue("RemoteServerName") as string;
				}
			}

			return hostNameOfDialogProxy;
		}
	}
}
