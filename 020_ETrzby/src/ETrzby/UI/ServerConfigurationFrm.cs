/*
 * Edits the server configuration (the certificate assignment rules): EditConfiguration loads it from the server,
 * shows it on ServerConfigurationCtrl and saves it back on OK; the control's refresh command loads it again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ETrzby.Helpers;

namespace ETrzby.UI
{
    internal class ServerConfigurationFrm : ETrzbyFormBase
    {
        private ServerConfigurationCtrl serverConfigurationCtrl;
        private Button btnOK;
        private Button btnCancel;

        public ServerConfigurationFrm()
        {
            InitializeComponent();
        }

        public static void EditConfiguration(IWin32Window dlgOwner)
        {
            var configuration = WebServiceHelper.Call_GetServerConfiguration();
            using (var frm = new ServerConfigurationFrm())
            {
                frm.serverConfigurationCtrl.Configuration = configuration;
                frm.ShowDialog(dlgOwner);
            }
        }

        private void serverConfigurationCtrl_RefreshRequested(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                serverConfigurationCtrl.Configuration = WebServiceHelper.Call_GetServerConfiguration();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            Cursor.Current = Cursors.Default;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                WebServiceHelper.Call_SetServerConfiguration(serverConfigurationCtrl.Configuration);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            Cursor.Current = Cursors.Default;
        }

        private void InitializeComponent()
        {
            serverConfigurationCtrl = new ServerConfigurationCtrl { Dock = DockStyle.Fill, Name = "serverConfigurationCtrl" };
            serverConfigurationCtrl.RefreshRequested += serverConfigurationCtrl_RefreshRequested;
            btnOK = DialogLayout.Button("btnOK", "OK");
            btnCancel = DialogLayout.Button("btnCancel", "Storno", DialogResult.Cancel);
            btnOK.Click += btnOK_Click;
            SuspendLayout();
            Controls.Add(serverConfigurationCtrl);
            DialogLayout.AddButtons(this, btnOK, btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(560, 340);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "ServerConfigurationFrm";
            Text = "Konfigurace serveru eTržby";
            ResumeLayout(false);
        }
    }
}
