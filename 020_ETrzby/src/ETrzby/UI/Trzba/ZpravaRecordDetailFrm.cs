/*
 * The detail of one sending attempt (message) of a sale: the portal's answer and the request and response
 * messages, read-only; loaded from the server by the message's UUID.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ETrzby.ETrzbyServerServiceReference;
using ETrzby.Helpers;

namespace ETrzby.UI.Trzba
{
    internal class ZpravaRecordDetailFrm : ETrzbyFormBase
    {
        private PropertyGrid pgDetail;
        private TabControl tabs;
        private TextBox txtRequest;
        private TextBox txtResponse;
        private Button btnClose;

        private ZpravaRecordDetailFrm()
        {
            InitializeComponent();
        }

        public static void ShowDialog(IWin32Window dlgOwner, Guid uuid_zpravy)
        {
            ZpravaRecordDetailType detail = WebServiceHelper.Call_LoadZpravaRecord(uuid_zpravy);
            using (var frm = new ZpravaRecordDetailFrm())
            {
                frm.pgDetail.SelectedObject = detail;
                frm.txtRequest.Text = detail?.Request?.Replace("\r\n", "\n").Replace("\n", "\r\n");
                frm.txtResponse.Text = detail?.Response?.Replace("\r\n", "\n").Replace("\n", "\r\n");
                frm.ShowDialog(dlgOwner);
            }
        }

        private static TextBox CreateTextBox(string name) =>
            new TextBox { Name = name, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 8.25F) };

        private void InitializeComponent()
        {
            pgDetail = new PropertyGrid { Dock = DockStyle.Fill, Name = "pgDetail", ToolbarVisible = false, HelpVisible = false };
            txtRequest = CreateTextBox("txtRequest");
            txtResponse = CreateTextBox("txtResponse");
            tabs = new TabControl { Dock = DockStyle.Fill, Name = "tabs" };
            var tabDetail = new TabPage("Odpověď portálu");
            var tabRequest = new TabPage("Požadavek");
            var tabResponse = new TabPage("Odpověď");
            tabDetail.Controls.Add(pgDetail);
            tabRequest.Controls.Add(txtRequest);
            tabResponse.Controls.Add(txtResponse);
            tabs.TabPages.AddRange(new[] { tabDetail, tabRequest, tabResponse });
            btnClose = DialogLayout.Button("btnClose", "Zavřít", DialogResult.Cancel);
            SuspendLayout();
            Controls.Add(tabs);
            DialogLayout.AddButtons(this, btnClose);
            CancelButton = btnClose;
            ClientSize = new Size(600, 460);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "ZpravaRecordDetailFrm";
            Text = "Detail odeslání";
            ResumeLayout(false);
        }
    }
}
