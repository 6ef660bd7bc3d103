/*
 * Edits the client configuration (UserSettings) and shows the connection the module was initialized with.
 * OK keeps the edits; Cancel leaves the settings as they were.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ETrzby.UI
{
    internal class ConfigurationFrm : ETrzbyFormBase
    {
        private UserSettings _settings;
        private UserSettings _edited;
        private PropertyGrid pgSettings;
        private Label lblConnection;
        private Button btnOK;
        private Button btnCancel;

        public ConfigurationFrm()
        {
            InitializeComponent();
        }

        public UserSettings Settings
        {
            get => _settings;
            set
            {
                _settings = value ?? throw new ArgumentNullException(nameof(value));
                _edited = new UserSettings();
                _edited.FillFromXml(value.ToXml());
                pgSettings.SelectedObject = _edited;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            lblConnection.Text = string.Format("Server: {0}    AIS: {1} ({2})    Uživatel: {3}",
                ModuleSettings.ServerName, ModuleSettings.AisType, ModuleSettings.AisUrl, ModuleSettings.Username);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (_settings != null)
                    _settings.FillFromXml(_edited.ToXml());
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void InitializeComponent()
        {
            pgSettings = new PropertyGrid { Dock = DockStyle.Fill, Name = "pgSettings", ToolbarVisible = false };
            lblConnection = new Label { Dock = DockStyle.Top, Height = 30, Name = "lblConnection", TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 0, 0) };
            btnOK = DialogLayout.Button("btnOK", "OK");
            btnCancel = DialogLayout.Button("btnCancel", "Storno", DialogResult.Cancel);
            btnOK.Click += btnOK_Click;
            SuspendLayout();
            Controls.Add(pgSettings);
            Controls.Add(lblConnection);
            DialogLayout.AddButtons(this, btnOK, btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(480, 360);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "ConfigurationFrm";
            Text = "Nastavení eTržby";
            ResumeLayout(false);
        }
    }
}
