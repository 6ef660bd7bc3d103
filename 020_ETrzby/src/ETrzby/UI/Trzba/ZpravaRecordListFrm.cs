/*
 * Shows message records in a read-only grid and opens a detail dialog for the selected record.
 * SetData copies the records into the collection the grid is bound to. The Return key, a left
 * double-click and the context menu all go through DoCommand. The grid's column layout is saved as
 * XML in the form preferences and applied again when the preferences are restored.
 */
using System;
using System.Windows.Forms;
using ETrzby.UI.GridSupport;
using ETrzby.ETrzbyServerServiceReference;
using VALVIVEX.Tools.Exceptions;
using ETrzby.Properties;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.XML;

namespace ETrzby.UI.Trzba
{
    internal partial class ZpravaRecordListFrm : ETrzbyGraphicForm
    {
        /// <summary>
        /// Key under which the column layout XML is stored in the form preferences. Renaming it
        /// means layouts saved earlier are no longer found.
        /// </summary>
        private const string ZpravaRecordList_COLUMN_INFO_KEY = "ZpravaRecordList_COLUMN_INFO_KEY";

        #region Constructors

        public ZpravaRecordListFrm()
        {
            InitializeComponent();
        }

        #endregion

        #region Member properties

        /// <summary>
        /// Exposes the collection that grid1 is bound to. The designer gives grid1 this instance,
        /// so assigning a new collection through the private setter would not rebind the grid.
        /// </summary>
        public ZpravaRecordCollection DataSource
        {
            get { return zpravaRecordCollection1; }
            private set { zpravaRecordCollection1 = value; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds the grid's column layout to the preferences the base class returns. When there is
        /// no column info, null is stored under the key, which replaces any layout saved before.
        /// </summary>
        protected override FormPreferencesWrapper SaveUserPreferences()
        {
            FormPreferencesWrapper preferences = base.SaveUserPreferences();

            // ulozi se konfigurace informaci a formu a ulozi se.
            if (preferences != null)
            {
                ColumnInfoCol info = grid1.GetColumnInfo();

                string xml = null;
                if (info != null && info.Count > 0)
                {
                    IXmlPersist pers = new XmlPersistor<ColumnInfoCol>(info);
                    xml = pers.ToXml();
                }

                preferences[ZpravaRecordList_COLUMN_INFO_KEY] = xml;
            }

            return preferences;
        }

        /// <summary>
        /// Applies a stored column layout to grid1 after the base class restores its preferences. A
        /// missing or empty string, or XML that deserializes to null, leaves the grid's current
        /// columns as they are.
        /// </summary>
        protected override FormPreferencesWrapper RestoreUserPreferences()
        {
            FormPreferencesWrapper preferences = base.RestoreUserPreferences();

            // obnovi se konfigurace informaci a formu.
            if (preferences != null)
            {
                string xml = preferences[ZpravaRecordList_COLUMN_INFO_KEY];

                if (!string.IsNullOrEmpty(xml))
                {
                    ColumnInfoCol infoCollection = XmlPersistor<ColumnInfoCol>.CreateObjectFromXml(xml);

                    if (infoCollection != null)
                    {
                        grid1.ApplyColumnInfo(infoCollection);
                    }
                }
            }
            return preferences;
        }

        /// <summary>
        /// Escape closes the form with DialogResult.Cancel and Return opens the detail of the
        /// current row. Both mark the key handled but still pass the event to the base class.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                DoCommand("DETAIL");
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Replaces the grid contents with the given records, each wrapped by ZpravaRecord.Create.
        /// </summary>
        public void SetData(ZpravaRecordType[] data)
        {
            if (data != null && data.Length > 0)
            {
                try
                {
                    // List change events are turned off while the collection is refilled, so the
                    // grid is not notified on every Add. The finally block turns them back on even
                    // if Create throws.
                    this.zpravaRecordCollection1.RaiseListChangedEvents = false;
                    this.zpravaRecordCollection1.Clear();

                    Array.ForEach(data, (Z) =>
                    {
                        ZpravaRecord newZ = ZpravaRecord.Create(Z);
                        this.zpravaRecordCollection1.Add(newZ);
                    });

                }
                finally
                {
                    this.zpravaRecordCollection1.RaiseListChangedEvents = true;
                }
                // Refreshes the bound grid once after the refill. This is reached only when the
                // loop completed without an exception.
                this.zpravaRecordCollection1.ResetBindings();
            }
            else
            {
                // A null or empty array clears the list while change events are on, so the grid
                // empties at once.
                this.DataSource.Clear();
            }
        }

        /// <summary>
        /// Runs a named command with a wait cursor. Any exception, including the one for an unknown
        /// name, is shown here by ShowError, so it does not reach the callers' catch blocks.
        /// </summary>
        private void DoCommand(string command)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                switch (command)
                {
                    case "DETAIL":
                        ShowDetail();
                        break;

                    case "SETTINGS":
                        grid1.ShowColumnSettings(this);
                        break;

                    case "PRINT":
                        // Reports that printing is unavailable. The matching menu item is hidden
                        // in the designer.
                        throw new UserException("Not implemented yet.");

                    default:
                        throw new InvalidOperationException(string.Format("Unknown command '{0}'.", command));
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Opens the detail dialog for the grid's current record, identified by its uuid_zpravy.
        /// With no current row it shows an information message instead.
        /// </summary>
        private void ShowDetail()
        {
            ZpravaRecord currentRecord = grid1.GetCurrentRecord<ZpravaRecord>();
            if (currentRecord != null)
            {
                ZpravaRecordDetailFrm.ShowDialog(this, currentRecord.uuid_zpravy);
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.NO_ACTIVE_ROW, Resources.WARNING, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void detailToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                DoCommand("DETAIL");
            }
            catch (Exception ex)
            {
                BaseFormTemplate<FakeGuiParams>.ShowError(this, ex);
            }

            Cursor.Current = Cursors.Default;
        }

        private void propertyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                DoCommand("SETTINGS");
            }
            catch (Exception ex)
            {
                BaseFormTemplate<FakeGuiParams>.ShowError(this, ex);
            }

            Cursor.Current = Cursors.Default;
        }

        private void printTtoolStripMenuItem_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                DoCommand("PRINT");
            }
            catch (Exception ex)
            {
                BaseFormTemplate<FakeGuiParams>.ShowError(this, ex);
            }

            Cursor.Current = Cursors.Default;
        }


        /// <summary>
        /// Only a left double-click on a cell or row header opens the detail. Double-clicks on
        /// column headers or empty grid space are ignored.
        /// </summary>
        private void grid1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                DataGridView.HitTestInfo info = grid1.HitTest(e.X, e.Y);
                if (info.Type == DataGridViewHitTestType.Cell || info.Type == DataGridViewHitTestType.RowHeader)
                {
                    DoCommand("DETAIL");
                }
            }
        }

        #endregion
    }
}
