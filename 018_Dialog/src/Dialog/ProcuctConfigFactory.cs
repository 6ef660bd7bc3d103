using System;
using System.Collections.Generic;
using Dialog.Win32;

namespace Dialog
{
	public class ProcuctConfigFactory
	{
		public static IDictionary<string,ISolneNixConfig> CreateConfigs()
		{
			IDictionary<string,ISolneNixConfig> r=new Dictionary<string, ISolneNixConfig>();

			string[] knownProductCodes=new string[]
			{
							 "{58F33F03-A35F-4CE4-A9C8-89DD6273A32E}"
							,"{F449DCDA-0C08-4356-A091-A20C6CB3672E}"
							,"{81F07A4F-A47E-4E0F-A75D-D24BD09BB2D8}" //PC DOKTOR
							,"{DAE0BCBC-03F9-4D57-B35D-3EB401D9C551}" //PC DOKTOR NIS
							,"{C22D63BF-A4D1-49D2-A778-2A6FE3E89D77}" //PC DOKTOR VET
							,"{69222209-239B-412D-8F2F-F3E1B5EDA5FC}" //doktor GOR
							,"{8926A554-D247-4384-9527-3A4FA536C0F1}" //doktor
							,"{EAA8009B-C44A-491F-AA13-16A654F54A75}" //doktorCH
			};
			foreach (string productCode in knownProductCodes)
			{
				int p=Msi.MsiQueryProductState(productCode);
				if (p==(int)Msi.INSTALLSTATE.INSTALLSTATE_DEFAULT || p==(int)Msi.INSTALLSTATE.INSTALLSTATE_LOCAL || p==(int)Msi.INSTALLSTATE.INSTALLSTATE_ADVERTISED)
				{
					ISolneNixConfig cfg=CreateConfig(productCode);
					r.Add(productCode,cfg);
				}
			}
			return r;
		}

		public static ISolneNixConfig CreateConfig(string productCode)
		{
			ISolneNixConfig cfg;
			switch(productCode)
			{
				case "{58F33F03-A35F-4CE4-A9C8-89DD6273A32E}":
					cfg=new AmicusClient(productCode); break;
				
				case "{F449DCDA-0C08-4356-A091-A20C6CB3672E}":
					cfg=new AmicusServer(productCode); break;
				
				case "{81F07A4F-A47E-4E0F-A75D-D24BD09BB2D8}": //PC DOKTOR
				case "{DAE0BCBC-03F9-4D57-B35D-3EB401D9C551}": //PC DOKTOR NIS - PC Doktor + GOR VETERINY
				case "{C22D63BF-A4D1-49D2-A778-2A6FE3E89D77}": //PC DOKTOR VET - vše jde v doktoru NIS od jeho verze 3.8
				case "{69222209-239B-412D-8F2F-F3E1B5EDA5FC}": //package a doktor GOR, GOR VETERINY
                case "{8926A554-D247-4384-9527-3A4FA536C0F1}": //package a doktor
                case "{EAA8009B-C44A-491F-AA13-16A654F54A75}": //DoktorCH
					int nettype;
					if (!PCDhelper.GetNetType_(productCode,out nettype))
					{
						nettype=0;//doktor.ini můž chybět např. v P2000, pak bude per default local.
					}

					switch(nettype)
					{
						case 0:
							cfg=new PCDLocal(productCode);
							break;

						case 1:
							cfg=new PCDCacheClient(productCode);
							break;

						case 2:
                            bool proxyLocal = PCDhelper.IsDoktorProxyLocalX();
                            if (proxyLocal)
							{
								cfg=new PCDDcomServer(productCode);
							}
							else
							{
								cfg=new PCDDcomClient(productCode);
							}
							break;

						default:
							throw new ApplicationException("Špatná konfigurace, nepodporovaný nettype");
					}
					break;

				default:
					throw new ApplicationException("Špatná konfigurace, nepodporovaný productCode");
			}
			return cfg;
		}
	}
}
