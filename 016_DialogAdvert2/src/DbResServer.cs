using System;
using System.Xml;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Net.Cache;
using System.Runtime.InteropServices;
using System.Configuration;
using DORRILIN;

namespace Dialog.Advert2 {
	/// <summary>
	/// Implementace ResrurceServer pro použití z databáze
	/// </summary>
	public class DbResServer : IResourceServer_v2, IResourceServer, IDisposable {
		private const string databasemoniker = "advert.db3";
		private ISqlClient connection;
		private string company = "";

		/// <summary>
		/// Základní konstruktor 
		/// </summary>
		public DbResServer () {
			CreateConnection (String.Empty);
		}
		/// <summary>
		/// Konstruktor pro databázi umístěnou v jiném než defaultním PATHu
		/// </summary>
		/// <param name="path">Path k adresáři, kde je umístěn soubor s databází</param>
		public DbResServer (string path) {
			CreateConnection (path);
		}
		/// <summary>
		/// obecný konstruktor, nutný kvůli IReguOperation
		/// </summary>
		/// <param name="path"></param>
		/// <param name="file"></param>
		public DbResServer(string path, string file) {
			CreateConnection(path);
			var fileCompany = file;
			if (fileCompany != "")
				fileCompany = fileCompany.Split('_')[0];
			company = fileCompany.ToLower(CultureInfo.InvariantCulture);
		}

		#region Dispose
		public void Dispose()
		{
			BannerControl.WriteLog("+DbResServer.Dispose", null);
            ((IDisposable)connection).Dispose();
			BannerControl.WriteLog("-DbResServer.Dispose", null);
		}
		#endregion

		#region GetBannerList

		/// <summary>
		/// Zjištění seznamu konfiguračních souborů pro zadanou firmu
		/// </summary>
		/// <param name="comp">Název firmy</param>
		/// <returns>seznam konfiguračních souborů firmy</returns>
		public string[] GetBannerList(string comp) {
			if (comp == "*** Všechny firmy ***") { comp = ""; }
			comp = comp.ToUpper();

			string ret = "|";
			if (connection == null) CreateConnection(String.Empty);
			object[] retObj = new object[] { "" };
			while (connection.Next(databasemoniker, "files", new string[] { "fileKey" }, ref retObj)) {
				string nextWorkFile = ((string)retObj[0]).ToLower();
				if (nextWorkFile.EndsWith(".xml")) {
					if (comp != ""){
						if (nextWorkFile.Split('_')[0].ToUpper() != comp) continue;
					}
					if(!(ret.Contains("|" +nextWorkFile+"|")))
                        ret = ret + nextWorkFile + "|";
				}
			}
			ret = ret.Trim('|');
			return ret.Split('|');
		}
		#endregion

		#region GetBitmap
		/// <summary>
		/// Vrací Bitmapu z databáze.
		/// V databázi je bitmapa uložena v komprimovaném tvaru
		/// </summary>
		/// <param name="file">název souboru obrázku s příponou</param>
		/// <returns>objekt bitmapa</returns>
		public Bitmap GetBitmap(string file) {
			if (file == "") { return null; }
			Bitmap ret = null;
			file = file.ToLower(CultureInfo.InvariantCulture);
			if (!file.EndsWith(".png")) {
				file += ".png";
			}
			string key = company + "_" + file;
			byte[] data = GetSrcFromDb(key);
			if (data != null && data.Length != 0) {
				using (MemoryStream memStr1 = new MemoryStream(data)) {
					if (memStr1 != null) {
						using (Bitmap tmp = new Bitmap(memStr1)) {
							ret = new Bitmap(tmp);
						}
					}
				}
			}
			return ret;
		}
		#endregion

		#region GetCompList

		/// <summary>
		/// vrací seznam (unikátní) firem, pro které existuje alespoň jeden konfigurační
		/// soubor v adresáři
		/// </summary>
		/// <returns>pole firem (*** Všechny firmy *** není mezi nimi)</returns>
		public string[] GetCompList() {
			string ret = "|";
			if (connection == null) CreateConnection(String.Empty);
			object[] retObj = new object[] { "" };
			while (connection.Next(databasemoniker, "files", new string[] { "fileKey" }, ref retObj)) {
				string nextWorkFile = (string)retObj[0];
				if (nextWorkFile.ToLower().EndsWith(".xml")) {
					string nextCompany = nextWorkFile.Split('_')[0];
					nextCompany = nextCompany.ToUpper();
					if(!(ret.Contains("|" +nextCompany+"|")))
                        ret = ret + nextCompany + "|";
				}
			}
			ret = ret.Trim('|');
			return ret.Split('|');
		}

		#endregion

		#region GetDefFile
		/// <summary>
		/// vrací xml objekt s parametry zadaného banneru.
		/// Je defakto klonem soubrou def_[firma].xml z filesystému
		/// </summary>
		/// <param name="name">název banneru (soubor def_[firma]_[server].xml) resp. jeho identifikátor</param>
		/// <returns>objekt xml se všemi mětřitelnými informacemi</returns>
		public XmlDocument GetDefFile(string name) {
			XmlDocument reti = null;
			if (name != "") {
				name = name.ToLower(CultureInfo.InvariantCulture);
				company = name.Split('_')[0];
				reti = new XmlDocument();
				reti.XmlResolver = null;
				byte[] data = GetSrcFromDb(name);
				if (data != null && data.Length != 0) {
					using (MemoryStream memStr = new MemoryStream(data)) {
						if (memStr != null) {
							reti.Load(memStr);
						}
					}
				}
			}
			return reti;
		}
		#endregion

		#region PrepInfoFile
		/// <summary>
		/// Vrací cestu k webovému souboru.
		/// Pokud daný soubor nemá být webový (začíná tečkou) je stažen do temporary adresáře
		/// a tam i uložen
		/// </summary>
		/// <param name="file">jméno souboru - pokud začíná tečkou je webovým souborem, jinak se stahuje do temp adresáře</param>
		/// <returns>celé jméno souboru včetně temporary cesty</returns>
		public string PrepInfoFile(string file,ResourceServer srvUtil) {
			BannerControl.WriteLog("+DbResServer.PrepInfoFile", file);
			if (file == "") { return ""; }
			if (file.StartsWith(".")) {
				return srvUtil.GetWebPath(file);
			}
			string localName = ResourceServer.GetTempPath(file, null);

			string key = company + "_" + file;
			key = key.ToLower(CultureInfo.InvariantCulture);

			FileInfo fi = new FileInfo(localName);
			using (var fs = fi.Create())
			{
				var data = GetSrcFromDb(key);
				if (data != null)
					fs.Write(data, 0, data.Length);
			}
			if (!fi.Exists || fi.Length==0) {
				if (fi.Exists)
					fi.Delete();
				localName = "";
			}
			BannerControl.WriteLog("+DbResServer.PrepInfoFile", localName);
			return localName;
		}
		#endregion

		#region DORRILIN Connection
		/// <summary>
		/// Vytvoří connection sqLite třídy
		/// </summary>
		/// <param name="serverAddress">Cesta k adresáři s adatovou databází</param>
		private void CreateConnection(string serverAddress) {
			BannerControl.WriteLog("+DbResServer.CreateConnection", serverAddress);
			if (serverAddress == "") {
				var path=ConfigurationManager.AppSettings["DefaultPath"];
				if (path != null)
					serverAddress=path;
			}
			if (serverAddress != "") {
				if (!serverAddress.EndsWith("\\")) serverAddress = serverAddress + "\\";
			}
            connection = DbTools.CreateDb();
            connection.Attach(databasemoniker, serverAddress);
			BannerControl.WriteLog("-DbResServer.createConnection", null);
		}
		/// <summary>
		/// Získání bytového pole z datového zdroje
		/// </summary>
		/// <param name="key">Primární klíč tabulky</param>
		/// <returns>bytová data</returns>
		public byte[] GetSrcFromDb(string key) {
			BannerControl.WriteLog("+DbResServer.GetSrcFromDb", key);
			if (key == "") {
				return null;
			}
			if (connection == null)
				CreateConnection(String.Empty);
			object[] retObj = new object[] { key, null };
			byte[] ret = null;
			bool res=false;
			try {
                res = connection.Get(databasemoniker, "files", new string[] { "fileKey", "data" }, ref retObj);
			}
			catch (Exception ex) { BannerControl.WriteException("*DbResServer.GetSrcFromDb", ex); }
			if (res) {
				ret = (byte[])retObj[1];
				if (ret.Length != 0 && !key.EndsWith(".png"))
					ret = BlobManipulator.Decompress(ret);
			}
			BannerControl.WriteLog("-DbResServer.GetSrcFromDb", ret==null?"0":ret.Length.ToString());
			return ret;
		}


		#endregion


	}
}
