/*
 * The detail of one sale record: its values read-only, the list of its sending attempts (ZpravaRecordListFrm),
 * and the commands on it (close, re-send, delete) as on the list screen. RecordWasDeleted tells the caller that
 * the record is gone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ETrzby.Helpers;
using ETrzby.Properties;
using VALVIVEX.Tools.Exceptions;

namespace ETrzby.UI.Trzba
{
    internal class TrzbaRecordFrm : ETrzbyFormBase
    {
        private TrzbaRecord _record;
        private PropertyGrid pgRecord;
        private Button btnMessages;
        private Button btnClose;
        private Button btnQueue;
        private Button btnDelete;
        private Button btnExit;

        public TrzbaRecordFrm()
        {
            InitializeComponent();
        }

        public TrzbaRecord Record
        {
            get => _record;
            set
            {
                _record = value;
                pgRecord.SelectedObject = value;
                UpdateButtons();
            }
        }

        public bool RecordWasDeleted { get; private set; }

        private void UpdateButtons()
        {
            bool hasPok = _record != null && !string.IsNullOrWhiteSpace(_record.pok);
            btnClose.Enabled = _record != null && !_record.Closed;
            btnQueue.Enabled = btnDelete.Enabled = _record != null && !hasPok;
            btnMessages.Enabled = _record != null;
        }

        private void Reload()
        {
            var records = WebServiceHelper.Call_LoadTrzbaRecords(new ETrzbyServerServiceReference.TrzbaFilterType { GUID = _record.GUID });
            if (records.Length == 1)
                _record.Fill(records[0]);
            pgRecord.Refresh();
            UpdateButtons();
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

        private void btnMessages_Click(object sender, EventArgs e) => DoCommand(() =>
        {
            using (var frm = new ZpravaRecordListFrm())
            {
                frm.SetData(WebServiceHelper.Call_LoadZpravaRecords(_record.GUID));
                frm.ShowDialog(this);
            }
        });

        private void btnClose_Click(object sender, EventArgs e) => DoCommand(() =>
        {
            if (_record.Closed) throw new UserException(Resources.TRZBA_ALREADY_CLOSED);
            if (MessageBox.Show(this, Resources.SURE_WANT_CLOSE_TRZBA_QUESTION, Resources.WARNING, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            WebServiceHelper.Call_SetTrzbaRecordClosed(_record.GUID);
            Reload();
        });

        private void btnQueue_Click(object sender, EventArgs e) => DoCommand(() =>
        {
            if (MessageBox.Show(this, Resources.SURE_WANT_REQUEUE_TRZBA_QUESTION, Resources.WARNING, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            WebServiceHelper.Call_ReQueueTrzba(_record.GUID);
            var result = WebServiceHelper.Call_GetTrzbaResultUI(this, _record.GUID);
            if (result != null)
                Starter.DisplayResult(this, result, _record.eic_popl);
            Reload();
        });

        private void btnDelete_Click(object sender, EventArgs e) => DoCommand(() =>
        {
            if (!string.IsNullOrWhiteSpace(_record.pok)) throw new UserException(Resources.CANNOT_DELETE_TRZBA_WITH_POK);
            if (MessageBox.Show(this, Resources.SURE_WANT_DELETE_TRZBA_QUESTION, Resources.WARNING, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            WebServiceHelper.Call_DeleteTrzbaRecord(_record.GUID);
            RecordWasDeleted = true;
            Close();
        });

        private void InitializeComponent()
        {
            pgRecord = new PropertyGrid { Dock = DockStyle.Fill, Name = "pgRecord", ToolbarVisible = false, HelpVisible = false };
            btnMessages = DialogLayout.Button("btnMessages", "&Odeslání...");
            btnClose = DialogLayout.Button("btnClose", "&Uzavřít");
            btnQueue = DialogLayout.Button("btnQueue", "Odeslat &znovu");
            btnDelete = DialogLayout.Button("btnDelete", "S&mazat");
            btnExit = DialogLayout.Button("btnExit", "Zavřít", DialogResult.Cancel);
            btnMessages.Click += btnMessages_Click;
            btnClose.Click += btnClose_Click;
            btnQueue.Click += btnQueue_Click;
            btnDelete.Click += btnDelete_Click;
            SuspendLayout();
            Controls.Add(pgRecord);
            DialogLayout.AddButtons(this, btnExit, btnDelete, btnQueue, btnClose, btnMessages);
            CancelButton = btnExit;
            ClientSize = new Size(560, 460);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "TrzbaRecordFrm";
            Text = "Detail tržby";
            ResumeLayout(false);
        }
    }
}
