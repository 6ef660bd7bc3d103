/*
 * Describes a client whose central-upgrade directory is read once, in the constructor, through a
 * CacheConnector query chosen by product code. The result is kept in one field. CentralUpgradeDir
 * and CentralUpgradePublishDir both return that field, so IsCentralUpgrade and
 * IsCentralUpgradePublish always agree. Directory is delegated to PCDhelper.GetApplicationPath_ on
 * every read.
 */
using System;

namespace Dialog
{

	/// <summary>
	/// Summary description for PCDCache.
	/// </summary>
	public class PCDCacheClient:IPCDClientConfig, IPCDCentralUpgradePublish
	{

        private string productCode;

        /// <summary>
        /// Null means no usable central-upgrade directory. Otherwise it is a UNC path ending in a
        /// single backslash.
        /// </summary>
        private string centralUpgradePublishDir;


        public PCDCacheClient(string productCode)
        {
            this.productCode=productCode;
            // The query runs here, so constructing the object opens and disposes a connector.
            this.centralUpgradePublishDir = readDirectoryFromCache(productCode);
        }

		#region IPCDClient Members

		public string ProductCode
		{
			get 
            { 
                return productCode;
            }

		}

        public bool IsCentralUpgrade
        {
            get { return CentralUpgradeDir!=null; }
         
        }

        public string CentralUpgradeDir
        {
            get 
            {
                return CentralUpgradePublishDir;
            }
        }


		public string Directory
		{
			get 
            { 
				return PCDhelper.GetApplicationPath_(ProductCode);
			}

		}

		public ConfigType Type
		{
			get {  return ConfigType.PCDCacheClient;}

		}

		#endregion


        private static string readDirectoryFromCache(string productCode)   
        {

            string localCentralUpgradeDir;

            // The using block disposes the connector even if a command throws.
            using (CacheConnector cacheConn = new CacheConnector(CacheConnector.CreateObject(CacheConnector.MConnectorType.Cache), true))
            {

                
                if (productCode == "{81F07A4F-A47E-4E0F-A75D-D24BD09BB2D8}")//nis
                {
                    // Doubles any double quote in the machine name so it stays inside the quoted
                    // argument of the command. For example, a"b becomes a""b.
                    string cmd = @"w $$GetUpDir^|""MIS""|Srv(1,""" + System.Environment.MachineName.Replace("\"", "\"\"") + @""")";
                    string centralUpgradeDirCache = cacheConn.Xecute(cmd);

                    if (!centralUpgradeDirCache.StartsWith("<"))
                    {
                        localCentralUpgradeDir = centralUpgradeDirCache;
                    }
                    else
                    {
                        localCentralUpgradeDir = null;
                    }



                }
                else if (productCode == "{DAE0BCBC-03F9-4D57-B35D-3EB401D9C551}")//nisesc
                {
                    // This branch builds the path from the returned computer name, so it always
                    // starts with \\ and passes the UNC check below. For example, SRV gives
                    // "\\SRV\nisup\".
                    string compName = cacheConn.Xecute(@"w $G(^|""DATA""|WWWho(""Install"",""CompName""))");
                    localCentralUpgradeDir =
                       @"\\" + compName + @"\nisup\" ;


                }
                else if (productCode == "{C22D63BF-A4D1-49D2-A778-2A6FE3E89D77}")//veris
                {
                    string cmd = @"w $$GetDir^VESrvAkt(""" + System.Environment.MachineName.Replace("\"", "\"\"") + @""")";
                    string centralUpgradeDirCache = cacheConn.Xecute(cmd);

                    if (!centralUpgradeDirCache.StartsWith("<"))
                    {
                        localCentralUpgradeDir = centralUpgradeDirCache;
                    }
                    else
                    {
                        localCentralUpgradeDir = null;
                    }

                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Pokoušíte se centrálně aktualizovat produkt, jehož centrální aktualizace na Caché není podporována.");
                    localCentralUpgradeDir = null;
                }


                //zkontroluji, jestli je to UNC cesta
                if (localCentralUpgradeDir != null && !localCentralUpgradeDir.StartsWith(@"\\"))
                {
                    System.Diagnostics.Trace.WriteLine(@"V Caché databázi není uveden adresář pro centrální aktualizaci.");
                    localCentralUpgradeDir = null;
                }


                //zalomeni cesty
                if (localCentralUpgradeDir != null)
                {
                    // Adds the trailing backslash that other paths in this code also end with.
                    localCentralUpgradeDir = localCentralUpgradeDir.TrimEnd('\\') + @"\";
                }

                
            }//using



            return localCentralUpgradeDir;
         
            }



        #region IPCDCentralUpgradePublish Members

        public bool IsCentralUpgradePublish
        {
            get { return centralUpgradePublishDir!=null; }
        }

        public string CentralUpgradePublishDir
        {
            get 
            {
                return centralUpgradePublishDir;
            }
        }

        #endregion
    }


}
