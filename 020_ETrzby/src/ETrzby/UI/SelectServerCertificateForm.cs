/*
 * Lets the user pick one certificate from the list the server returns through WebServiceHelper,
 * usually via the static SelectCertificate method: it loads the data, preselects a given
 * certificate by thumbprint, shows the form modally and copies the chosen row into a new
 * CertificateInfoType. The full array kept in Certificates is filtered into certificateCollection,
 * which is the grid's data source. The grid's CurrencyManager position is the only record of the
 * current selection. Assigning a new array or toggling the show-all box refilters the rows and
 * tries to keep the same certificate selected. Importing uploads the file and password, reloads
 * the list and moves to the new row, while column layout and sort order are saved to and restored
 * from form preferences as strings.
 */
namespace ETrzby.UI
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using VALVIVEX.Tools.Helpers;
    using VALVIVEX.Tools.UI;
    using VALVIVEX.Tools.UI.Common;
    using VALVIVEX.Tools.UI.Certificates;
    using VALVIVEX.Tools.XML;
    using ETrzby.Helpers;
    using ETrzby.Properties;
    using ETrzby.UI.GridSupport;
    using ETrzbyServerServiceReference;

    internal class SelectServerCertificateForm : ETrzbyFormBase
    {
        #region Constants

        /// <summary>
        /// Preference key under which the grid's column layout is stored as XML text; the key below
        /// stores the collection's sort string.
        /// </summary>
        private string CERTIFICATES_COLUMN_INFO_KEY = "CertificatesColumnInfoKey"; // ColumnInfoCol serialized as string...
        private string CERTIFICATES_SORT_KEY = "CertificatesSortKey";

        #endregion

        #region Designer Fields

        private IContainer components;
        private ETrzbyGrid dataGridView;
        private Panel pnlBottom;
        private Button btnOK;
        private Button btnCancel;
        private CertificateDescriptorCollection certificateCollection;
        private CheckBox chbShowAllCerts;
        private DataGridViewTextBoxColumn subjectDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn issuerDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn friendlyNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn notAfterDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn HasPrivateKey;
        private Panel pnlMain;
        private MenuStrip menuStrip;
        private ToolStripMenuItem miShowCertificate;
        private ToolStripMenuItem miImportCertificate;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem cmiShowCertificate;
        private ToolStripMenuItem cmiImportCertificate;

        #endregion

        #region Kontruktory

        public SelectServerCertificateForm()
            : base()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The base class handlers run first, and a cancel they requested is left alone. An OK
        /// close with no current row is cancelled and reported, so the OK button, Enter and
        /// double-click all require a selection.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel && this.DialogResult == DialogResult.OK && this.SelectedCertificate == null)
            {
                e.Cancel = true;
                this.ShowError(Resources.MUST_SELECT_CERTIFICATE);
            }
        }

        #endregion

        #region BaseForm String Preferences

        /// <summary>
        /// Adds grid layout and sort order to the preferences the base class returns, and stores
        /// nothing when it returns null. An empty or null column list is stored as null rather than
        /// as empty XML, so RestoreUserPreferences then skips the layout.
        /// </summary>
        protected override BaseFormTemplate<ETrzbyGuiParams>.FormPreferencesWrapper SaveUserPreferences()
        {
            var prefs = base.SaveUserPreferences();
            if (prefs != null)
            {
                var columnInfo = this.dataGridView.GetColumnInfo();
                string columnInfoString = null;
                if (columnInfo != null && columnInfo.Count > 0)
                {
                    columnInfoString = ((IXmlPersist)new XmlPersistor<ColumnInfoCol>(columnInfo)).ToXml();
                }
                prefs[CERTIFICATES_COLUMN_INFO_KEY] = columnInfoString;
                prefs[CERTIFICATES_SORT_KEY] = this.certificateCollection.Sort;
            }
            return prefs;
        }

        /// <summary>
        /// Reverses SaveUserPreferences. Blank values are ignored, so the designer's default sort
        /// by Subject and the default column layout stay in force until something has been saved.
        /// </summary>
        protected override BaseFormTemplate<ETrzbyGuiParams>.FormPreferencesWrapper RestoreUserPreferences()
        {
            var prefs = base.RestoreUserPreferences();
            if (prefs != null)
            {
                var columnInfoString = prefs[CERTIFICATES_COLUMN_INFO_KEY];
                if (!string.IsNullOrWhiteSpace(columnInfoString))
                {
                    ColumnInfoCol columnInfo = XmlPersistor<ColumnInfoCol>.CreateObjectFromXml(columnInfoString);
                    if (columnInfo != null)
                    {
                        this.dataGridView.ApplyColumnInfo(columnInfo);
                    }
                }

                string sortOrder = prefs[CERTIFICATES_SORT_KEY];
                if (!string.IsNullOrWhiteSpace(sortOrder))
                {
                    this.certificateCollection.Sort = sortOrder;
                }
            }
            return prefs;
        }

        #endregion

        /// <summary>
        /// Full unfiltered list from the server; certificateCollection holds only the rows
        /// currently shown.
        /// </summary>
        CertificateDescriptorType[] _certificates;

        #region Properties

        /// <summary>
        /// Only a different array reference triggers a refill. Assigning the same array again does
        /// nothing, so changes made inside that array are not shown until
        /// FillInnerCertificateCollection runs.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CertificateDescriptorType[] Certificates
        {
            get { return _certificates; }
            set
            {
                if (value != this.Certificates)
                {
                    _certificates = value;
                    this.FillInnerCertificateCollection();
                }
            }
        }

        /// <summary>
        /// Reads the current row through the grid's CurrencyManager for its data source. A position
        /// of -1, as with an empty list, gives null. Setting it looks up the row by thumbprint.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CertificateDescriptorType SelectedCertificate
        {
            get
            {
                CurrencyManager currency = this.dataGridView.BindingContext[this.dataGridView.DataSource, String.Empty] as CurrencyManager;
                if (currency != null && currency.Position >= 0)
                {
                    return currency.Current as CertificateDescriptorType;
                }
                return null;
            }

            set { this.SetSelectedCertificate(value); }
        }

        /// <summary>
        /// Moves the currency position to the first row whose thumbprint matches, ignoring case. If
        /// no row matches, the previous position stays.
        /// </summary>
        private void SetSelectedCertificate(CertificateDescriptorType value)
        {
            CurrencyManager currency = this.dataGridView.BindingContext[this.dataGridView.DataSource, String.Empty] as CurrencyManager;
            if (currency != null)
            {
                IList list = currency.List;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        CertificateDescriptorType cd = (CertificateDescriptorType)list[i];
                        if (String.Equals(cd.Thumbprint, value.Thumbprint, StringComparison.OrdinalIgnoreCase))
                        {
                            currency.Position = i;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as the private overload, but keyed by a CertificateInfoType;
        /// SelectCertificate uses it for preselection. A certificate that the filter keeps out of
        /// the visible list is simply not selected.
        /// </summary>
        public void SetSelectedCertificate(CertificateInfoType value)
        {
            if (value == null) { throw new ArgumentNullException("value"); }

            CurrencyManager currency = this.dataGridView.BindingContext[this.dataGridView.DataSource, String.Empty] as CurrencyManager;
            if (currency != null)
            {
                IList list = currency.List;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        CertificateDescriptorType cd = (CertificateDescriptorType)list[i];
                        if (String.Equals(cd.Thumbprint, value.Thumbprint, StringComparison.OrdinalIgnoreCase))
                        {
                            currency.Position = i;
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region MenuStrip Event Handlers

        /// <summary>
        /// Both strips dispatch on the item's Tag string: EDIT shows details and IMPORT imports,
        /// while untagged items are ignored. Any exception, such as a failed service call, is shown
        /// as an error instead of escaping the handler, and the cursor is reset to default
        /// afterwards either way.
        /// </summary>
        private void menuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag == null)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                switch (e.ClickedItem.Tag.ToString())
                {
                    case "EDIT": this.ShowCurrentCertificate(); break;
                    case "IMPORT": this.ImportCertificate(); break;
                }
            }
            catch (Exception exc)
            {
                this.ShowError(exc);
            }

            Cursor.Current = Cursors.Default;
        }

        private void contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag != null)
            {
                // The menu is closed first so it does not stay open over the dialogs the shared
                // handler may open.
                this.contextMenuStrip.Close(ToolStripDropDownCloseReason.ItemClicked);
                this.menuStrip_ItemClicked(sender, e);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Wired to both cell and row-header double-clicks; clicks on the column header row (index
        /// -1) and non-left buttons are ignored. OnClosing still checks that a row is selected.
        /// </summary>
        private void DataGridView_CertificateDoubleClicked(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.RowIndex >= 0)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// KeyData includes modifiers, so plain Enter accepts the dialog while Ctrl+Enter, like F4,
        /// opens the details. Setting Handled keeps the grid from also acting on the key.
        /// </summary>
        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Enter:
                    e.Handled = true;
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    break;

                case Keys.F4:
                case (Keys.Control | Keys.Enter):
                    e.Handled = true;
                    this.ShowCurrentCertificate();
                    break;
            }
        }

        private void chbShowAllCerts_CheckedChanged(object sender, EventArgs e)
        {
            this.FillInnerCertificateCollection();
        }
        #endregion

        #region Methods

        /// <summary>
        /// An empty filter is passed, so the server alone decides which certificates come back. The
        /// result goes through the Certificates setter, which refills the grid.
        /// </summary>
        private void LoadData()
        {
            var certs = WebServiceHelper.Call_LoadServerCertificates(new CertificateFilterType());
            this.Certificates = certs;
        }

        /// <summary>
        /// The current selection is read before clearing because clearing resets the currency
        /// position. After refilling, the same thumbprint is reselected if it is still visible.
        /// </summary>
        private void FillInnerCertificateCollection()
        {
            CertificateDescriptorType selectedCert = this.SelectedCertificate;
            this.certificateCollection.Clear();

            if (this.Certificates != null)
            {
                foreach (CertificateDescriptorType cert in this.Certificates)
                {
                    // filtrace certifikátů pro výběr...
                    if(this.CertificateShouldBeDisplayed(cert))
                    {
                        certificateCollection.Add(cert);
                    }
                }
            }

            if (selectedCert != null)
            {
                this.SetSelectedCertificate(selectedCert);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so with the box checked every certificate is shown.
        /// Otherwise a certificate must be inside its validity window at this moment and have a
        /// private key. Example: a certificate whose NotAfter was yesterday is hidden unless
        /// show-all is checked.
        /// </summary>
        private bool CertificateShouldBeDisplayed(CertificateDescriptorType cert)
        {
            return (
                this.chbShowAllCerts.Checked ||
                (cert.NotBefore <= DateTime.Now) && (cert.NotAfter >= DateTime.Now) &&
                (cert.HasPrivateKey)
                );
        }

        private void ShowCurrentCertificate()
        {
            CertificateDescriptorType cert = this.SelectedCertificate;
            if (cert != null)
            {
                CertificateDescriptorFrm.ShowCertificate(this, cert);
            }
        }

        /// <summary>
        /// The import dialog may change the cursor, so the one current before it is put back. A
        /// null result means the user cancelled. The password is sent as Base64 of its UTF-8 bytes.
        /// After the upload the list is reloaded and the visible row with the thumbprint reported
        /// by the dialog becomes current. The message names the personal store separately when the
        /// report's StoreName is My.
        /// </summary>
        private void ImportCertificate()
        {
            string thumbprint, pwdPom;
            Cursor currentCursor = Cursor.Current;
            byte[] rawData = CertificateImportFrm.ShowDialog(this, out pwdPom, out thumbprint);
            Cursor.Current = currentCursor;

            if (rawData != null)
            {
                byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(pwdPom);
                CertificateImportReportType importReport = WebServiceHelper.Call_ImportCertificate(rawData, Convert.ToBase64String(pwdBytes));

                this.LoadData();
                int n = certificateCollection.FindIndex(delegate(CertificateDescriptorType C) { return String.Equals(C.Thumbprint, thumbprint); });

                if (n >= 0)
                {
                    this.dataGridView.CurrentRowIndex = n;
                }

                string msg;
                if (String.Equals(importReport.StoreName, "My", StringComparison.OrdinalIgnoreCase))
                {
                    msg = String.Format(Resources.CERT_IMPORTED_SUCCESSFULY_TO_PERSONAL_STORE_OF_USER_0_COMPUTER_1, importReport.UserName, ModuleSettings.ServerName);
                }
                else
                {
                    msg = String.Format(Resources.CERT_IMPORTED_SUCCESSFULY_TO_STORE_0_OF_USER_1_COMPUTER_2, importReport.StoreName, importReport.UserName, ModuleSettings.ServerName);
                }

                MessageBox.Show(this, msg, Resources.INFORMATION, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #endregion

        #region STATIC - výběr certifikátu

        /// <summary>
        /// Returns a new CertificateInfoType copied from the chosen row, or null on cancel or when
        /// no row is current. The form is disposed when the using block ends, so only the copied
        /// values leave it. LoadData runs before ShowDialog, so a failing service call throws to
        /// the caller instead of being shown inside the form.
        /// </summary>
        public static CertificateInfoType SelectCertificate(IWin32Window dlgOwner, CertificateInfoType initCertificate)
        {
            using (SelectServerCertificateForm form = new SelectServerCertificateForm())
            {
                form.LoadData();

                if (initCertificate != null)
                {
                    // vyberu jen tento certifikát (je-li v dříve načteném seznamu)
                    form.SetSelectedCertificate(initCertificate);
                }

                if (form.ShowDialog(dlgOwner) == DialogResult.OK)
                {
                    var selCert = form.SelectedCertificate;
                    if (selCert != null)
                    {
                        return new CertificateInfoType()
                       {
                           Thumbprint = selCert.Thumbprint,
                           Issuer = selCert.Issuer,
                           SerialNumber = selCert.SerialNumber,
                           Subject = selCert.Subject,
                           NotAfter = selCert.NotAfter,
                           FriendlyName = selCert.FriendlyName
                       };
                    }
                }
            }

            return null;
        }

        #endregion

        #region Designer

        /// <summary>
        /// components owns the context menu strip, so disposing it releases that strip with the
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid binds to certificateCollection by column DataPropertyName with auto-generation
        /// off. The collection starts sorted by Subject and does not allow edits, additions or
        /// removals. Menu and context items carry the EDIT and IMPORT tags that the click handlers
        /// dispatch on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridView = new ETrzbyGrid();
            this.subjectDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.issuerDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.friendlyNameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.notAfterDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.HasPrivateKey = new DataGridViewCheckBoxColumn();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.cmiShowCertificate = new ToolStripMenuItem();
            this.cmiImportCertificate = new ToolStripMenuItem();
            this.certificateCollection = new CertificateDescriptorCollection();
            this.pnlBottom = new Panel();
            this.chbShowAllCerts = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.pnlMain = new Panel();
            this.menuStrip = new MenuStrip();
            this.miShowCertificate = new ToolStripMenuItem();
            this.miImportCertificate = new ToolStripMenuItem();
            ((ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AutoGenerateColumns = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.subjectDataGridViewTextBoxColumn,
            this.issuerDataGridViewTextBoxColumn,
            this.friendlyNameDataGridViewTextBoxColumn,
            this.notAfterDataGridViewTextBoxColumn,
            this.HasPrivateKey});
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.dataGridView.DataSource = this.certificateCollection;
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.Location = new Point(7, 24);
            this.dataGridView.Margin = new Padding(2);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowTemplate.Height = 24;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new Size(630, 244);
            this.dataGridView.StandardTab = true;
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.DataGridView_CertificateDoubleClicked);
            this.dataGridView.RowHeaderMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.DataGridView_CertificateDoubleClicked);
            this.dataGridView.KeyDown += new KeyEventHandler(this.dataGridView_KeyDown);
            // 
            // subjectDataGridViewTextBoxColumn
            // 
            this.subjectDataGridViewTextBoxColumn.DataPropertyName = "Subject";
            this.subjectDataGridViewTextBoxColumn.HeaderText = "Vystaveno pro";
            this.subjectDataGridViewTextBoxColumn.Name = "subjectDataGridViewTextBoxColumn";
            this.subjectDataGridViewTextBoxColumn.ReadOnly = true;
            this.subjectDataGridViewTextBoxColumn.Width = 120;
            // 
            // issuerDataGridViewTextBoxColumn
            // 
            this.issuerDataGridViewTextBoxColumn.DataPropertyName = "Issuer";
            this.issuerDataGridViewTextBoxColumn.HeaderText = "Vystavitel";
            this.issuerDataGridViewTextBoxColumn.Name = "issuerDataGridViewTextBoxColumn";
            this.issuerDataGridViewTextBoxColumn.ReadOnly = true;
            this.issuerDataGridViewTextBoxColumn.Width = 170;
            // 
            // friendlyNameDataGridViewTextBoxColumn
            // 
            this.friendlyNameDataGridViewTextBoxColumn.DataPropertyName = "FriendlyName";
            this.friendlyNameDataGridViewTextBoxColumn.HeaderText = "Popisný název";
            this.friendlyNameDataGridViewTextBoxColumn.Name = "friendlyNameDataGridViewTextBoxColumn";
            this.friendlyNameDataGridViewTextBoxColumn.ReadOnly = true;
            this.friendlyNameDataGridViewTextBoxColumn.Width = 90;
            // 
            // notAfterDataGridViewTextBoxColumn
            // 
            this.notAfterDataGridViewTextBoxColumn.DataPropertyName = "NotAfter";
            dataGridViewCellStyle1.Format = "d";
            dataGridViewCellStyle1.NullValue = null;
            this.notAfterDataGridViewTextBoxColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.notAfterDataGridViewTextBoxColumn.HeaderText = "Datum vypršení platnosti";
            this.notAfterDataGridViewTextBoxColumn.Name = "notAfterDataGridViewTextBoxColumn";
            this.notAfterDataGridViewTextBoxColumn.ReadOnly = true;
            this.notAfterDataGridViewTextBoxColumn.Width = 120;
            // 
            // HasPrivateKey
            // 
            this.HasPrivateKey.DataPropertyName = "HasPrivateKey";
            this.HasPrivateKey.HeaderText = "Privátní klíč";
            this.HasPrivateKey.Name = "HasPrivateKey";
            this.HasPrivateKey.ReadOnly = true;
            this.HasPrivateKey.Width = 80;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.cmiShowCertificate,
            this.cmiImportCertificate});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new Size(199, 48);
            this.contextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // cmiShowCertificate
            // 
            this.cmiShowCertificate.Image = Resources.Edit;
            this.cmiShowCertificate.Name = "cmiShowCertificate";
            this.cmiShowCertificate.Size = new Size(198, 22);
            this.cmiShowCertificate.Tag = "EDIT";
            this.cmiShowCertificate.Text = "&Zobrazit certifikát";
            // 
            // cmiImportCertificate
            // 
            this.cmiImportCertificate.Image = Resources.Import;
            this.cmiImportCertificate.Name = "cmiImportCertificate";
            this.cmiImportCertificate.Size = new Size(198, 22);
            this.cmiImportCertificate.Tag = "IMPORT";
            this.cmiImportCertificate.Text = "&Importovat certifikát...";
            // 
            // certificateCollection
            // 
            this.certificateCollection.AllowEdit = false;
            this.certificateCollection.AllowNew = false;
            this.certificateCollection.AllowRemove = false;
            this.certificateCollection.RaiseListChangedEvents = true;
            this.certificateCollection.Sort = "Subject";
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.chbShowAllCerts);
            this.pnlBottom.Controls.Add(this.btnOK);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Location = new Point(0, 268);
            this.pnlBottom.Margin = new Padding(2);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new Size(644, 73);
            this.pnlBottom.TabIndex = 1;
            // 
            // chbShowAllCerts
            // 
            this.chbShowAllCerts.AutoSize = true;
            this.chbShowAllCerts.Location = new Point(10, 4);
            this.chbShowAllCerts.Margin = new Padding(2);
            this.chbShowAllCerts.Name = "chbShowAllCerts";
            this.chbShowAllCerts.Size = new Size(579, 17);
            this.chbShowAllCerts.TabIndex = 0;
            this.chbShowAllCerts.Text = "Zobrazovat &všechny certifikáty (včetně certifikátů bez privátního klíče, expirovaných a nevhodných k danému účelu)";
            this.chbShowAllCerts.UseVisualStyleBackColor = true;
            this.chbShowAllCerts.CheckedChanged += new EventHandler(this.chbShowAllCerts_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(479, 38);
            this.btnOK.Margin = new Padding(2);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 26);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(559, 38);
            this.btnCancel.Margin = new Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 26);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Storno";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.dataGridView);
            this.pnlMain.Controls.Add(this.menuStrip);
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new Padding(7, 0, 7, 0);
            this.pnlMain.Size = new Size(644, 268);
            this.pnlMain.TabIndex = 0;
            // 
            // menuStrip
            // 
            this.menuStrip.GripStyle = ToolStripGripStyle.Visible;
            this.menuStrip.Items.AddRange(new ToolStripItem[] {
            this.miShowCertificate,
            this.miImportCertificate});
            this.menuStrip.Location = new Point(7, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new Size(630, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip1";
            this.menuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip_ItemClicked);
            // 
            // miShowCertificate
            // 
            this.miShowCertificate.Image = Resources.Edit;
            this.miShowCertificate.Name = "miShowCertificate";
            this.miShowCertificate.Size = new Size(129, 20);
            this.miShowCertificate.Tag = "EDIT";
            this.miShowCertificate.Text = "&Zobrazit certifikát";
            // 
            // miImportCertificate
            // 
            this.miImportCertificate.Image = Resources.Import;
            this.miImportCertificate.Name = "miImportCertificate";
            this.miImportCertificate.Size = new Size(159, 20);
            this.miImportCertificate.Tag = "IMPORT";
            this.miImportCertificate.Text = "&Importovat certifikát...";
            // 
            // SelectServerCertificateForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.FromArgb(237, 244, 255);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(644, 341);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlBottom);
            this.MainMenuStrip = this.menuStrip;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(660, 380);
            this.Name = "SelectServerCertificateForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "eTržby - výběr certifikátu";
            ((ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
