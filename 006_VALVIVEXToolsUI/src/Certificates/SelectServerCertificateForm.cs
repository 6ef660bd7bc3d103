/*
 * Shows a modal dialog that lists server certificates from an ICertificateRepository and returns
 * the one the user picks. SelectCertificate builds the form, applies FormSettings to the three
 * filter checkboxes, loads certificates through LoadData, preselects an initial certificate and
 * maps an OK result back to the wrapped descriptor. The Certificates array holds every loaded
 * certificate, and FillInnerCertificateCollection copies the ones that pass
 * CertificateShouldBeDisplayed into the grid's bound collection. Whenever a checkbox changes, the
 * grid is refilled and the selection is restored. The menu and context-menu items share Tag
 * strings that route to viewing or importing a certificate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.UI.Properties;
using valvivex.lib.Certificates;

namespace VALVIVEX.Tools.UI.Certificates
{
    internal partial class SelectServerCertificateForm : GraphicBaseFrm
    {
        #region intern@l variables & properities

        /// <summary>
        /// Trace switch for the interface logging in SelectCertificate; the default value "1" turns
        /// it on unless configuration overrides it.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof (SelectServerCertificateForm).Name.ToLowerInvariant(),
                                                                "Protokoluje rozhrani " + typeof (SelectServerCertificateForm).ToString(),
                                                                "1");
        /// <summary>
        /// Repository used by LoadData and ImportCertificate; SelectCertificate requires it to be
        /// non-null.
        /// </summary>
        private ICertificateRepository _catalog;
        /// <summary>
        /// Full unfiltered list; the grid shows only the subset accepted by
        /// CertificateShouldBeDisplayed.
        /// </summary>
        private CertificateDescriptorWrapper[] _certificates;
        private ICertificateFormSettings _formSettings;

        #endregion

        #region Constructor

        public SelectServerCertificateForm()
        {
            InitializeComponent();
            // Set after InitializeComponent so this width replaces the one applied from resources.
            notAfterDataGridViewTextBoxColumn.Width = 150;
        }
        #endregion

        #region Public properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICertificateRepository Catalog
        {
            get { return _catalog; }
            set
            {
                // Only the reference is stored; nothing is loaded until LoadData is called.
                if (!ReferenceEquals(value, Catalog))
                {
                    _catalog = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CertificateDescriptorWrapper[] Certificates
        {
            get { return _certificates; }
            set
            {
                // Reference comparison: assigning the same array instance again does not refilter,
                // but LoadData always builds a new array and so always refills the grid.
                if (value != Certificates)
                {
                    _certificates = value;
                    FillInnerCertificateCollection();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICertificateFormSettings FormSettings
        {
            get { return _formSettings; }
            set
            {
                // A null value is replaced by default settings, so the filters below always have
                // an object to read.
                _formSettings = value ?? new CertificateFormSettings();
                // Setting Checked can raise CheckedChanged and refill the grid; SelectCertificate
                // assigns FormSettings before LoadData, so the data is filtered once it arrives.
                chbShowCertsWithoutPK.Checked = FormSettings.ShowCertificatesWithoutPrivateKey.GetValueOrDefault(false);
                // A null option hides its checkbox and leaves it unchecked, so that filter is
                // always applied; for example, with no value for private keys, certificates
                // without one are never listed.
                chbShowCertsWithoutPK.Visible = FormSettings.ShowCertificatesWithoutPrivateKey.HasValue;
                chbShowExpiredCerts.Checked = FormSettings.ShowExpiredCertificates.GetValueOrDefault(false);
                chbShowExpiredCerts.Visible = FormSettings.ShowExpiredCertificates.HasValue;
                chbShowCertsFromAuthorities.Checked = FormSettings.SupportedAuthorities != null && FormSettings.SupportedAuthorities.Length > 0;
                // The authority filter is offered only when authorities are configured; if the
                // user unchecks it, certificates from all issuers are listed.
                chbShowCertsFromAuthorities.Visible = chbShowCertsFromAuthorities.Checked;
                chbShowCertsFromAuthorities.Tag = FormSettings.SupportedAuthorities;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CertificateDescriptorWrapper SelectedCertificate
        {
            get
            {
                // The grid's CurrencyManager tracks the current row of the bound collection; its
                // Position is -1 when the list is empty, which yields null here.
                var cm = dataGridView.BindingContext[dataGridView.DataSource, ""] as CurrencyManager;
                return cm != null && cm.Position >= 0 ? cm.Current as CertificateDescriptorWrapper : null;
            }
            // Resolves to the private overload, which matches by thumbprint only.
            set { SetSelectedCertificate(value); }
        }
        #endregion

        #region Public methods

        public static valvivex.lib.Certificates.ICertificateDescriptor SelectCertificate(IWin32Window dlgOwner, valvivex.lib.Certificates.ICertificateRepository catalog, 
                                                                        valvivex.lib.Certificates.ICertificateSelector initCertificate, valvivex.lib.Certificates.ICertificateFormSettings certificateFormSettings, 
                                                                        string caption)
        {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1:o}|+SelectCertificate|{2}", ssIntf.DisplayName, DateTime.Now, "*****"));

            // The repository is mandatory, while settings and caption fall back to defaults below.
            if (catalog == null)
            {
                throw new ArgumentNullException("catalog");
            }
            if (certificateFormSettings == null)
            {
                certificateFormSettings = new CertificateFormSettings();
            }
            if (String.IsNullOrWhiteSpace(caption))
            {
                caption = Resources.SERVER_CERTIFICATE_SELECTION;
            }
            using (SelectServerCertificateForm frm = new SelectServerCertificateForm())
            {
                frm.FormSettings = certificateFormSettings;
                frm.Catalog = catalog;
                // LoadData must follow the Catalog assignment because it reads Catalog.
                frm.LoadData();
                frm.Text = caption;
                System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1:o}|+SelectCertificate|{2}: {3}", ssIntf.DisplayName, DateTime.Now, "Issuer", initCertificate != null ? initCertificate.Issuer : null));
                System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1:o}|+SelectCertificate|{2}: {3}", ssIntf.DisplayName, DateTime.Now, "SN", initCertificate != null ? initCertificate.SerialNumber : null));
                System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1:o}|+SelectCertificate|{2}: {3}", ssIntf.DisplayName, DateTime.Now, "Thumbprint", initCertificate != null ? initCertificate.Thumbprint : null));
                if (initCertificate != null)
                {
                    frm.SetSelectedCertificate(initCertificate);
                }
                // Returns the inner descriptor only when the dialog ends with OK and a row is
                // current; Cancel, Escape or an empty list all return null.
                if (frm.ShowDialog(dlgOwner) == DialogResult.OK)
                {
                    CertificateDescriptorWrapper scw = frm.SelectedCertificate;
                    if (scw != null)
                    {
                        return scw.Inner;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Moves the grid to the first visible row whose thumbprint matches case-insensitively, or
        /// whose issuer matches exactly and serial number case-insensitively. If nothing matches,
        /// including a certificate hidden by the filters, the current row is left unchanged.
        /// </summary>
        public void SetSelectedCertificate(ICertificateSelector selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException("value");
            }
            var cm = dataGridView.BindingContext[dataGridView.DataSource, ""] as CurrencyManager;
            if (cm != null)
            {
                var oCertificates = cm.List;
                if (oCertificates != null)
                {
                    for (int i = 0; i < oCertificates.Count; i++)
                    {
                        var o = (CertificateDescriptorWrapper)oCertificates[i];
                        // && binds tighter than ||, so issuer and serial number must both match
                        // when the thumbprint does not.
                        if (String.Equals(o.Thumbprint, selector.Thumbprint, StringComparison.OrdinalIgnoreCase) 
                            || String.Equals(o.Issuer, selector.Issuer, StringComparison.Ordinal) && String.Equals(o.SerialNumber, selector.SerialNumber, StringComparison.OrdinalIgnoreCase))
                        {
                            cm.Position = i;
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Keeps the dialog open when OK is chosen with no current row. Cancel still closes it, and
        /// so do earlier handlers that have already cancelled the close.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel && DialogResult == DialogResult.OK && SelectedCertificate == null)
            {
                e.Cancel = true;
                this.ShowError(Resources.MUST_SELECT_CERTIFICATE);
            }
        }

        /// <summary>
        /// Applies the filters in order: private key, validity window against the local clock, then
        /// issuer. A certificate with NotAfter one hour ago is hidden unless the expired box is
        /// checked.
        /// </summary>
        private bool CertificateShouldBeDisplayed(CertificateDescriptorWrapper cert)
        {
            if (!chbShowCertsWithoutPK.Checked && !cert.HasPrivateKey)
            {
                return false;
            }
            var now = DateTime.Now;
            if (!chbShowExpiredCerts.Checked) 
            {
                if (cert.NotBefore > now || cert.NotAfter < now)
                {
                    return false;
                }
            }
            if (chbShowCertsFromAuthorities.Checked) 
            {
                var authorities = chbShowCertsFromAuthorities.Tag as string[];
                if (authorities != null && authorities.Length > 0)
                {
                    // Issuer must equal one of the configured authority strings exactly, using
                    // case-sensitive string equality.
                    if (!Array.Exists(authorities, ((A) => A == cert.Issuer)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Shared by all three filter checkboxes.
        /// </summary>
        private void OnCheckedChanged_chb(object sender, EventArgs e)
        {
            FillInnerCertificateCollection();
        }

        private void OnItemClicked_contextMenuStrip(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items without a Tag are ignored. The menu is closed before the action runs, so it
            // does not stay open over the viewer or import dialogs.
            if (e.ClickedItem.Tag != null)
            {
                contextMenuStrip.Close(ToolStripDropDownCloseReason.ItemClicked);
                OnItemClicked_menuStrip(sender, e);
            }
        }

        private void OnCertificateDoubleClicked_DataGridView(object sender, DataGridViewCellMouseEventArgs e)
        {
            // RowIndex is -1 for the column header row, so double-clicking a header does not
            // accept the dialog.
            if (e.Button == MouseButtons.Left && e.RowIndex >= 0)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Enter accepts the current row and still goes through the OnClosing check. Marking the
        /// key handled stops the grid from moving to the next row. F4 or Ctrl+Enter opens the
        /// viewer instead.
        /// </summary>
        private void OnKeyDown_dataGridView(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Enter:
                    e.Handled = true;
                    DialogResult = DialogResult.OK;
                    Close();
                    break;
                case Keys.F4:
                case Keys.Enter | Keys.Control:
                    e.Handled = true;
                    this.ShowCurrentCertificate();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the bound collection from Certificates under the current filters, keeping the
        /// selection when it is still visible.
        /// </summary>
        private void FillInnerCertificateCollection()
        {
            // Read before Clear, because clearing resets the current row.
            CertificateDescriptorWrapper selCert = SelectedCertificate;
            certificateCollection.Clear();
            if (Certificates != null)
            {
                foreach (var cert in Certificates)
                {
                    if (CertificateShouldBeDisplayed(cert))
                    {
                        certificateCollection.Add(cert);
                    }
                }
            }
            System.ComponentModel.IBindingList bindingList = certificateCollection;
            if (bindingList.IsSorted)
            {
                // Reapplies the active sort (initially Subject) with its current direction, so
                // newly added rows are ordered again.
                bindingList.ApplySort(bindingList.SortProperty, bindingList.SortDirection);
            }

            if (selCert != null)
            {
                // Matching is by thumbprint. If the certificate was filtered out, the current row
                // stays wherever the rebuilt list put it.
                SetSelectedCertificate(selCert);
            }
        }

        private void ImportCertificate()
        {
            string thumbprint;
            string password;
            // The menu handler has set a wait cursor, and it is restored after the import dialog
            // closes.
            var cursor = Cursor.Current;
            // Returns null when the user cancels; on success, the password and thumbprint come
            // back through the out parameters.
            byte[] bytes = CertificateImportFrm.ShowDialog(this, out password, out thumbprint);
            Cursor.Current = cursor;
            if (bytes != null)
            {
                var report = Catalog.ImportCertificate(bytes, password);
                // Reloads the whole list from the repository, then selects the imported
                // certificate if the current filters show it.
                LoadData();
                int index = certificateCollection.FindIndex(C=>String.Equals(C.Thumbprint, thumbprint));
                if (index >= 0)
                {
                    var cm = dataGridView.BindingContext[dataGridView.DataSource, dataGridView.DataMember] as CurrencyManager;
                    if (cm != null)
                    {
                        cm.Position = index;
                    }
                }
                // The personal store "My" gets its own wording; any other store is named in the
                // message.
                string message = String.Equals(report.StoreName, "My", StringComparison.OrdinalIgnoreCase)
                                                ? String.Format(Resources.CERT_IMPORTED_SUCCESSFULY_TO_PERSONAL_STORE_OF_USER_0_COMPUTER_1, report.UserName, report.MachineName)
                                                : String.Format(Resources.CERT_IMPORTED_SUCCESSFULY_TO_STORE_0_OF_USER_1_COMPUTER_2, report.StoreName, report.UserName, report.MachineName);
                MessageBox.Show(this, message, Resources.INFORMATION, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void LoadData()
        {
            // A null filter is passed, so all filtering is left to the checkboxes.
            ICertificateFilter filter = null;
            var certificates = Catalog.LoadServerCertificates(filter);
            this.Certificates = Array.ConvertAll(certificates, C => new CertificateDescriptorWrapper(C));
        }

        /// <summary>
        /// Dispatches on the Tag strings "EDIT" and "IMPORT"; the context menu forwards its clicks
        /// here as well.
        /// </summary>
        private void OnItemClicked_menuStrip(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag == null)
            {
                return;
            }
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                string op = e.ClickedItem.Tag.ToString();
                switch (op)
                {
                    case "EDIT":
                        this.ShowCurrentCertificate();
                        break;
                    case "IMPORT":
                        this.ImportCertificate();
                        break;
                }
            }
            catch (Exception stex)
            {
                this.ShowError(stex);
            } 
            // Reached after both success and a caught exception, so the wait cursor is always
            // cleared.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Thumbprint-only variant used by the SelectedCertificate setter and by the refill after a
        /// filter change.
        /// </summary>
        private void SetSelectedCertificate(CertificateDescriptorWrapper value)
        {
            var cm = dataGridView.BindingContext[dataGridView.DataSource, ""] as CurrencyManager;
            if (cm != null)
            {
                var oCertificates = cm.List;
                if (oCertificates != null)
                {
                    for (int i = 0; i < oCertificates.Count; i++)
                    {
                        if (String.Equals(((CertificateDescriptorWrapper)oCertificates[i]).Thumbprint, value.Thumbprint, StringComparison.OrdinalIgnoreCase))
                        {
                            cm.Position = i;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no row is current.
        /// </summary>
        private void ShowCurrentCertificate()
        {
            CertificateDescriptorWrapper cw = this.SelectedCertificate;
            if (cw != null)
            {
                CertificateDescriptorFrm.ShowCertificate(this, cw);
            }
        }
        
        #endregion

        #region Disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the context menu strip created with it in
            // InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
