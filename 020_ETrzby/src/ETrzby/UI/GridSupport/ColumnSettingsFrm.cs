/*
 * Edits the grid's column settings: which columns are visible and in what order. The dialog works on a copy;
 * ColumnInfoCollection gives the edited settings when it returns OK.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ETrzby.UI.GridSupport
{
    internal class ColumnSettingsFrm : ETrzbyFormBase
    {
        private ColumnInfoCol _columns;
        private CheckedListBox clbColumns;
        private Button btnUp;
        private Button btnDown;
        private Button btnOK;
        private Button btnCancel;

        public ColumnSettingsFrm()
        {
            InitializeComponent();
        }

        public ColumnInfoCol ColumnInfoCollection
        {
            get
            {
                for (int i = 0; i < clbColumns.Items.Count; i++)
                {
                    var column = (ColumnInfoObj)clbColumns.Items[i];
                    column.Visible = clbColumns.GetItemChecked(i);
                    column.DisplayIndex = i;
                }
                return _columns;
            }
            set
            {
                _columns = value ?? throw new ArgumentNullException(nameof(value));
                clbColumns.Items.Clear();
                foreach (var column in value.OrderBy(c => c.DisplayIndex < 0 ? int.MaxValue : c.DisplayIndex))
                    clbColumns.Items.Add(column, column.Visible);
            }
        }

        private void Move(int delta)
        {
            int index = clbColumns.SelectedIndex;
            int target = index + delta;
            if (index < 0 || target < 0 || target >= clbColumns.Items.Count)
                return;
            object item = clbColumns.Items[index];
            bool isChecked = clbColumns.GetItemChecked(index);
            clbColumns.Items.RemoveAt(index);
            clbColumns.Items.Insert(target, item);
            clbColumns.SetItemChecked(target, isChecked);
            clbColumns.SelectedIndex = target;
        }

        private void InitializeComponent()
        {
            clbColumns = new CheckedListBox { Dock = DockStyle.Fill, Name = "clbColumns", CheckOnClick = true, DisplayMember = nameof(ColumnInfoObj.HeaderName) };
            btnUp = DialogLayout.Button("btnUp", "Nahoru");
            btnDown = DialogLayout.Button("btnDown", "Dolů");
            btnOK = DialogLayout.Button("btnOK", "OK", DialogResult.OK);
            btnCancel = DialogLayout.Button("btnCancel", "Storno", DialogResult.Cancel);
            btnUp.Click += (s, e) => Move(-1);
            btnDown.Click += (s, e) => Move(1);
            SuspendLayout();
            Controls.Add(clbColumns);
            DialogLayout.AddButtons(this, btnOK, btnCancel, btnDown, btnUp);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(400, 380);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "ColumnSettingsFrm";
            Text = "Nastavení sloupců";
            ResumeLayout(false);
        }
    }
}
