/*
 * A user control that gathers optional search criteria, each gated by its own checkbox, and uses
 * them to fetch a SeznamProtokolu from a web service. The private getters return an empty string,
 * zero or 1.1.1900 while their checkbox is off, so NactiData can turn unchecked criteria into null
 * or sentinel values in a WsFilter before calling WsServices.DejSeznamAsObject. NastavFiltr can
 * pre-fill the controls from an XML document, and the CheckedChanged handlers keep each input
 * enabled only while its checkbox is checked. SetEnabled applies that same rule when the whole
 * control is locked or unlocked.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using valvivex.lib.Ws;

namespace valvivex.eNeschopenka.UI.Forms
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public partial class CtnSeznamFiltr : UserControl
	{
		/// <summary>
		/// While chbObdobi is unchecked this returns 1.1.1900, which NactiData and
		/// OnLoad_CtnFrontaFilter treat as "no date".
		/// </summary>
		private DateTime datumOd
		{
			get
			{
				if (!chbObdobi.Checked)
					return DateTime.Parse("1.1.1900");
				else
					return teDatumOd.Value;
			}
		}
		private DateTime datumDo
		{
			get
			{
				if (!chbObdobi.Checked)
					return DateTime.Parse("1.1.1900");
				else
					return teDatumDo.Value;
			}
		}
		/// <summary>
		/// Empty while unchecked; otherwise the text of the selected item, which after the
		/// constructor is one of the CsszTypPodani names.
		/// </summary>
		private string typPodani
		{
			get
			{
				if (!chbTypPodani.Checked)
					return "";
				else
					return cbTypPodani.Text;
			}
		}

		/// <summary>
		/// Only the first letter of the item is sent, so "O - Odesláno" gives "O". An "N" item
		/// yields an empty string, so NactiData sends no state for it.
		/// </summary>
		private string stavPodani
		{
			get
			{
				if (chbStavPodani.Checked && (cbStavPodani.Text.Length > 0) && (cbStavPodani.Text.Substring(0,1) != "N"))
					return cbStavPodani.Text.Substring(0, 1).ToUpper();
				else
					return "";
			}
		}

		/// <summary>
		/// Unlike stavPodani, this public getter also returns "N", so a caller can tell that
		/// selection apart from an unchecked filter.
		/// </summary>
		public string StavPodani
		{
			get
			{
				if (chbStavPodani.Checked && (cbStavPodani.Text.Length > 0))
					return cbStavPodani.Text.Substring(0, 1).ToUpper();
				else
					return "";
			}
		}

		/// <summary>
		/// ico, icpe, rc and dpn all follow one rule: an empty string while the checkbox is off,
		/// otherwise the raw box text with no further checks.
		/// </summary>
		private string ico
		{
			get
			{
				if (!chbICO.Checked)
					return "";
				else
					return teICO.Text;
			}
		}
		private string icpe
		{
			get
			{
				if (!chbICPE.Checked)
					return "";
				else
					return teICPE.Text;
			}
		}
		private string rc
		{
			get
			{
				if (!chbRC.Checked)
					return "";
				else
					return teRC.Text;
			}
		}

		private string dpn
		{
			get
			{
				if (!chbDPN.Checked)
					return "";
				else
					return teDPN.Text;
			}
		}
		private int _userId;

		/// <summary>
		/// The setter always stores the value, but the getter returns 0 unless chbMy is checked.
		/// The designer creates chbMy hidden.
		/// </summary>
		public int userId
		{
			get
			{
				if (!chbMy.Checked)
					return 0;
				else
					return _userId;
			}
			set
			{
				_userId = value;
			}
		}

		/// <summary>
		/// Both are filled only by NastavFiltr from the XML. idProtokol stays 0 and cssevidcislo
		/// stays empty when the nodes are missing, and cssevidcislo has no input control.
		/// </summary>
		private int idProtokol { get; set; }
		private string cssevidcislo { get; set; } = "";
		
		public CtnSeznamFiltr()
		{
			InitializeComponent();

			// Replaces the designer's fixed list with the CsszTypPodani enum names. The combo is
			// Sorted, so they appear alphabetically.
			cbTypPodani.Items.Clear();
			foreach (string s in Enum.GetNames(typeof(CsszTypPodani)))
				cbTypPodani.Items.Add(s);

		}

		public void SetEnabled(bool isEnabled)
		{
			chbDPN.Enabled = isEnabled;
			// Each input is enabled only when the whole control is enabled and its checkbox is
			// checked, matching the CheckedChanged handlers.
			teDPN.Enabled = isEnabled && chbDPN.Checked;    
			chbICO.Enabled = isEnabled;
			teICO.Enabled = isEnabled && chbICO.Checked;
			chbICPE.Enabled = isEnabled;
			teICPE.Enabled = isEnabled && chbICPE.Checked;
			chbMy.Enabled = isEnabled;
			chbObdobi.Enabled = isEnabled;
			teDatumOd.Enabled = isEnabled && chbObdobi.Checked;
			teDatumDo.Enabled = isEnabled && chbObdobi.Checked;
			chbRC.Enabled = isEnabled;
			teRC.Enabled = isEnabled && chbRC.Checked;
			chbStavPodani.Enabled = isEnabled;
			cbStavPodani.Enabled = isEnabled && chbStavPodani.Checked;
			chbTypPodani.Enabled = isEnabled;
			cbTypPodani.Enabled = isEnabled && chbTypPodani.Checked;
			// Pumps pending window messages so the new enabled states are painted before the
			// caller goes on.
			Application.DoEvents();
		}
		/// <summary>
		/// Nastaví čísla políček na filtr z param listu
		/// </summary>
		public void NastavFiltr(XmlDocument filtr)
		{
			// Only criteria present in the XML are applied. Missing nodes leave the existing
			// control state unchanged, and an unparsable idprotokol keeps the previous value.
			int temp;

			//ID protokolu
			if (filtr.SelectSingleNode("filtr/idprotokol") != null)
				if (int.TryParse(filtr.SelectSingleNode("filtr/idprotokol").InnerXml.ToString(), out temp))
					idProtokol = temp;
			
            //Datumy
            DateTime tDatum;
            DateTime tDatumDo;
            // The period is applied only when both dates exist and both parse. If either fails,
            // chbObdobi and the pickers stay as they were.
            if (filtr.SelectSingleNode("filtr/datumod") != null && XmlTool.SelectSingleNode(filtr, "filtr/datumdo") != null)
                if (DateTime.TryParse(filtr.SelectSingleNode("filtr/datumod").InnerXml.ToString(), out tDatum)
                    && DateTime.TryParse(filtr.SelectSingleNode("filtr/datumdo").InnerXml.ToString(), out tDatumDo))
                {
                    // Checking the box raises OnCheckedChanged_chbObdobi, which enables the
                    // pickers before their values are set.
                    chbObdobi.Checked = true;
                    teDatumOd.Value = tDatum.Date;
                    teDatumDo.Value = tDatumDo.Date;
                }
               
			//IČO
			if (filtr.SelectSingleNode("filtr/ico") != null)
			{
				chbICO.Checked = true;
				teICO.Text = filtr.SelectSingleNode("filtr/ico").InnerXml.ToString();
			}
            //IČPE
            if (filtr.SelectSingleNode("filtr/icpe") != null)
            {
                chbICPE.Checked = true;
                teICPE.Text = filtr.SelectSingleNode("filtr/icpe").InnerXml.ToString();
            }
            //RČ
            if (filtr.SelectSingleNode("filtr/rc") != null)
			{
				chbRC.Checked = true;
				// Spaces and slashes are removed, so "850101/1234" becomes "8501011234". That fits
				// teRC's MaxLength of 10 and its digits-only key filter.
				teRC.Text = filtr.SelectSingleNode("filtr/rc").InnerXml.ToString().Replace(" ", "").Replace("/", "");
			}
			//Číslo dopisu
			if (filtr.SelectSingleNode("filtr/cislodpn") != null)
			{
				chbDPN.Checked = true;
				teDPN.Text = filtr.SelectSingleNode("filtr/cislodpn").InnerXml.ToString();
			}
			//Evidenční číslo ČSSZ
			if (filtr.SelectSingleNode("filtr/csszevidcislo") != null)
				cssevidcislo = filtr.SelectSingleNode("filtr/csszevidcislo").InnerXml.ToString();

			//Stav podání
			if (filtr.SelectSingleNode("filtr/stav") != null)
			{
				chbStavPodani.Checked = true;
				// Each letter maps to its position in the designer's item list. Any other value
				// unchecks chbStavPodani.
				switch (filtr.SelectSingleNode("filtr/stav").InnerXml.ToString())
				{
					case "B":
						cbStavPodani.SelectedIndex = 0;
						break;
					case "F":
						cbStavPodani.SelectedIndex = 1;
						break;
					case "N":
						cbStavPodani.SelectedIndex = 2;
						break;
					case "O":
						cbStavPodani.SelectedIndex = 3;
						break;
					case "E":
						cbStavPodani.SelectedIndex = 4;
						break;
					case "P":
						cbStavPodani.SelectedIndex = 5;
						break;
                    case "S":
                        cbStavPodani.SelectedIndex = 6;
                        break;
					case "X":
						cbStavPodani.SelectedIndex = 7;
						break;
					default:
						chbStavPodani.Checked = false;
						break;
				}
				cbStavPodani.Text = filtr.SelectSingleNode("filtr/stav").InnerXml.ToString();
			}


			//Typ podání
			if (filtr.SelectSingleNode("filtr/typpodani") != null)
			{
				// The lookup must match one of the enum names loaded in the constructor. An
				// unknown type leaves the selection as it was and unchecks the box.
				int index = cbTypPodani.Items.IndexOf(filtr.SelectSingleNode("filtr/typpodani").InnerText);
				if (index != -1)
					cbTypPodani.SelectedIndex = index;

				chbTypPodani.Checked = index > -1;
			}
		}

		/// <summary>
		/// Načte data z WS podle filtru
		/// </summary>
		public SeznamProtokolu NactiData(string uri)
		{	
			// Returns null when the service call or the filter building throws. The exception is
			// only logged, so callers must handle null.
			SeznamProtokolu seznam = null;

			try
			{
				// Empty criteria are sent as null. Dates not after 1.1.1900 are sent as 1.1.1900,
				// which is always the case for both dates while the period is unchecked.
				WsFilter oFilter = new WsFilter
				{
					UriValvivexServer = uri,
					UserId = userId,
					IdProtokol = idProtokol,
					CisloDpn = Tool.IsNotNullOrEmpty(dpn) ? dpn : null,
					TypPodani = Tool.IsNotNullOrEmpty(typPodani) ? typPodani : null,
					Ico = Tool.IsNotNullOrEmpty(ico) ? ico : null,
					Icpe = Tool.IsNotNullOrEmpty(icpe) ? icpe : null,
					Stav = Tool.IsNotNullOrEmpty(stavPodani) ? stavPodani : null,
					CsszEvidencniCislo = Tool.IsNotNullOrEmpty(cssevidcislo) ? cssevidcislo : null,
					Rc = Tool.IsNotNullOrEmpty(rc) ? rc : null,
					Datumod = datumOd > DateTime.Parse("1.1.1900") ? datumOd : DateTime.Parse("1.1.1900"),
					Datumdo = datumDo > DateTime.Parse("1.1.1900") ? datumDo : DateTime.Parse("1.1.1900")
				};

				seznam = new WsServices().DejSeznamAsObject(oFilter);

			}
			catch (Exception ex)
			{
                valvivex.eNeschopenka.logger.Logger.Exception(ex, false);
			}
			return seznam;
		}

		/// <summary>
		/// Vybrano Typ Podání
		/// </summary>
		private void OnCheckedChanged_chbTypPodani(object sender, EventArgs e)
		{
			// Like the other CheckedChanged handlers, this enables the input together with its
			// checkbox and moves focus to it when checked.
			cbTypPodani.Enabled = chbTypPodani.Checked;
			if (chbTypPodani.Checked)
				cbTypPodani.Focus();
		}

		/// <summary>
		/// Vybrán Stav Podání
		/// </summary>
		private void OnCheckedChanged_chbStavPodani(object sender, EventArgs e)
		{
			cbStavPodani.Enabled = chbStavPodani.Checked;
			if (chbStavPodani.Checked)
				cbStavPodani.Focus();
		}

		/// <summary>
		/// Vybráno Období
		/// </summary>
		private void OnCheckedChanged_chbObdobi(object sender, EventArgs e)
		{
			teDatumDo.Enabled = chbObdobi.Checked;
			teDatumOd.Enabled = chbObdobi.Checked;
			if (chbObdobi.Checked)
				teDatumOd.Focus();
		}

		/// <summary>
		/// Vybrano IČO
		/// </summary>
		private void OnCheckedChanged_chbICO(object sender, EventArgs e)
		{
			teICO.Enabled = chbICO.Checked;
			if (chbICO.Checked)
				teICO.Focus();
		}

		/// <summary>
		/// Vybrano IČPE
		/// </summary>
		private void OnCheckedChanged_chbICPE(object sender, EventArgs e)
		{
			teICPE.Enabled = chbICPE.Checked;
			if (chbICPE.Checked)
				teICPE.Focus();
		}

		/// <summary>
		/// Vybráno RČ
		/// </summary>
		private void OnCheckedChanged_chbRC(object sender, EventArgs e)
		{
			teRC.Enabled = chbRC.Checked;
			if (chbRC.Checked)
				teRC.Focus();
		}

		/// <summary>
		/// Vybráno číslo dopisu - číslo ePN
		/// </summary>
		private void OnCheckedChanged_chbDPN(object sender, EventArgs e)
		{
			teDPN.Enabled = chbDPN.Checked;
			if (chbDPN.Checked)
				teDPN.Focus();
		}

        /// <summary>
        /// Při načtení formu
        /// </summary>
        private void OnLoad_CtnFrontaFilter(object sender, EventArgs e)
        {
			// While the period is unchecked, both getters return 1.1.1900, so the pickers default
			// to today and to 914 days before today. A checked period with dates from 2000 onward
			// keeps its values.
			if (datumDo < DateTime.Parse("1.1.2000"))
                teDatumDo.Value = DateTime.Now.Date;
			if (datumOd < DateTime.Parse("1.1.2000"))
                teDatumOd.Value = DateTime.Now.AddDays(-914).Date;
        }

		/// <summary>
		/// Kontrola vstupního textu v IČO
		/// </summary>
		private void OnKeyPress_teICO(object sender, KeyPressEventArgs e)
		{
			// Shared by teICO, teICPE and teRC. Only digits and backspace (char 8) get through,
			// and marking any other key Handled discards it.
			e.Handled = !char.IsDigit(e.KeyChar) && !(e.KeyChar == 8);
		}

		/// <summary>
		/// Kontrola vstupního textu v ePN
		/// </summary>
		private void OnKeyPress_teDPN(object sender, KeyPressEventArgs e)
		{
			bool isInvalidKey = !char.IsDigit(e.KeyChar) && !(e.KeyChar == 8);
			// Besides digits and backspace, the uppercase letters L, M, N, T and Z are allowed.
			// Lowercase letters are rejected.
			isInvalidKey = isInvalidKey && (e.KeyChar != 'L' && e.KeyChar != 'M' && e.KeyChar != 'N' && e.KeyChar != 'T' && e.KeyChar != 'Z');
			e.Handled = isInvalidKey;
		}
	}
}
