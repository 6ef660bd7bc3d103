/*
 * Edits one certificate assignment rule. RefreshControls copies a rule's certificate, tax ID, unit
 * and register into the controls, and UpdateRule validates the controls and writes them back. The
 * radio buttons tie the register choice to the unit choice, so a specific register can only be set
 * under a specific unit. Choosing a certificate fills the tax ID from the CN in the certificate
 * subject. UpdateRule warns, with Cancel as the default button, when the certificate has no tax ID
 * or a different one.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using VALVIVEX.Tools;
using VALVIVEX.Tools.Exceptions;
using System.Text.RegularExpressions;
using ETrzby.Properties;

namespace ETrzby.UI
{
	internal partial class CertificateRuleCtrl : UserControl
	{
		//
		// konstruktor uzivatelskeho prvku
		//
		public CertificateRuleCtrl()
		{
			InitializeComponent();
		}
		
		private void rbAnyJednotka_CheckedChanged(object sender, EventArgs e)
		{
			// Any unit implies any register: the register group is disabled and reset to "any", so
			// UpdateRule never keeps a register without a unit.
			if (rbAnyJednotka.Checked)
			{
				nudJednotka.Enabled = false;
				gbPokladna.Enabled = false;
				rbAnyPokladna.Checked = true;
			}
			else
			{
				nudJednotka.Enabled = true;
				// The register group reopens only while the specific-unit button is the checked
				// one.
				gbPokladna.Enabled = rbJednotka.Checked;
			}
		}
		
		private void rbAnyPokladna_CheckedChanged(object sender, EventArgs e)
		{
			txtPokladna.Enabled = rbPokladna.Checked;
		}
		
		//
		// zpristupneni parametru pravidla pro obsluhu prvku
		//
		public void RefreshControls(ETrzbyServerServiceReference.CertificateAssignmentRuleType rule)
		{
			if (rule == null) throw new ArgumentNullException("rule");                                      //nelze refree s  null

			cpCertificate.Certificate = rule.Certificate;
			txtPokladna.Text = rule.id_pokl;																//id_pokladny
			if (string.IsNullOrWhiteSpace(rule.id_pokl)) rbAnyPokladna.Checked = true;
			else rbPokladna.Checked = true;
			// The numeric box needs a value even for an any-unit rule, so 11 fills it then;
			// UpdateRule ignores it while rbAnyJednotka is checked.
			nudJednotka.Value = rule.id_jednotky != null ? rule.id_jednotky.Value : 11;						//id_jednotky    - pokud neni vyplnen, vychozi hodnota 11
			if (rule.id_jednotky == null)
				rbAnyJednotka.Checked = true;
			else
				rbJednotka.Checked = true;
			txtEIC.Text = rule.eic_popl;																	//eic
		}

		//
		// aktualizace pravidla podle parametru prvku
		//
		public bool UpdateRule(ETrzbyServerServiceReference.CertificateAssignmentRuleType rule)
		{
			if (rule == null) throw new ArgumentNullException("rule");                   //rule nesmi byt prazne

			// nejprve zkontrolujeme certifikat
			ETrzbyServerServiceReference.CertificateInfoType ci = cpCertificate.Certificate;   //zalozi hodnotu
			if (ci == null) throw new UserException(Resources.CERTIFICATE_REQUIRED);           //nutno vybrat certifikat

			// nacteni a validace dalsich parametru
			string eic = null;
			int? jid = null;
			string pid = null;
			eic = txtEIC.Text.Trim();
			// After trimming, the tax ID must be CZ plus 8 to 10 digits: " CZ12345678 " passes,
			// CZ1234567 fails.
			if (!Regex.IsMatch(eic, "^CZ[0-9]{8,10}$")) throw new UserException(string.Format(Resources.RULE_EIC_INVALID_0, eic));

			if (rbJednotka.Checked)
			{
				jid = (int)nudJednotka.Value;//id_jednotky se vyplni jen pro konkretni jednotku, jinak zustava null
				if ((jid < 1) || (jid > 999999999))
					throw new UserException(string.Format(Resources.RULE_JEDN_0_OUT_OF_RANGE, jid));

				if (rbPokladna.Checked)
				{
					pid = txtPokladna.Text.Trim();																//id_pokladny
					// One to 20 characters from letters, digits, space and . , : ; / # - _ are
					// accepted.
					if (!Regex.IsMatch(pid, "^[0-9a-zA-Z\\.,:;/#\\-_ ]{1,20}$")) throw new UserException(string.Format(Resources.RULE_POKL_INVALID_0, pid));
				}
			}

			// kontrola eic v certifikatu 
			string certeic = GetEicFromCertificate(ci);
			if (String.IsNullOrWhiteSpace(certeic))															//ma v EIC ?
			{
				// Button2 makes Cancel the default; Cancel returns false and leaves the rule
				// untouched.
				if (MessageBox.Show(this, Resources.RULE_CERT_WITHOUT_EIC, Resources.WARNING, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK)
					return false;
			}
			else
			{
				if (certeic != eic)																			//kod EIC v UI o pravidle nesedí s certifikatem
				{
					if (MessageBox.Show(this, string.Format(Resources.RULE_EIC_0_NOT_MATCH_CERT_1, eic, certeic), Resources.WARNING, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK)
						return false;
				}
			}

			// The rule is written only after every check has passed, so a throw or a false return
			// leaves it unchanged; jid stays null for any unit and pid stays null for any
			// register.
			rule.Certificate = ci;
			rule.eic_popl = eic;
			rule.id_jednotky = jid;
			rule.id_pokl = pid;
			return true;
		}

		//
		// odebrani a vyber certifikatu kliknutim na tlacitko
		//
		private void cpCertificate_RemoveCertificateClick(object sender, EventArgs e)
		{
			cpCertificate.Certificate = null;
		}

		private void cpCertificate_SelectCertificateClick(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				var ci = SelectServerCertificateForm.SelectCertificate(this, cpCertificate.Certificate);
				if (ci != null)
				{
					cpCertificate.Certificate = ci;
					// Overwrites any tax ID the user typed; when the subject holds none, the box
					// is emptied.
					txtEIC.Text = GetEicFromCertificate(ci);
				}
			}
			catch (Exception ex)
			{
				VALVIVEX.Tools.UI.Common.BaseFormTemplate<ETrzbyGuiParams>.ShowError(this, ex);
			}
			Cursor.Current = Cursors.Default;
		}

		private static string GetEicFromCertificate(ETrzbyServerServiceReference.CertificateInfoType ci)
		{
			// Takes a CN value of CZ plus 8 to 10 digits, bounded by start, end, comma, semicolon
			// or whitespace: "CN=CZ12345678, O=X" gives CZ12345678, while "CN=CZ12345678X" gives
			// no match.
			var match = Regex.Match(ci.Subject, "(^|[,;\\s])CN\\s*=\\s*(?<eic>CZ[0-9]{8,10})([,;\\s]|$)");
			if (!match.Success) return null;
			return match.Result("${eic}");
		}

		//
		// zobrazit certifikat ze serveru
		//
		private void cpCertificate_DisplayCertificateClick(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				DisplayServerCertificate(cpCertificate.Certificate);
			}
			catch (Exception ex)
			{
				VALVIVEX.Tools.UI.Common.BaseFormTemplate<ETrzbyGuiParams>.ShowError(this, ex);
			}
			Cursor.Current = Cursors.Default;
		}

		private void DisplayServerCertificate(ETrzbyServerServiceReference.CertificateInfoType ci)
		{
			// pokud ma ci null je to chyba
			if (ci == null) throw new UserException(Resources.IT_IS_NOT_POSSIBLE_VIEW_CERTIFICATE_INFO + Environment.NewLine + Resources.NO_CERTIFICATE_SELECTED);

			// nactste certifikaty podle filtru
			ETrzbyServerServiceReference.CertificateFilterType filter = new ETrzbyServerServiceReference.CertificateFilterType();
			filter.Thumbprint = ci.Thumbprint;
			// The certificate is looked up again on the server by its thumbprint, and the first
			// result is shown.
			var certs = Helpers.WebServiceHelper.Call_LoadServerCertificates(filter);
			if (certs == null || certs.Length < 1) throw new UserException(Resources.IT_IS_NOT_POSSIBLE_VIEW_CERTIFICATE_INFO + Environment.NewLine + Resources.CERTIFICATE_NOT_FOUND);

			// nactete certifikat pro zobrazeni
			CertificateDescriptorFrm.ShowCertificate(this, certs[0]);
		}
	}
}
