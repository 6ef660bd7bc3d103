/*
 * The module's test form: edits a sale (Trzba) and sends it as the host does (the result box with the PoK), and
 * tests the connection to the server.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ETrzby.Helpers;

namespace ETrzby.UI
{
    internal class TestFrm : ETrzbyFormBase
    {
        private ETrzby.Trzba _trzba;
        private PropertyGrid pgTrzba;
        private Label lblResult;
        private Button btnNewGuid;
        private Button btnTest;
        private Button btnSend;
        private Button btnClose;

        private TestFrm()
        {
            InitializeComponent();
        }

        public static void ShowDialog(IWin32Window dlgOwner, ETrzby.Trzba trzba)
        {
            if (trzba == null) throw new ArgumentNullException(nameof(trzba));
            using (var frm = new TestFrm())
            {
                frm._trzba = trzba;
                frm.pgTrzba.SelectedObject = trzba;
                frm.ShowDialog(dlgOwner);
            }
        }

        private void DoCommand(Action command)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                command();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            Cursor.Current = Cursors.Default;
        }

        private void btnNewGuid_Click(object sender, EventArgs e) => DoCommand(() =>
        {
            _trzba.GUID = Guid.NewGuid();
            _trzba.dat_trzby = DateTime.Now;
            pgTrzba.Refresh();
        });

        private void btnTest_Click(object sender, EventArgs e) => DoCommand(() =>
            lblResult.Text = "Test: " + WebServiceHelper.Call_Test("TEST " + DateTime.Now.ToString("s")));

        private void btnSend_Click(object sender, EventArgs e) => DoCommand(() =>
        {
            SendResultLite result = Starter.SendTrzbaCore(this, _trzba);
            lblResult.Text = "FIK: " + result.pok;
        });

        private void InitializeComponent()
        {
            pgTrzba = new PropertyGrid { Dock = DockStyle.Fill, Name = "pgTrzba", ToolbarVisible = false };
            lblResult = new Label { Dock = DockStyle.Bottom, Height = 24, Name = "lblResult", TextAlign = ContentAlignment.MiddleLeft };
            btnNewGuid = DialogLayout.Button("btnNewGuid", "&Nová tržba");
            btnTest = DialogLayout.Button("btnTest", "&Test spojení");
            btnSend = DialogLayout.Button("btnSend", "&Odeslat");
            btnClose = DialogLayout.Button("btnClose", "Zavřít", DialogResult.Cancel);
            btnNewGuid.Click += btnNewGuid_Click;
            btnTest.Click += btnTest_Click;
            btnSend.Click += btnSend_Click;
            SuspendLayout();
            Controls.Add(pgTrzba);
            Controls.Add(lblResult);
            DialogLayout.AddButtons(this, btnClose, btnSend, btnTest, btnNewGuid);
            CancelButton = btnClose;
            ClientSize = new Size(520, 480);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "TestFrm";
            Text = "eTržby - test";
            ResumeLayout(false);
        }
    }
}
