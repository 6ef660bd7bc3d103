using System;
using System.Reflection;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;

namespace Dialog.Advert2 {
	using BaseParams = DocumentViewerBase.DocumentViewerBaseGuiParams;

	/// <summary>
	/// Formulář pro zobrazení dokumentu v podobě HTML, PDF, DOC, XLS anebo obrázků
	/// </summary>
	public partial class DocumentViewer : BaseFormTemplate<BaseParams> {
		/// <summary>
		/// Základní konstruktor
		/// </summary>
		public DocumentViewer () :
			base() {
			InitializeComponent ();
		}
		/// <summary>
		/// Běžný konstruktor, předává soubor, který se má zobrazit.
		/// </summary>
		/// <param name="file">název souboru nebo URL</param>
		public DocumentViewer (string file) :  this() {
			ShowDokument (file);
		}


		/// <summary>
		/// Slouží k vyvolání aktualizace zobrazeného dokumentu
		/// </summary>
		/// <param name="file">název souboru nebo URL, který se má nově zobrazit</param>
		public void ShowDokument (string file) {
			webBrowser1.Select ();
			this.ActiveControl = webBrowser1;
			try {
				webBrowser1.GetType().InvokeMember("Navigate", BindingFlags.InvokeMethod, null, webBrowser1, new object[] { file });
			}
			catch (Exception ex) when (BannerControl.AutoShowException) {
				BannerControl.WriteException ("*ShowDocument", ex);
			}
			catch (Exception ex) {
				BannerControl.WriteException ("*ShowDocument", ex);
				throw;
			}
		}
	}
}
