/*
 * Gates BIS actions and wraps Windows Forms file dialogs plus a directory write check. TestMode is
 * the entry check: it requires the BIS mode flag on ComStarter.Core and then defers to TestDB for
 * the schema version, showing a modal message for whichever check fails. The three dialog helpers
 * share one loop that reshows the dialog until the user answers OK or Cancel, returning the chosen
 * path or an empty string. HasWritePermissionOnDir decides from the directory ACL rules that match
 * the current Windows user or its groups.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka {
	[ComVisible(false)]
	public static class BISHelper { 
		/// <summary>
		/// Test zaručí, že BIS je v režimu mode a verze databáze je aspoň 4
		/// Měl by být spouštěn ve všech metodách na začátku
		/// </summary>
		/// <returns></returns>
		public static bool TestMode(object holder) {
			if(!ComStarter.Core.BIS) {
				logger.Logger.Info(new logger.LoggerParams("SolutionBIS.TestMode", "BisMode not activate"));
				valvivex.eNeschopenka.UI.Forms.InformationMessageBox.ShowModal(null, "Akce není dostupná. Není nastaven režim pro B.I.S.", "VALVIVEX eNeschopenka");
			}

			// The && short-circuits, so TestDB and its own message run only when BIS mode is on,
			// and the user sees at most one message per call.
			return (ComStarter.Core.BIS) && TestDB(holder); 
        }
        
		/// <summary>
		/// Otestuje zda databáze je v pořádku
		/// </summary>
		/// <param name="holder"></param>
		/// <returns></returns>
		public static bool TestDB(object holder) {
			// Version 4 is the lowest accepted schema; below it the user gets a modal notice and
			// the method returns false.
			if(ComStarter.Core.DbVersion < 4) {
				logger.Logger.Info(new logger.LoggerParams("SolutionBIS.TestMode", "BisMode not activate"));
				valvivex.eNeschopenka.UI.Forms.InformationMessageBox.ShowModal(null, "VALVIVEX Server nemá aktualizované databázové schéma.\nAkce nebude provedena.", "VALVIVEX eNeschopenka");
			}

			return ComStarter.Core.DbVersion >= 4;
		}

		/// <summary>
		/// Zobrazení dialogu pro výběr místa a jména uloženého souboru
		/// </summary>
		/// <param name="initialPath">Výchozí adresář</param>
		/// <param name="defaultFileName">Výchozí název souboru, {0} je aktuální datum ve formátu yyyMMdd</param>
		/// <returns>Vybraný soubor</returns>
		[STAThread]
		public static string SelectPathToSave(ref string initialPath, string defaultFileName = "epnCssz_{0}.json") {
			string result = null;

			// The {0} placeholder is replaced with the current date in the yyyMMdd pattern; a name
			// without {0} is used unchanged.
			defaultFileName = string.Format(defaultFileName, DateTime.Now.ToString("yyyMMdd"));

			using(SaveFileDialog saveFileDialog = new SaveFileDialog()) {
				saveFileDialog.InitialDirectory = initialPath;
				saveFileDialog.Filter = "Json files (*.json)|*.json|All files (*.*)|*.*";
				saveFileDialog.FilterIndex = 1;
				saveFileDialog.RestoreDirectory = true;
				saveFileDialog.FileName = defaultFileName;
				saveFileDialog.Title = "Výběr uložení souboru ...";

				// A null result means no final answer yet: any dialog result other than OK or
				// Cancel reopens the dialog, while Cancel sets the empty string that callers test
				// for.
				while(result == null) {
					DialogResult odpoved = saveFileDialog.ShowDialog();

					if(odpoved == DialogResult.OK || odpoved == DialogResult.Cancel) {
						if(odpoved == DialogResult.OK) {
							result = saveFileDialog.FileName;
							// The chosen folder goes back through the ref parameter so the
							// caller's next dialog can open in the same place.
							initialPath = Path.GetDirectoryName(result);
						}
						else {
							result = "";
						}
					}
				}
			}

			return result;
		}

		[STAThread]
		public static string OpenFile(ref string initialPath, string defaultFileName = "epnCssz_{0}.json") {
			string result = null;

			using(OpenFileDialog openFileDialog = new OpenFileDialog()) {
				openFileDialog.InitialDirectory = initialPath;
				// The first filter is the default name with {0} replaced by *, so
				// resultCssz_{0}.json yields resultCssz_*.json and only files of that family are
				// listed at first.
				openFileDialog.Filter = "Json files (*.json)|" + string.Format(defaultFileName, "*") + "|All files (*.*)|*.*";
				openFileDialog.FilterIndex = 1;
				openFileDialog.RestoreDirectory = true;
				openFileDialog.FileName = string.Format(defaultFileName, DateTime.Now.ToString("yyyMMdd"));
				openFileDialog.Title = "Výběr otevření souboru ...";

				while(result == null) {
					DialogResult odpoved = openFileDialog.ShowDialog();

					if(odpoved == DialogResult.OK || odpoved == DialogResult.Cancel) {
						if(odpoved == DialogResult.OK) {
							result = openFileDialog.FileName;
							initialPath = Path.GetDirectoryName(result);
						}
						else {
							result = "";
						}
					}
				}
			}

			return result;
		} 

		/// <summary>
		/// Zobrazení dialogu pro výběr místa a jména uloženého souboru
		/// </summary>
		/// <param name="initialPath">Výchozí adresář</param>
		/// <param name="defaultFileName">Výchozí název souboru, {0} je aktuální datum ve formátu yyyMMdd</param>
		/// <returns>Vybraný soubor</returns>
		[STAThread]
		public static string SaveFile(string initialPath, string defaultFileName = "resultCssz_{0}.json") {
			string result = null;

			using (SaveFileDialog saveFileDialog = new SaveFileDialog()) {
				saveFileDialog.InitialDirectory = initialPath;
				saveFileDialog.Filter = "Json files (*.json)|" + string.Format(defaultFileName, "*") + "|All files (*.*)|*.*";
				saveFileDialog.FilterIndex = 1;
				saveFileDialog.RestoreDirectory = true;
				saveFileDialog.FileName = string.Format(defaultFileName, DateTime.Now.ToString("yyyMMdd"));
				saveFileDialog.Title = "Uložit...";

				while (result == null) {
					DialogResult odpoved = saveFileDialog.ShowDialog();

					if (odpoved == DialogResult.OK || odpoved == DialogResult.Cancel) {
						if (odpoved == DialogResult.OK) {
							result = saveFileDialog.FileName;
							initialPath = Path.GetDirectoryName(result);
						}
						else {
							result = "";
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Test zda má zapisovací práva v adresáři path
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static bool HasWritePermissionOnDir(string path) {
			// A null or empty path is reported as not writable without touching the file system.
			if(string.IsNullOrEmpty(path))
				return false;

			var writeAllow = false;
			var writeDeny = false;

			try {
				DirectorySecurity accessControlList = Directory.GetAccessControl(path);

				if(accessControlList == null)
					return false;

				// Explicit and inherited rules are both read, with identities returned as SIDs,
				// which is what makes the SecurityIdentifier cast in the loop valid.
				AuthorizationRuleCollection accessRules = accessControlList.GetAccessRules(true, true, typeof(SecurityIdentifier));

				if(accessRules == null)
					return false;

				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(identity);

				foreach(FileSystemAccessRule rule in accessRules) {
					// A rule counts if it names the current user directly or any group in the
					// user's token.
					if(identity.User.Equals(rule.IdentityReference) || principal.IsInRole((SecurityIdentifier)rule.IdentityReference)) {
						const FileSystemRights writeFlags = FileSystemRights.Write;
						// The rule must carry every bit of FileSystemRights.Write; a rule granting
						// only part of it is ignored.
						if((writeFlags & rule.FileSystemRights) == writeFlags) {
							if(rule.AccessControlType == AccessControlType.Allow) {
								writeAllow = true;
							}
							else if(rule.AccessControlType == AccessControlType.Deny) {
								writeDeny = true;
							}
						}
					}
				}
			} catch {
				// Any failure, for example a missing directory or an ACL that cannot be read,
				// yields false.
				return false;
			}

			// One matching Deny outweighs any number of Allow rules, and with no matching rule at
			// all the answer is false.
			return writeAllow && !writeDeny;
		}
	}
}
