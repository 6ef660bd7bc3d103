/*
 * The summary panel of the sale list: how many sales are shown, their total, and how many of them have
 * no PoK (fiscal code) yet.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ETrzby.UI.Trzba
{
    internal class TrzbaRecordSumarCtr : UserControl
    {
        private Label lblCount;
        private Label lblTotal;
        private Label lblUnsent;

        public TrzbaRecordSumarCtr()
        {
            InitializeComponent();
            SetData((IEnumerable<TrzbaRecord>)null);
        }

        public void SetData(TrzbaRecord[] data) => SetData((IEnumerable<TrzbaRecord>)data);

        public void SetData(TrzbaRecordCollection data) => SetData((IEnumerable<TrzbaRecord>)data);

        private void SetData(IEnumerable<TrzbaRecord> data)
        {
            var records = data?.ToList() ?? new List<TrzbaRecord>();
            lblCount.Text = "Počet tržeb: " + records.Count.ToString(CultureInfo.CurrentCulture);
            lblTotal.Text = "Celkem: " + records.Sum(r => r.celk_trzba).ToString("N2", CultureInfo.CurrentCulture);
            lblUnsent.Text = "Bez FIK: " + records.Count(r => string.IsNullOrWhiteSpace(r.pok)).ToString(CultureInfo.CurrentCulture);
        }

        private void InitializeComponent()
        {
            lblCount = new Label { AutoSize = true, Location = new Point(6, 8), Name = "lblCount" };
            lblTotal = new Label { AutoSize = true, Location = new Point(6, 32), Name = "lblTotal" };
            lblUnsent = new Label { AutoSize = true, Location = new Point(6, 56), Name = "lblUnsent" };
            SuspendLayout();
            Controls.Add(lblCount);
            Controls.Add(lblTotal);
            Controls.Add(lblUnsent);
            Name = "TrzbaRecordSumarCtr";
            Size = new Size(215, 97);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
