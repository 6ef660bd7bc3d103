/*
 * Imports a processed-results JSON file back into BIS. BISImport.Import lets the user pick a file,
 * copies it to a fixed name in the temp folder and loads it. It then hands the same Json object
 * first to BISNotifikace for import and confirmation and then to BISProtokoly, whose return value
 * becomes the result. BISProtokoly works with the server through WsServices: Import writes each
 * processed submission back, and Export pulls three protocol lists into one JObject.
 */
using NETMSXML2;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace valvivex.eNeschopenka {
	/// <summary>
	/// BIS - EditorGate v4.31
	/// </summary>
	[ComVisible(false)]
	public class BISImport: IDisposable {
		public bool Disposing { get; private set; } = false;

		public BISImport() {
			// Construction throws ExternalException when the BIS mode or database version check
			// fails, so no instance exists outside BIS mode.
			if(!BISHelper.TestMode(this))
				throw new ExternalException();
		}

		public void Dispose() {
			if(this.Disposing) return;
			this.Disposing = true;
		}

		public int Import() {
			logger.Logger.MethodAndTrace();

			int result = 0;

			string fileSelectPath = string.Empty;
			string selectedFile = BISHelper.OpenFile(ref fileSelectPath, "resultCssz_{0}.json");
			

			// OpenFile returns an empty string only on Cancel, which is reported as code 12002.
			if(selectedFile == "") {
				MessageBox.Show("Nebyl vybrán žádný soubor pro načtení.", "Info");
				logger.Logger.ResultAndTrace(new logger.LoggerParams("return", CsszErrors.AppInfoNoSelectFileRead.ToString()));
				return 12002;
			}

			string selectFileLocale = Path.GetTempPath() + "valvivex.epnResult.json";

			try {
				// The copy overwrites any earlier temp file, and from here on the copy is read,
				// not the chosen file.
				File.Copy(selectedFile, selectFileLocale, true);
			} catch(Exception ex) {
				logger.Logger.Exception(ex, false);
				throw new CsszException(ex, CsszErrors.AppErrorFile);
			}

			Json epnRead = new Json();
			if(!epnRead.Load(selectFileLocale)) {
				logger.Logger.ResultAndTrace(new logger.LoggerParams("return", CsszErrors.AppErrorReadJson.ToString()));
				return 10017;
			}

			try {
				// Notifications are processed before protocols; a CsszException from them skips
				// the protocol import and its error code becomes the result.
				using(BISNotifikace notifikace = new BISNotifikace()) {
					notifikace.Import(epnRead);
					notifikace.Confirm(epnRead);
				}

				using(BISProtokoly provolani = new BISProtokoly()) {
					result = provolani.Import(epnRead);
				}
			} catch (CsszException cex) {
				result = cex.ErrorCode;
			} catch (Exception ex) {
				logger.Logger.Exception(ex, false);
				throw new CsszException(ex, CsszErrors.Unknown);
			}

			logger.Logger.ResultAndTrace(new logger.LoggerParams("return", result.ToString()));
			return result;
		}
	}

	[ComVisible(false)]
	internal class BISProtokoly: IDisposable {

		public bool Disposing { get; private set; } = false;

		public BISProtokoly() {
			logger.Logger.Method();
		}

		public void Dispose() {
			if(this.Disposing) return;
			this.Disposing = true;
		}

		public int Export(ref Newtonsoft.Json.Linq.JObject targetJson) {
			int result = 0;

			SeznamProtokolu prohlaseni = null;
			SeznamProtokolu eprohlaseni = null;
			SeznamProtokolu zruseni = null;

			try {
				eprohlaseni = this.DejSeznam("E");
				prohlaseni = this.DejSeznam("S");
				zruseni = this.DejSeznam("F");

				// Lists are fetched as E, S, F but merged as S, E, F; each ExportFromBIS call
				// returns the updated JObject that the next call receives.
				targetJson = prohlaseni.ExportFromBIS(targetJson);
				targetJson = eprohlaseni.ExportFromBIS(targetJson);
				targetJson = zruseni.ExportFromBIS(targetJson);
			} catch (Exception ex) {
				result = 10016;
				// Any failure while fetching or merging comes out as CsszException with code
				// 10016.
				throw new CsszException(ex, result);
			} finally {
				eprohlaseni = null;
				prohlaseni = null;
			}

			return result;
		}

		public int Import(Newtonsoft.Json.Linq.JObject json) {

			if(json == null) {
				throw new CsszException(10015, "Argument 'json' is required.");
			}

			int result = 0;

			XmlDocument odpoved = null;

			try {
				using(WsServices ws = new WsServices()) {
					int documentId = 0;

					// Each entry of the ZpracovanePodani array needs protokol, stav and a Base64
					// cssz text holding the XML response; if the array is missing, the foreach
					// throws and the catch below rethrows it as CsszException with
					// CsszErrors.Unknown.
					foreach (Newtonsoft.Json.Linq.JToken protokol in (Newtonsoft.Json.Linq.JToken)json.SelectToken("ZpracovanePodani")) {
						string docId = protokol.SelectToken("protokol")?.ToString();
						string stav = protokol.SelectToken("stav")?.ToString();

						string cssz = Base64.Decode(protokol.SelectToken("cssz")?.ToString());

						if (!string.IsNullOrEmpty(docId) && !string.IsNullOrEmpty(stav) && !string.IsNullOrEmpty(cssz)) {
							// Entries with an empty field or a non-numeric protokol are skipped
							// without notice; only the rest reach the server.
							if (int.TryParse(docId, out documentId)) {

								odpoved = new XmlDocument();
								odpoved.LoadXml(cssz);

								using (epnResult epn = new epnResult(odpoved)) {
									// The document id, parsed response and status are sent to the
									// URL from ComStarter.Core, one call per valid entry.
									ws.ZapisOdpoved(ComStarter.Core.GetUrl(), documentId, epn, odpoved, stav);
								}

								odpoved = null;
							}
						}
					}
				}
			} catch (CsszException cex) {
				result = cex.ErrorCode;
			} catch (Exception ex) {
				throw new CsszException(ex, CsszErrors.Unknown);
			}

			return result;
		}

		private SeznamProtokolu DejSeznam(string stav) {

			if(string.IsNullOrEmpty(stav))
				throw new CsszException(10015, "Argument 'DejSeznam.stav' is required.");

			SeznamProtokolu result = null;

			using(WsServices ws = new WsServices()) {
				WsFilter filtr = new WsFilter {
					Stav = stav
				};

				// Each call opens its own WsServices instance, filtered only by the given status
				// code.
				result = ws.DejSeznamAsObject(filtr);
			}

			return result;
		}
	}
}
