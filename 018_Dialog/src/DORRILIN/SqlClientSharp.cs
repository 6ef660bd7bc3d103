using Dialog;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;

namespace DORRILIN
{
    /// <summary>
    /// SqlClientSharp - poskytuje rozhraní datového serveru SqlServer
    /// v programovacím jazyku C#.
    /// </summary>
    public class SqlClientSharp : IDisposable, ISqlClient, ISqlContract
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch("sqlclientsharp", "Protokoluje rozhranni " + typeof(SqlClientSharp).ToString(), "1");
        private static BooleanSwitch ssIntfData = new BooleanSwitch("sqlclientsharpData", "Protokoluje data pro rozhranni " + typeof(SqlClientSharp).ToString(), "0");
        private ISqlClient cli = null;

        /// <summary>
        /// Konstruktor SqlClientSharp.
        /// </summary>
        public SqlClientSharp()
        {
            try
            {
                Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+SqlClientSharp|", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s")));

                Assembly cliAssm = Assembly.Load("msqlclio, PublicKeyToken=78e00a37dbb6a03f");
                if (cliAssm == null)
                {
                    throw new InvalidOperationException("Nepodařilo se zavést knihovnu msqlclio");
                }

                cli = (ISqlClient)cliAssm.CreateInstance("DORRILIN.SqlClient");

                Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-SqlClientSharp|", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s")));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Konstruktor SqlClientSharp.
        /// </summary>
        /// <param name="cli">Instance objektu ISqlClient.</param>
        public SqlClientSharp(ISqlClient cli)
        {
            this.cli = cli;
        }

        /// <summary>
        /// Metoda ukončí používání objektu ISqlContract.
        /// </summary>
        public void Dispose()
        {
            if (cli != null && cli is IDisposable)
            {
                (cli as IDisposable).Dispose();
            }
        }

        private string getDefaultSrvAddr(string productCode, out string productDirectory)
        {
            string defaultSrvAddr = "";
            IPCD productIPCD = (IPCD)ProcuctConfigFactory.CreateConfig(productCode);
            productDirectory = productIPCD.Directory.TrimEnd('\\') + "\\";
            if (productIPCD is IPCDClientConfig && (productIPCD as IPCDClientConfig).IsCentralUpgrade)
            {
                string setupXmlFullName = (productIPCD as IPCDClientConfig).CentralUpgradeDir + "setup.xml";
                if (File.Exists(setupXmlFullName))
                {
                    XmlDocument xmlD = new XmlDocument();
                    xmlD.XmlResolver = null;
                    xmlD.Load(setupXmlFullName);
                    XmlNode root = xmlD.SelectSingleNode("/setupConfig/webAppServer");
                    if (root != null)
                    {
                        string pathCud = setupXmlFullName.Split('\\')[2];
                        defaultSrvAddr = string.Format("http://{0}/{1}/{2}", pathCud, "dialogup", "dorrilin.rem");
                    }
                }
            }
            if (defaultSrvAddr.Length == 0)
            {
                if (productIPCD is Dialog.PCDDcomClient || productIPCD is Dialog.PCDDcomServer)
                {
                    defaultSrvAddr = "dcom://localhost";
                }
            }
            if (defaultSrvAddr.Length == 0)
            {
                defaultSrvAddr = string.Format("file://{0}", productDirectory.ToLower());
            }
            return defaultSrvAddr;
        }

        /// <summary>
        /// Metoda pro zjištění HOST adresy datového serveru.
        /// </summary>
        /// <param name="productCode">Kód produktu Dialogu, který obsluhuje moniker databáze.</param>
        /// <returns>Adresa databáze.</returns>
        public string GetDefaultSrvAddr(string productCode)
        {
            string productDirectory;
            return getDefaultSrvAddr(productCode, out productDirectory);
        }

        /// <summary>
        /// Metoda poskytne adresu datového serveru pro databázi s monikerem.
        /// </summary>
        /// <param name="moniker">Moniker databáze jehož adresa se hledá.</param>
        /// <param name="productCode">Kód produktu Dialogu, který obsluhuje moniker databáze.</param>
        /// <returns>Adresa databáze.</returns>
        public string GetServerAddress(string moniker, string productCode)
        {
            string serverAddress, productDirectory;
            string defServAddr = getDefaultSrvAddr(productCode, out productDirectory);
            Uri dsaUri = new Uri(defServAddr);
            string scheme = dsaUri.Scheme;
            switch (scheme)
            {
                case "file":
                    string localPath = dsaUri.LocalPath;
                    string fileName = localPath.TrimEnd('\\') + "\\" + moniker;
                    if (File.Exists(fileName))
                    {
                        serverAddress = defServAddr;
                    }
                    else
                    {
                        serverAddress = "";
                    }
                    break;
                case "http":
                default:
                    string dddName = productDirectory + moniker;
                    if (File.Exists(dddName))
                    {
                        serverAddress = "file://" + productDirectory.TrimEnd('\\');
                    }
                    else
                    {
                        serverAddress = defServAddr;
                    }
                    break;
            }
            return serverAddress;
        }

        /// <summary>
        /// Metoda zavádí nový datovým zdroj.
        /// </summary>
        /// <param name="moniker">Moniker nového datového zdroje.</param>
        /// <param name="serverAddress">Adresa nového datového zdroje. Rozlišuje lokálnost (URL color style) a DCOM zdroje (startovací adresář DialogUp).</param>
        public void Attach(string moniker, string serverAddress)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Attach|{2}|{3}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, serverAddress));

            cli.Attach(moniker, serverAddress);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Attach|", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Metoda zavádí nový datovým zdroj.
        /// </summary>
        /// <param name="databaseMoniker">Moniker nového datového zdroje.</param>
        /// <param name="serverUrl">Adresa nového datového zdroje. Rozlišuje lokálnost (URL color style) a DCOM zdroje (startovací adresář DialogUp).</param>
        /// <param name="serverEngine">Instance objektu implementujícího rozhranní ISqlServer (dosud nevyužito).</param>
        public void Attach(string databaseMoniker, string serverUrl, ISqlServer serverEngine)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Attach|{2}|{3}|{4}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), databaseMoniker, serverUrl, serverEngine));

            cli.Attach(databaseMoniker, serverUrl, serverEngine);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Attach|", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Metoda odstraní záznamy v tabulce vyhovující zadání.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        public void Delete(string moniker, string tableName, string[] colNames, object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Delete|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            cli.Delete(moniker, tableName, colNames, values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Delete|", ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Metoda odstraní všechny záznamy v tabulce vyhovující zadání (klíčové hodnoty NE musí korespondovat).
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        public void DeleteAll(string moniker, string tableName, string[] colNames, object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+DeleteAll|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            cli.DeleteAll(moniker, tableName, colNames, values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-DeleteAll|", ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Metoda odstraní datovým zdroj.
        /// </summary>
        /// <param name="moniker">Moniker databáze. Pozor ne adresa datového zdroje.</param>
        public void Detach(string moniker)
        {
            cli.Detach(moniker);
        }

        /// <summary>
        /// Metoda zjistí existenci souladu hodnot similované klávesy se záznamem v databázi.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <returns>Bylo nalezen soulad hodnot similované klávesy se záznamem v databázi.</returns>
        public bool Exist(string moniker, string tableName, string[] colNames, object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Exist|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            bool result = cli.Exist(moniker, tableName, colNames, values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Exist|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result));

            return result;
        }

        /// <summary>
        /// Metoda zjistí existenci souladu vyplněných hodnot similované klávesy se záznamem v databázi. Nulové hodnoty v klíči se ignorují.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <returns>Bylo nalezen soulad vyplněných hodnot similované klávesy se záznamem v databázi.</returns>
        public bool ExistAny(string moniker, string tableName, string[] colNames, object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+ExistAny|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            bool result = cli.ExistAny(moniker, tableName, colNames, values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-ExistAny|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), result));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí záznamu na základě similovaného klíče.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <returns>Byly zjištěny hodnoty polí.</returns>
        public bool Get(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Get|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            bool result = cli.Get(moniker, tableName, colNames, ref values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Get|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), string.Join("^", Array.ConvertAll(values, o => string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd())), result));

            return result;
        }

        /// <summary>
        /// Metoda zjistí číslo verze pravidel v databázi.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <returns>Číslo verze pravidel v databázi.</returns>
        public long GetUserVersion(string moniker)
        {
            return cli.GetUserVersion(moniker);
        }

        /// <summary>
        /// Metoda přidá nový záznam.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        public void Insert(string moniker, string tableName, string[] colNames, Object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Insert|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            cli.Insert(moniker, tableName, colNames, values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Insert", ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Metoda přečte hodnoty polí dalšího záznamu vyhovujícího zadání.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <returns>Byly zjištěny hodnoty polí dalšího záznamu.</returns>
        public bool Next(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Next|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            bool result = cli.Next(moniker, tableName, colNames, ref values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Next|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), string.Join("^", Array.ConvertAll(values, o => string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd())), result));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí prvního záznamu vyhovujícího zadání.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <returns>Byly zjištěny hodnoty polí prvního záznamu.</returns>
        public bool NextFirst(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+NextFirst|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            bool result = cli.NextFirst(moniker, tableName, colNames, ref values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-NextFirst|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), string.Join("^", Array.ConvertAll(values, o => string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd())), result));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí předchozího záznamu vyhovujícího zadání.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <returns>Byly zjištěny hodnoty polí předchozího záznamu.</returns>
        public bool Prev(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Prev|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            bool result = cli.Prev(moniker, tableName, colNames, ref values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Prev|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), string.Join("^", Array.ConvertAll(values, o => string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd())), result));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí prvního předchozího záznamu vyhovujícího zadání.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <returns>Byly zjištěny hodnoty polí prvního předchozího záznamu.</returns>
        public bool PrevFirst(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+PrevFirst|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            bool result = cli.PrevFirst(moniker, tableName, colNames, ref values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-PrevFirst|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), string.Join("^", Array.ConvertAll(values, o => string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd())), result));

            return result;
        }

        /// <summary>
        /// Metoda nastaví nové hodnoty polí posledního přečteného (next|prev) záznamu.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        public void Set(string moniker, string tableName, string[] colNames, object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Set|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            cli.Set(moniker, tableName, colNames, values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Set", ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Metoda změní hodnoty záznamu na základě similovaného klíče.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        public void Update(string moniker, string tableName, string[] colNames, object[] values)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Update|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            cli.Update(moniker, tableName, colNames, values);

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-Update", ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Metoda změní schema tabulky.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="description">Popis tabulky v DORRILIN DDL jazyku.</param>
        public void AlterTable(string moniker, string tableName, string description)
        {
            cli.AlterTable(moniker, tableName, description);
        }

        /// <summary>
        /// Metoda vytvoří databázi.
        /// </summary>
        /// <param name="moniker">Název nově vytvářené databáze.</param>
        /// <param name="serverAddress">Adresa databáze.</param>
        /// <param name="parameters">Parametry.</param>
        public void CreateDatabase(string moniker, string serverAddress, string parameters)
        {
            cli.CreateDatabase(moniker, serverAddress, parameters);
        }

        /// <summary>
        /// Metoda vytvoří novou tabulku.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="description">Popis tabulky v DORRILIN DDL jazyku.</param>
        public void CreateTable(string moniker, string tableName, string description)
        {
            cli.CreateTable(moniker, tableName, description);
        }

        /// <summary>
        /// Metoda vymaže databázi.
        /// </summary>
        /// <param name="moniker">Název smazávané databáze.</param>
        /// <param name="serverAddress">Host adresa databáze.</param>
        public void DropDatabase(string moniker, string serverAddress)
        {
            cli.DropDatabase(moniker, serverAddress);
        }

        /// <summary>
        /// Metoda vymaže tabulku.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        public void DropTable(string moniker, string tableName)
        {
            cli.DropTable(moniker, tableName);
        }

        /// <summary>
        /// Metoda umožní zavedení dat do databázových tabulek, které mohou porušit referenční integritu.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        public void InsertRaw(string moniker, string tableName, string[] colNames, object[] values)
        {
            cli.InsertRaw(moniker, tableName, colNames, values);
        }

        /// <summary>
        /// Metoda vynutí nastavení propojení tabulek. 
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        public void EnforceConstraints(string moniker, string tableName)
        {
            cli.EnforceConstraints(moniker, tableName);
        }

        /// <summary>
        /// Metoda poskytuje dotaz do databázıe.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="sql">SQL dotaz.</param>
        /// <param name="sqlParams">Pole jmen parametrů v SQL dotazu.</param>
        /// <param name="paramValues">Pole hodnot jmen parametrů v SQL dotazu.</param>
        public object[, ] Query(string moniker, string sql, string[] sqlParams, object[] paramValues)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+Query|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, sql, string.Join("|", sqlParams), string.Join("^", Array.ConvertAll(paramValues, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); }))));

            return cli.Query(moniker, sql, sqlParams, paramValues);
        }

        /// <summary>
        /// Metoda přečte hodnoty polí prvního záznamu, který následuje záznam se similovaným klíčem.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <param name="count">Velikost dílu.</param>
        /// <returns>Načtený díl databáze.</returns>
        public object[, ] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+NextVFirst|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); })), count));

            object[, ] result = cli.NextVFirst(moniker, tableName, colNames, values, count);
            foreach (object x in result)
            {
                Trace.WriteIf(SqlClientSharp.ssIntfData.Enabled, string.Format("{0};", x));
            }

            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-NextVFirst|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result.GetLength(0)));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí prvního záznamu, který následuje záznam se similovaným klíčem.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <param name="count">Velikost dílu.</param>
        /// <returns>Načtený díl databáze.</returns>
        public object[, ] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+NextVFirst|{2}|{3}|{4}|{5}|{6}|{7}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); })), count, string.Join("^", index ?? new string[]{ })));

            object[, ] result = cli.NextVFirst(moniker, tableName, colNames, values, count, index);
            foreach (object x in result)
            {
                Trace.WriteIf(SqlClientSharp.ssIntfData.Enabled, string.Format("{0};", x));
            }
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-NextVFirst|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result.GetLength(0)));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí záznamů, které následují záznam se similovaným klíčem.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <param name="count">Velikost dílu.</param>
        /// <returns>Načtený díl databáze.</returns>
        public object[, ] NextV(string moniker, string tableName, string[] colNames, object[] values, long count)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+NextV|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); })), count));

            object[, ] result = cli.NextV(moniker, tableName, colNames, values, count);
            foreach (object x in result)
            {
                Trace.WriteIf(SqlClientSharp.ssIntfData.Enabled, string.Format("{0};", x));
            }
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-NextV|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result.GetLength(0)));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí záznamů, které následují záznam se similovaným klíčem.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <param name="count">Velikost dílu.</param>
        /// <returns>Načtený díl databáze.</returns>
        public object[, ] NextV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+NextV|{2}|{3}|{4}|{5}|{6}|{7}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); })), count, string.Join("^", index ?? new string[]{ })));

            object[, ] result = cli.NextV(moniker, tableName, colNames, values, count, index);
            foreach (object x in result)
            {
                Trace.WriteIf(SqlClientSharp.ssIntfData.Enabled, string.Format("{0};", x));
            }
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-NextV|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result.GetLength(0)));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí prvního záznamu, který předchází záznam se similovaným klíčem.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <param name="count">Velikost dílu.</param>
        /// <returns>Načtený díl databáze.</returns>
        public object[, ] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+PrevVFirst|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); })), count));

            object[, ] result = cli.PrevVFirst(moniker, tableName, colNames, values, count);
            foreach (object x in result)
            {
                Trace.WriteIf(SqlClientSharp.ssIntfData.Enabled, string.Format("{0};", x));
            }
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-PrevVFirst|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result.GetLength(0)));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí prvního záznamu, který předchází záznam se similovaným klíčem.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <param name="count">Velikost dílu.</param>
        /// <returns>Načtený díl databáze.</returns>
        public object[, ] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+PrevVFirst|{2}|{3}|{4}|{5}|{6}|{7}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); })), count, string.Join("^", index ?? new string[]{ })));

            object[, ] result = cli.PrevVFirst(moniker, tableName, colNames, values, count, index);
            foreach (object x in result)
            {
                Trace.WriteIf(SqlClientSharp.ssIntfData.Enabled, string.Format("{0};", x));
            }
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-PrevVFirst|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result.GetLength(0)));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí záznamů, které předcházejí záznam se similovaným klíčem.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <param name="count">Velikost dílu.</param>
        /// <returns>Načtený díl databáze.</returns>
        public object[, ] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+PrevV|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); })), count));

            object[, ] result = cli.PrevV(moniker, tableName, colNames, values, count);
            foreach (object x in result)
            {
                Trace.WriteIf(SqlClientSharp.ssIntfData.Enabled, string.Format("{0};", x));
            }
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-PrevV|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result.GetLength(0)));

            return result;
        }

        /// <summary>
        /// Metoda přečte hodnoty polí záznamů, které předcházejí záznam se similovaným klíčem.
        /// </summary>
        /// <param name="moniker">Moniker databáze.</param>
        /// <param name="tableName">Jméno tabuky.</param>
        /// <param name="colNames">Pole jmen sloupců.</param>
        /// <param name="values">Pole hodnot.</param>
        /// <param name="count">Velikost dílu.</param>
        /// <returns>Načtený díl databáze.</returns>
        public object[, ] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|+PrevV|{2}|{3}|{4}|{5}|{6}|{7}", ssIntf.DisplayName, DateTime.Now.ToString("s"), moniker, tableName, string.Join("^", colNames), string.Join("^", Array.ConvertAll(values, delegate (object o) { return string.Format("{0}", o).PadRight(20).Substring(0, 20).TrimEnd(new Char[] { }); })), count, string.Join("^", index ?? new string[]{ })));

            object[, ] result = cli.PrevV(moniker, tableName, colNames, values, count, index);
            foreach (object x in result)
            {
                Trace.WriteIf(SqlClientSharp.ssIntfData.Enabled, string.Format("{0};", x));
            }
            Trace.WriteLineIf(SqlClientSharp.ssIntf.Enabled, string.Format("[{0}]|{1}|-PrevV|{2}", SqlClientSharp.ssIntf.DisplayName, DateTime.Now.ToString("s"), result.GetLength(0)));

            return result;
        }
    }
}
