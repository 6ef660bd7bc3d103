/*
 * The list of the server's certificate assignment rules (tax ID, unit, register, certificate) with commands to
 * add, edit and remove a rule; a rule is edited in a dialog on CertificateRuleCtrl. Configuration holds the
 * rules being edited; RefreshRequested asks the owner to load them again from the server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ETrzby.ETrzbyServerServiceReference;
using VALVIVEX.Tools.UI.Common;

namespace ETrzby.UI
{
    internal class CertificateRulesCtrl : UserControl
    {
        private ServerConfigurationType _configuration;
        private readonly List<CertificateAssignmentRuleType> _rules = new List<CertificateAssignmentRuleType>();

        private ListView lvRules;
        private ColumnHeader colEic;
        private ColumnHeader colJednotka;
        private ColumnHeader colPokladna;
        private ColumnHeader colCertificate;
        private ColumnHeader colNotAfter;
        private FlowLayoutPanel pnlButtons;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnRemove;
        private Button btnRefresh;

        public CertificateRulesCtrl()
        {
            InitializeComponent();
        }

        public event EventHandler RefreshRequested;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerConfigurationType Configuration
        {
            get
            {
                if (_configuration == null)
                    return null;
                _configuration.CertificateRules = _rules.ToArray();
                return _configuration;
            }
            set
            {
                _configuration = value;
                _rules.Clear();
                if (value?.CertificateRules != null)
                    _rules.AddRange(value.CertificateRules);
                RefreshList(null);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CertificateAssignmentRuleType CurrentRule =>
            lvRules.SelectedItems.Count > 0 ? (CertificateAssignmentRuleType)lvRules.SelectedItems[0].Tag : null;

        private void RefreshList(CertificateAssignmentRuleType select)
        {
            lvRules.BeginUpdate();
            lvRules.Items.Clear();
            foreach (var rule in _rules)
            {
                var item = new ListViewItem(new[]
                {
                    rule.eic_popl ?? "*",
                    rule.id_jednotky?.ToString(CultureInfo.CurrentCulture) ?? "*",
                    string.IsNullOrWhiteSpace(rule.id_pokl) ? "*" : rule.id_pokl,
                    rule.Certificate?.Subject,
                    rule.Certificate?.NotAfter.ToString("d", CultureInfo.CurrentCulture),
                }) { Tag = rule, Selected = ReferenceEquals(rule, select) };
                lvRules.Items.Add(item);
            }
            lvRules.EndUpdate();
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            btnAdd.Enabled = _configuration != null;
            btnEdit.Enabled = btnRemove.Enabled = CurrentRule != null;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            var rule = new CertificateAssignmentRuleType();
            if (EditRule(rule))
            {
                _rules.Add(rule);
                RefreshList(rule);
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            var rule = CurrentRule;
            if (rule != null && EditRule(rule))
                RefreshList(rule);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            var rule = CurrentRule;
            if (rule != null)
            {
                _rules.Remove(rule);
                RefreshList(null);
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Edits the rule in a dialog; the rule changes only when the dialog is confirmed and valid.</summary>
        private bool EditRule(CertificateAssignmentRuleType rule)
        {
            using (var frm = new ETrzbyFormBase())
            {
                var editor = new CertificateRuleCtrl { Dock = DockStyle.Fill };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.None, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
                var cancel = new Button { Text = "Storno", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                frm.Text = "Pravidlo pro výběr certifikátu";
                frm.ClientSize = new Size(editor.Width, editor.Height + buttons.Height);
                frm.Controls.Add(editor);
                frm.Controls.Add(buttons);
                frm.AcceptButton = ok;
                frm.CancelButton = cancel;
                frm.StartPosition = FormStartPosition.CenterParent;
                editor.RefreshControls(rule);
                ok.Click += (s, e) =>
                {
                    try
                    {
                        if (editor.UpdateRule(rule))
                            frm.DialogResult = DialogResult.OK;
                    }
                    catch (Exception ex)
                    {
                        BaseFormTemplate<ETrzbyGuiParams>.ShowError(frm, ex);
                    }
                };
                return frm.ShowDialog(this) == DialogResult.OK;
            }
        }

        private void InitializeComponent()
        {
            lvRules = new ListView();
            colEic = new ColumnHeader { Text = "DIČ", Width = 90 };
            colJednotka = new ColumnHeader { Text = "Provozovna", Width = 70 };
            colPokladna = new ColumnHeader { Text = "Pokladna", Width = 70 };
            colCertificate = new ColumnHeader { Text = "Certifikát", Width = 150 };
            colNotAfter = new ColumnHeader { Text = "Platnost do", Width = 70 };
            pnlButtons = new FlowLayoutPanel();
            btnAdd = new Button { Name = "btnAdd", Text = "&Přidat...", AutoSize = true };
            btnEdit = new Button { Name = "btnEdit", Text = "&Upravit...", AutoSize = true };
            btnRemove = new Button { Name = "btnRemove", Text = "&Odebrat", AutoSize = true };
            btnRefresh = new Button { Name = "btnRefresh", Text = "O&bnovit", AutoSize = true };
            SuspendLayout();
            lvRules.Columns.AddRange(new[] { colEic, colJednotka, colPokladna, colCertificate, colNotAfter });
            lvRules.Dock = DockStyle.Fill;
            lvRules.FullRowSelect = true;
            lvRules.HideSelection = false;
            lvRules.MultiSelect = false;
            lvRules.Name = "lvRules";
            lvRules.View = View.Details;
            lvRules.SelectedIndexChanged += (s, e) => UpdateButtons();
            lvRules.DoubleClick += btnEdit_Click;
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Height = 34;
            pnlButtons.Controls.AddRange(new Control[] { btnAdd, btnEdit, btnRemove, btnRefresh });
            btnAdd.Click += btnAdd_Click;
            btnEdit.Click += btnEdit_Click;
            btnRemove.Click += btnRemove_Click;
            btnRefresh.Click += btnRefresh_Click;
            Controls.Add(lvRules);
            Controls.Add(pnlButtons);
            Name = "CertificateRulesCtrl";
            Size = new Size(463, 241);
            ResumeLayout(false);
            UpdateButtons();
        }
    }
}
