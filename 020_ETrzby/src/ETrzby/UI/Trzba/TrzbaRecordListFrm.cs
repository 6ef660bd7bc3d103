/*
 * Shows a modal grid of TrzbaRecord rows loaded through WebServiceHelper, with a filter control
 * and a summary control in a side panel. From it the user can open, close, re-queue or delete the
 * current record, or copy or export the list. The static ShowTrzbaRecords is the only way in: it
 * loads data for a filter, fills the form and the filter's lookup lists, and then handles the
 * form's own FilterApplyClick, EicChanged and JednotkaChanged events to reload data or narrow the
 * dependent lists. Menu items, context menu items, toolbar buttons, the Enter key and a double
 * click all pass a string tag to DoCommand, which catches and shows any error. Column layout and
 * sort order are saved to user preferences and restored from them.
 */
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.XML;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using ETrzby.ETrzbyServerServiceReference;
using ETrzby.Helpers;
using ETrzby.Properties;
using ETrzby.UI.GridSupport;

namespace ETrzby.UI.Trzba
{
    internal class TrzbaRecordListFrm : ETrzbyGraphicForm
    {
        /// <summary>
        /// Backing field for Filter; assign through the Filter setter so the side filter control
        /// always shows the same object.
        /// </summary>
        private TrzbaFilter _filter;

        /// <summary>
        /// Preference key for the grid's column layout, stored as XML produced by
        /// XmlPersistor&lt;ColumnInfoCol&gt;.
        /// </summary>
        private const string TRZBARECORDLIST_COLUMN_INFO_KEY = "TRZBARECORDLIST_COLUMN_INFO_KEY";
        /// <summary>
        /// Preference key for the sort string of trzbaRecordCollection1, such as the designer
        /// default "dat_trzby".
        /// </summary>
        private const string TRZBARECORDLIST_SORT_KEY = "TRZBARECORDLIST_SORT_KEY";

        private IContainer components;
        private ETrzbyGrid grid1;
        private TrzbaRecordCollection trzbaRecordCollection1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem cmiDetail;
        private ToolStripMenuItem cmiSettings;
        private ToolStripMenuItem cmiPrint;
        private Panel pnlLeftSide;
        private TrzbaFilterCtr trzbaFilterCtr1;
        private Splitter splitter1;
        private TrzbaRecordSumarCtr trzbaRecordSumarCtr1;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbDetail;
        private ToolStripButton tsbProperty;
        private ToolStripButton tsbPrint;
        private ToolStripMenuItem cmiCopy;
        private ToolStripSeparator toolStripMenuItem1;
        private SpecialToolStripMenuItem cmiDelete;
        private SpecialToolStripMenuItem cmiClose;
        private SpecialToolStripMenuItem cmiQueue;
        private ToolStripButton tsbExport;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem miRecord;
        private ToolStripMenuItem miTable;
        private ToolStripMenuItem miDetail;
        private ToolStripMenuItem miClose;
        private ToolStripMenuItem miQueue;
        private ToolStripMenuItem miDelete;
        private ToolStripMenuItem miCopy;
        private ToolStripMenuItem miSettings;
        private ToolStripMenuItem miPrint;
        private ToolStripMenuItem miExport;
        private ToolStripMenuItem cmiExport;
        private SpecialToolStripButton tsbClose;
        private SpecialToolStripButton tsbQueue;
        private SpecialToolStripButton tsbDelete;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbCopy;
        private DataGridViewTextBoxColumn col_GUID;
        private DataGridViewCheckBoxColumn col_closed;
        private DataGridViewTextBoxColumn col_eic_popl;
        private DataGridViewTextBoxColumn col_eic_poverujiciho;
        private DataGridViewCheckBoxColumn col_povereni_vice_popl;
        private DataGridViewTextBoxColumn col_id_jednotky;
        private DataGridViewTextBoxColumn col_id_pokl;
        private DataGridViewTextBoxColumn col_porad_cis;
        private DataGridViewTextBoxColumn col_dat_trzby;
        private DataGridViewTextBoxColumn col_celk_trzba;
        private DataGridViewTextBoxColumn col_urceno_cerp_zuct;
        private DataGridViewTextBoxColumn col_cerp_zuct;
        private DataGridViewCheckBoxColumn col_overeni;
        private DataGridViewTextBoxColumn col_pok;
        private DataGridViewTextBoxColumn col_created;
        private DataGridViewTextBoxColumn col_AuthUser;
        private DataGridViewTextBoxColumn col_ClientMachineName;
        private DataGridViewCheckBoxColumn UseTestPortal;
        private DataGridViewCheckBoxColumn col_suspended;

        /// <summary>
        /// Private constructor: instances are created only inside ShowTrzbaRecords, which also
        /// supplies the data and filter.
        /// </summary>
        private TrzbaRecordListFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list the grid is bound to (grid1.DataSource is set to it in InitializeComponent), so
        /// changing it changes the grid rows.
        /// </summary>
        public TrzbaRecordCollection DataSource
        {
            get { return trzbaRecordCollection1; }
            private set { trzbaRecordCollection1 = value; }
        }

        public TrzbaFilter Filter
        {
            get { return _filter; }
            // Also pushes the filter into trzbaFilterCtr1, so the control edits this same object,
            // and the reload lambdas in ShowTrzbaRecords read it through frm.Filter.
            private set
            {
                _filter = value;
                trzbaFilterCtr1.Filter = _filter;
            }
        }

        /// <summary>
        /// The filter control's three events are forwarded as this form's events, and the handlers
        /// are attached only once the form loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            trzbaFilterCtr1.FilterApplyClick += trzbaFilterCtr1_FilterChanged;
            trzbaFilterCtr1.EicChanged += trzbaFilterCtr1_EicChanged;
            trzbaFilterCtr1.JednotkaChanged += trzbaFilterCtr1_JednotkaChanged;
        }

        /// <summary>
        /// Adds the column layout and the collection's sort to the base preferences. When the grid
        /// reports no columns, the layout key is stored as null, and RestoreUserPreferences then
        /// skips it.
        /// </summary>
        protected override FormPreferencesWrapper SaveUserPreferences()
        {
            FormPreferencesWrapper formPreferences = base.SaveUserPreferences();

            if (formPreferences != null)
            {
                var colInfo = grid1.GetColumnInfo();

                string serializedColumnInfo = null;
                if (colInfo != null && colInfo.Count > 0)
                {
                    serializedColumnInfo = ((IXmlPersist)new XmlPersistor<ColumnInfoCol>(colInfo)).ToXml();
                }

                formPreferences[TRZBARECORDLIST_COLUMN_INFO_KEY] = serializedColumnInfo;
                formPreferences[TRZBARECORDLIST_SORT_KEY] = trzbaRecordCollection1.Sort;
            }

            return formPreferences;
        }

        /// <summary>
        /// Blank or missing values leave the designer defaults in place, so the grid keeps its own
        /// columns and the "dat_trzby" sort. A layout that fails to deserialize to an object is
        /// ignored as well.
        /// </summary>
        protected override FormPreferencesWrapper RestoreUserPreferences()
        {
            FormPreferencesWrapper formPreferences = base.RestoreUserPreferences();

            if (formPreferences != null)
            {
                var serializedColumnInfo = formPreferences[TRZBARECORDLIST_COLUMN_INFO_KEY];
                if (!string.IsNullOrWhiteSpace(serializedColumnInfo))
                {
                    var colInfo = XmlPersistor<ColumnInfoCol>.CreateObjectFromXml(
                            serializedColumnInfo);
                    if (colInfo != null)
                    {
                        grid1.ApplyColumnInfo(colInfo);
                    }
                }

                var serializedSort = formPreferences[TRZBARECORDLIST_SORT_KEY];
                if (!string.IsNullOrWhiteSpace(serializedSort))
                {
                    trzbaRecordCollection1.Sort = serializedSort;
                }
            }

            return formPreferences;
        }

        /// <summary>
        /// Escape sets DialogResult to Cancel before Close, so the ShowDialog call in
        /// ShowTrzbaRecords returns Cancel. Enter opens the detail of the current row. The base
        /// handler still runs in both cases.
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
        /// Runs a command named by a ToolStripItem Tag, such as "DETAIL" or "DELETE", while showing
        /// the wait cursor. Every exception, including the UserException thrown by the record
        /// methods for refused actions, is caught here and shown, so the cursor is reset on both
        /// paths.
        /// </summary>
        private void DoCommand(string command)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                switch (command)
                {
                    case "DETAIL":
                        ShowRecordDetail();
                        break;
                    case "CLOSE":
                        CloseRecord();
                        break;
                    case "QUEUE":
                        QueueRecord();
                        break;
                    case "DELETE":
                        DeleteRecord();
                        break;
                    case "COPY":
                        CopyToClipboard(false);
                        break;
                    case "SETTINGS":
                        grid1.ShowColumnSettings(this);
                        break;
                    case "EXPORT":
                        ExportRecords();
                        break;
                    case "PRINT":
                        throw new UserException("Not implemented yet.");
                    default:
                        // A tag that matches no case ends up here, and the exception is shown by
                        // the catch below.
                        throw new InvalidOperationException(string.Format("Unknown command '{0}'.", command));
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Opens the detail form for the current row. If the detail form reports that it deleted
        /// the record, the row is removed from the list and the summary is recomputed from what
        /// remains. With no current row, only a warning is shown.
        /// </summary>
        private void ShowRecordDetail()
        {
            var selectedRecord = grid1.GetCurrentRecord<TrzbaRecord>();
            if (selectedRecord != null)
            {
                using (var frm = new TrzbaRecordFrm())
                {
                    frm.Record = selectedRecord;
                    frm.ShowDialog(this);
                    if (frm.RecordWasDeleted)
                    {
                        trzbaRecordCollection1.Remove(selectedRecord);
                        trzbaRecordSumarCtr1.SetData(trzbaRecordCollection1);
                    }
                }
            }
            else
            {
                MessageBox.Show(this, Resources.NO_ACTIVE_ROW, Resources.WARNING, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Rows with a non-blank pok are refused. Otherwise the user must confirm, and the dialog's
        /// default button is Cancel. The server delete runs before the local removal, so if the
        /// service call throws, the row stays in the grid and the summary is unchanged.
        /// </summary>
        private void DeleteRecord()
        {
            var selectedRecord = grid1.GetCurrentRecord<TrzbaRecord>();
            if (selectedRecord != null)
            {
                if (!string.IsNullOrWhiteSpace(selectedRecord.pok))
                {
                    throw new UserException(Resources.CANNOT_DELETE_TRZBA_WITH_POK);
                }

                if (MessageBox.Show(this, Resources.SURE_WANT_DELETE_TRZBA_QUESTION,
                    Resources.WARNING, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.OK)
                {
                    WebServiceHelper.Call_DeleteTrzbaRecord(selectedRecord.GUID);

                    trzbaRecordCollection1.Remove(selectedRecord);
                    
                    trzbaRecordSumarCtr1.SetData(trzbaRecordCollection1);
                }
            }
            else
            {
                MessageBox.Show(this, Resources.NO_ACTIVE_ROW, Resources.WARNING, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Refuses a record whose Closed is already true. After the user confirms, the server is
        /// told first and only then is the local flag set, so a failed call leaves the row
        /// unchanged.
        /// </summary>
        private void CloseRecord()
        {
            var selectedRecord = grid1.GetCurrentRecord<TrzbaRecord>();
            if (selectedRecord != null)
            {
                if (selectedRecord.Closed == true)
                {
                    throw new UserException(Resources.TRZBA_ALREADY_CLOSED);
                }

                if (MessageBox.Show(this, Resources.SURE_WANT_CLOSE_TRZBA_QUESTION,
                    Resources.WARNING, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.OK)
                {
                    WebServiceHelper.Call_SetTrzbaRecordClosed(selectedRecord.GUID);

                    selectedRecord.Closed = true;
                }
            }
            else
            {
                MessageBox.Show(this, Resources.NO_ACTIVE_ROW, Resources.WARNING, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Uses the same pok rule as DeleteRecord. After confirmation the record is re-queued on
        /// the server, its result is fetched and shown, and then the record is reloaded by GUID and
        /// copied into the existing object, so the grid row keeps the same instance.
        /// </summary>
        private void QueueRecord()
        {
            var selectedRecord = grid1.GetCurrentRecord<TrzbaRecord>();
            if (selectedRecord != null)
            {
                if (!string.IsNullOrWhiteSpace(selectedRecord.pok))
                {
                    throw new UserException(Resources.CANNOT_UNCLOSE_TRZBA_WITH_POK);
                }

                if (MessageBox.Show(this, Resources.SURE_WANT_REQUEUE_TRZBA_QUESTION,
                    Resources.WARNING, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.OK)
                {
                    WebServiceHelper.Call_ReQueueTrzba(selectedRecord.GUID);

                    // A null result shows nothing, but the record is still reloaded below.
                    var res = WebServiceHelper.Call_GetTrzbaResultUI(this, selectedRecord.GUID);
                    if (res != null)
                    {
                        Starter.DisplayResult(this, res, selectedRecord.eic_popl);
                    }

                    TrzbaRecordType[] updatedRecordAr =
                        WebServiceHelper.Call_LoadTrzbaRecords(new TrzbaFilterType { GUID = selectedRecord.GUID });
                    // A GUID filter must return exactly one record. Any other count throws, and
                    // DoCommand shows the error, but by then the re-queue call has already been
                    // made and the row keeps its old values.
                    if (updatedRecordAr.Length != 1)
                    {
                        throw new InvalidOperationException(
                            $"Unexpected count of records '{updatedRecordAr.Length}' was loaded.");
                    }

                    selectedRecord.Fill(updatedRecordAr[0]);
                }
            }
            else
            {
                MessageBox.Show(this, Resources.NO_ACTIVE_ROW, Resources.WARNING, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Asks for a target file, defaulting to the csv extension. A cancelled dialog or a blank
        /// name exports nothing. The export takes every record in DataSource in list order,
        /// whatever columns the grid shows or hides.
        /// </summary>
        private void ExportRecords()
        {
            string destFileName = null;
            using (var sfDlg = new SaveFileDialog())
            {
                sfDlg.DefaultExt = "csv";
                sfDlg.Filter = Resources.EET_CSV_FILTER;
                sfDlg.RestoreDirectory = true;
                sfDlg.Title = Resources.EET_EXPORT;

                if (sfDlg.ShowDialog(this) == DialogResult.OK)
                {
                    destFileName = sfDlg.FileName;
                }
            }

            if (!string.IsNullOrWhiteSpace(destFileName))
            {
                ExportEET(destFileName, DataSource);
                MessageBox.Show(this, Resources.DATA_EXPORTED_SUCCESSFULY,
                    Resources.INFORMATION, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// FileMode.Create replaces an existing file. UTF8Encoding(false) writes no byte order
        /// mark, and lines end in CRLF. Security, access and IO failures become UserExceptions with
        /// localized messages, while any other exception passes up to DoCommand unchanged.
        /// </summary>
        private static void ExportEET(string fileName, TrzbaRecordCollection ds)
        {
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    using (var sw = new StreamWriter(fs, new UTF8Encoding(false)))
                    {
                        sw.NewLine = "\r\n";

                        ExportEET(sw, ds);
                    }
                }
            }
            catch (SecurityException se)
            {
                throw new UserException(Resources.FILE_SECURITY_EXCEPTION, se);
            }
            catch (UnauthorizedAccessException ue)
            {
                throw new UserException(Resources.FILE_UNAUTHORIZED_ACCESS_EXCEPTION, ue);
            }
            catch (IOException ioe)
            {
                throw new UserException(string.Format(Resources.FILE_0_WRITE_IO_EXCEPTION, fileName), ioe);
            }
        }

        /// <summary>
        /// Writes a header of 12 field names, then one line per record with the same fields in the
        /// same order, separated by semicolons. The last field, pok, gets no trailing separator.
        /// </summary>
        private static void ExportEET(StreamWriter sw, TrzbaRecordCollection ds)
        {
            var header =
                "eic_popl" + ";" +
                "eic_poverujiciho" + ";" +
                "povereni_vice_popl" + ";" + 
                "id_jednotky" + ";" +
                "id_pokl" + ";" +
                "porad_cis" + ";" +
                "dat_trzby" + ";" +
                "celk_trzba" + ";" +
                "urceno_cerp_zuct" + ";" +
                "cerp_zuct" + ";" +
                "dat_prij" + ";" + 
                "pok";
            sw.WriteLine(header);
            
            for (int i = 0; i < ds.Count; i++)
            {
                var sd = ds[i];

                WriteString(sw, sd.eic_popl, true);
                WriteString(sw, sd.eic_poverujiciho, true);
                // Both false and null are written as 0; only true is written as 1.
                WriteInt(sw, sd.povereni_vice_popl == true ? 1 : 0, true);
                WriteInt(sw, sd.id_jednotky, true);
                WriteString(sw, sd.id_pokl, true);
                WriteString(sw, sd.porad_cis, true);
                WriteDateTime(sw, sd.dat_trzby, true);
                WriteDecimal(sw, sd.celk_trzba, true);
                WriteDecimal(sw, sd.urceno_cerp_zuct, true);
                WriteDecimal(sw, sd.cerp_zuct, true);
                WriteDateTime(sw, sd.dat_prij, true);
                WriteString(sw, sd.pok, false);
                
                sw.WriteLine();
            }
        }

        /// <summary>
        /// Uses the "0.00" format with the current culture and no thousands separator. For example,
        /// 1234.5 becomes "1234,50" under a culture with a comma decimal point. A null value gives
        /// an empty field.
        /// </summary>
        private static void WriteDecimal(StreamWriter sw, decimal? value, bool writeSeparator)
        {
            if (value != null)
            {
                WriteString(sw, value.Value.ToString("0.00", CultureInfo.CurrentCulture), writeSeparator);
            }
            else
            {
                WriteString(sw, null, writeSeparator);
            }
        }

        /// <summary>
        /// Seconds are dropped: 5 March 2017 14:07:33 becomes "05.03.2017 14:07". In this custom
        /// format ':' becomes the current culture's time separator, while '.' is written as is.
        /// </summary>
        private static void WriteDateTime(StreamWriter sw, DateTime? value, bool writeSeparator)
        {
            if (value != null)
            {
                WriteString(sw, value.Value.ToString("dd.MM.yyyy HH:mm", CultureInfo.CurrentCulture), writeSeparator);
            }
            else
            {
                WriteString(sw, null, writeSeparator);
            }
        }

        /// <summary>
        /// Writes the number with current-culture formatting and never quotes it, since an int
        /// contains neither a quote nor a semicolon.
        /// </summary>
        private static void WriteInt(StreamWriter sw, int value, bool writeSeparator)
        {
            WriteString(sw, value.ToString(CultureInfo.CurrentCulture), writeSeparator);
        }

        /// <summary>
        /// A null or empty value leaves the field empty but still writes the separator. A value
        /// that contains a quote or a semicolon is wrapped in quotes, and its inner quotes are
        /// doubled: a"b;c is written as "a""b;c".
        /// </summary>
        private static void WriteString(StreamWriter sw, string value, bool writeSeparator)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.IndexOfAny(new[] { '"', ';' }) >= 0)
                {
                    value = value.Replace("\"", "\"\"");
                    value = "\"" + value + "\"";
                }

                sw.Write(value);
            }

            if (writeSeparator)
            {
                sw.Write(";");
            }
        }

        /// <summary>
        /// A null or empty array clears the list instead of filling it. The filter is assigned and
        /// then marked clean, so a freshly applied filter counts as unchanged. The summary receives
        /// the raw array, which may be null.
        /// </summary>
        private void SetData(TrzbaRecord[] data, TrzbaFilter filter)
        {
            if (data != null && data.Length > 0)
            {
                DataSource.FillFromArray(data);
            }
            else
            {
                DataSource.Clear();
            }

            Filter = filter;
            Filter.ClearDirty();

            trzbaRecordSumarCtr1.SetData(data);
        }

        /// <summary>
        /// This and the three setters below pass lookup lists to the filter control.
        /// ShowTrzbaRecords fills them first without restriction, then refills the dependent lists
        /// when the EIC or the jednotka changes.
        /// </summary>
        private void SetEicList(string[] eicList)
        {
            trzbaFilterCtr1.SetEicList(eicList);
        }

        private void SetAuthUserList(string[] authUserList)
        {
            trzbaFilterCtr1.SetAuthUserList(authUserList);
        }

        private void SetJednotkaList(int[] idJednList)
        {
            trzbaFilterCtr1.SetJednotkaList(idJednList);
        }

        private void SetPokladnaList(string[] idPoklList)
        {
            trzbaFilterCtr1.SetPokladnaList(idPoklList);
        }

        /// <summary>
        /// Builds the tab-separated text before checking the row count. When there are no rows,
        /// only a warning is shown and the clipboard is left untouched. DoCommand always passes
        /// false, so "COPY" takes every grid row.
        /// </summary>
        private void CopyToClipboard(bool selectedOnly)
        {
            string rows = GetRows("\t", selectedOnly);
            if ((selectedOnly ? grid1.SelectedRows.Count : grid1.Rows.Count) == 0)
            {
                string warning = selectedOnly ? Resources.NO_ROWS_SELECTED : Resources.NO_ROWS_IN_LIST;
                MessageBox.Show(this, warning, Resources.WARNING, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            grid1.Focus();
            Clipboard.SetData(DataFormats.Text, rows);
            Clipboard.SetData(DataFormats.UnicodeText, rows);

            string message = selectedOnly
                ? Resources.ROWS_SELECTED_COPIED_TO_CLIPBOARD_MSG
                : Resources.ROWS_VISIBLE_COPIED_TO_CLIPBOARD_MSG;
            MessageBox.Show(this, message, Resources.INFORMATION, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Builds a header line from the visible columns, then one line per row. Columns are walked
        /// in collection order, so a column the user has dragged keeps its original position in the
        /// copied text. Rows are sorted by Index, which makes the order of a selection irrelevant.
        /// </summary>
        private string GetRows(string columnDelimiter, bool selectedOnly)
        {
            var sb = new StringBuilder();
            int visibleColumnCount = 0;

            foreach (DataGridViewColumn column in grid1.Columns)
            {
                if (column.Visible)
                {
                    if (visibleColumnCount > 0)
                    {
                        sb.Append(columnDelimiter);
                    }

                    sb.Append(column.HeaderText);
                    visibleColumnCount++;
                }
            }

            sb.AppendLine();

            DataGridViewRow[] rows;
            if (selectedOnly)
            {
                rows = new DataGridViewRow[grid1.SelectedRows.Count];
                grid1.SelectedRows.CopyTo(rows, 0);
            }
            else
            {
                rows = new DataGridViewRow[grid1.Rows.Count];
                for (int i = 0; i < rows.Length; i++)
                {
                    rows[i] = grid1.Rows[i];
                }
            }

            Array.Sort(rows, (x, y) => x.Index.CompareTo(y.Index));

            foreach (var row in rows)
            {
                visibleColumnCount = 0;
                foreach (DataGridViewColumn column in grid1.Columns)
                {
                    if (column.Visible)
                    {
                        if (visibleColumnCount > 0)
                        {
                            sb.Append(columnDelimiter);
                        }

                        // Prefers the displayed (formatted) value and falls back to the raw cell
                        // value when no formatted value exists.
                        object value = row.Cells[column.Name].FormattedValue ?? row.Cells[column.Name].Value;
                        // Check states become the YES or NO resource text, and the indeterminate
                        // state becomes an empty string.
                        if (value is CheckState)
                        {
                            if (CheckState.Checked.Equals(value))
                            {
                                value = Resources.YES;
                            }
                            else if (CheckState.Unchecked.Equals(value))
                            {
                                value = Resources.NO;
                            }
                            else
                            {
                                value = string.Empty;
                            }
                        }

                        // String columns are wrapped in quotes without escaping, so abc becomes
                        // "abc". Other values are appended as they are.
                        if (column.ValueType == typeof(string))
                        {
                            sb.AppendFormat("\"{0}\"", value);
                        }
                        else
                        {
                            sb.Append(value);
                        }

                        visibleColumnCount++;
                    }
                }

                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Raised when a filter is applied. The handler in ShowTrzbaRecords reloads the data for
        /// frm.Filter.
        /// </summary>
        public event EventHandler FilterApplyClick;

        private void OnFilterApplyClick()
        {
            // Copying the delegate to a local before the null check means an unsubscribe between
            // the check and the call cannot cause a null call.
            var handler = FilterApplyClick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the filter control's EIC changes. The handler in ShowTrzbaRecords reloads
        /// the jednotka and pokladna lists.
        /// </summary>
        public event EventHandler EicChanged;

        private void OnEicChanged()
        {
            var handler = EicChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the filter control's jednotka changes. The handler in ShowTrzbaRecords
        /// reloads only the pokladna list.
        /// </summary>
        public event EventHandler JednotkaChanged;

        private void OnJednotkaChanged()
        {
            var handler = JednotkaChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Edits the current filter in a TrzbaFilterFrm dialog. On OK, the dialog's filter replaces
        /// the current one, which also updates the side control, and a reload is requested.
        /// </summary>
        private void filterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (var frm = new TrzbaFilterFrm())
                {
                    frm.Filter = Filter;
                    if (DialogResult.OK == frm.ShowDialog(this))
                    {
                        Filter = frm.Filter;
                        OnFilterApplyClick();
                    }
                }
            }
            catch (Exception ex)
            {
                BaseFormTemplate<FakeGuiParams>.ShowError(this, ex);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Forwards the filter control's apply click. Any exception from the reload handler is
        /// shown here instead of escaping the event.
        /// </summary>
        private void trzbaFilterCtr1_FilterChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                OnFilterApplyClick();
            }
            catch (Exception ex)
            {
                BaseFormTemplate<FakeGuiParams>.ShowError(this, ex);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Forwards the jednotka change. Any error from the web call that refills the list is shown
        /// here.
        /// </summary>
        private void trzbaFilterCtr1_JednotkaChanged(object sender, EventArgs e)
        {
            try
            {
                OnJednotkaChanged();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Forwards the EIC change. Any error from the web calls that refill the lists is shown
        /// here.
        /// </summary>
        private void trzbaFilterCtr1_EicChanged(object sender, EventArgs e)
        {
            try
            {
                OnEicChanged();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Enables the context menu items by the same rules the record methods check: Close only
        /// for a record that is not Closed, Delete and Queue only for a record with a blank pok.
        /// All three are disabled when there is no current row.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            var selectedRecord = grid1.GetCurrentRecord<TrzbaRecord>();

            cmiClose.EnabledSpecial = selectedRecord != null && !selectedRecord.Closed;
            cmiDelete.EnabledSpecial = cmiQueue.EnabledSpecial = selectedRecord != null && string.IsNullOrWhiteSpace(selectedRecord.pok);
        }

        /// <summary>
        /// Items without a Tag, such as the separator, are ignored. The menu is closed before the
        /// command runs, so it is not left open behind a dialog or message box.
        /// </summary>
        private void ContextMenuItem_Clicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag == null)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                contextMenuStrip1.Close(ToolStripDropDownCloseReason.ItemClicked);

                DoCommand(e.ClickedItem.Tag.ToString());
            }
            catch (Exception ex)
            {
                ShowError(this, ex);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Hides the owning drop-down before the command runs, for the same reason as the context
        /// menu handler.
        /// </summary>
        private void MenuItem_Clicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag == null)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var ownerMenuItem = e.ClickedItem.OwnerItem as ToolStripMenuItem;
                if (ownerMenuItem != null)
                {
                    ownerMenuItem.HideDropDown();
                }

                DoCommand(e.ClickedItem.Tag.ToString());
            }
            catch (Exception ex)
            {
                ShowError(this, ex);
            }
            Cursor.Current = Cursors.Default;
        }

        private void ToolstripItem_Clicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag == null)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                DoCommand(e.ClickedItem.Tag.ToString());
            }
            catch (Exception ex)
            {
                ShowError(this, ex);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Only a left double click on a data cell or a row header opens the detail; clicks on
        /// column headers or empty space are ignored.
        /// </summary>
        private void grid1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var hInfo = grid1.HitTest(e.X, e.Y);
                if (hInfo.Type == DataGridViewHitTestType.Cell || hInfo.Type == DataGridViewHitTestType.RowHeader)
                {
                    DoCommand("DETAIL");
                }
            }
        }

        /// <summary>
        /// Negative celk_trzba values are drawn in red, and in pink while the row is selected.
        /// Header cells, with an index of -1, are skipped, as is an unbound grid.
        /// </summary>
        private void grid1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex > -1 && e.ColumnIndex > -1 && grid1.DataSource != null &&
                    string.Equals(grid1.Columns[e.ColumnIndex].Name, "col_celk_trzba"))
            {
                if (e.Value is decimal && (decimal)e.Value < 0m)
                {
                    e.CellStyle.ForeColor = Color.Red;
                    e.CellStyle.SelectionForeColor = Color.Pink;
                }
            }
        }

        /// <summary>
        /// Disables the three toolbar record buttons only when no current record remains;
        /// grid1_RowActivated enables them again for the next row.
        /// </summary>
        private void grid1_RowDeactivated(object sender, DataGridViewCellEventArgs e)
        {
            var selectedRecord = grid1.GetCurrentRecord<TrzbaRecord>();
            if (selectedRecord == null)
            {
                tsbDelete.EnabledSpecial = tsbQueue.EnabledSpecial = tsbClose.EnabledSpecial = false;
            }
        }

        /// <summary>
        /// Applies the same enable rules as contextMenuStrip1_Opening to the toolbar buttons for
        /// the newly current row.
        /// </summary>
        private void grid1_RowActivated(object sender, DataGridViewCellEventArgs e)
        {
            var selectedRecord = grid1.GetCurrentRecord<TrzbaRecord>();

            tsbClose.EnabledSpecial = selectedRecord != null && !selectedRecord.Closed;
            tsbDelete.EnabledSpecial = tsbQueue.EnabledSpecial = selectedRecord != null && string.IsNullOrWhiteSpace(selectedRecord.pok);
        }

        /// <summary>
        /// Throws on a null filter before anything is loaded. The initial data is loaded before the
        /// form is created, and the lookup lists are first loaded unrestricted, with null
        /// arguments.
        /// </summary>
        public static void ShowTrzbaRecords(IWin32Window dlgOwner, TrzbaFilter filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            var dataSource = Starter.LoadTrzbaRecordsCore(filter);

            using (var frm = new TrzbaRecordListFrm())
            {
                frm.SetData(dataSource, filter);
                frm.SetEicList(WebServiceHelper.Call_LoadEic());
                frm.SetAuthUserList(WebServiceHelper.Call_LoadAuthUser());
                frm.SetJednotkaList(WebServiceHelper.Call_LoadIdJednotky(null));
                frm.SetPokladnaList(WebServiceHelper.Call_LoadIdPokl(null, null));

                // The lambdas capture frm and read frm.Filter when each event fires, so they
                // always see the filter object that the side control is editing.
                EventHandler filterApplyAction = (s, e) =>
                    {
                        var newDs = Starter.LoadTrzbaRecordsCore(frm.Filter);
                        frm.SetData(newDs, frm.Filter);
                    };
                frm.FilterApplyClick += filterApplyAction;

                EventHandler eicChangedAction = (s, e) =>
                    {
                        // A change of EIC reloads the jednotka list for that EIC, then the
                        // pokladna list narrowed by both the EIC and id_jednotky.
                        frm.SetJednotkaList(WebServiceHelper.Call_LoadIdJednotky(frm.Filter.eic_popl));
                        frm.SetPokladnaList(WebServiceHelper.Call_LoadIdPokl(frm.Filter.eic_popl, frm.Filter.id_jednotky));
                    };
                frm.EicChanged += eicChangedAction;

                EventHandler jednotkaChanged = (s, e) =>
                    {
                        frm.SetPokladnaList(WebServiceHelper.Call_LoadIdPokl(frm.Filter.eic_popl, frm.Filter.id_jednotky));
                    };
                frm.JednotkaChanged += jednotkaChanged;

                // Blocks until the form closes. All reloads happen inside this call, through the
                // handlers attached above.
                frm.ShowDialog(dlgOwner);

                // The handlers are removed after the dialog returns and before the using block
                // disposes the form.
                frm.FilterApplyClick -= filterApplyAction;
                frm.EicChanged -= eicChangedAction;
                frm.JednotkaChanged -= jednotkaChanged;
            }
        }

        /// <summary>
        /// The components container owns the context menu and trzbaRecordCollection1, both created
        /// with it in InitializeComponent, so they are disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The grid is bound to trzbaRecordCollection1 with AutoGenerateColumns
        /// off, so only the listed columns appear, each mapped by DataPropertyName. Editing is
        /// programmatic only, and selection is a single full row. Each item's Tag holds the
        /// DoCommand command it runs. The right-docked panel stacks the filter control above the
        /// summary.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            grid1 = new ETrzbyGrid();
            col_GUID = new DataGridViewTextBoxColumn();
            col_closed = new DataGridViewCheckBoxColumn();
            col_eic_popl = new DataGridViewTextBoxColumn();
            col_eic_poverujiciho = new DataGridViewTextBoxColumn();
            col_povereni_vice_popl = new DataGridViewCheckBoxColumn();
            col_id_jednotky = new DataGridViewTextBoxColumn();
            col_id_pokl = new DataGridViewTextBoxColumn();
            col_porad_cis = new DataGridViewTextBoxColumn();
            col_dat_trzby = new DataGridViewTextBoxColumn();
            col_celk_trzba = new DataGridViewTextBoxColumn();
            col_urceno_cerp_zuct = new DataGridViewTextBoxColumn();
            col_cerp_zuct = new DataGridViewTextBoxColumn();
            col_overeni = new DataGridViewCheckBoxColumn();
            col_pok = new DataGridViewTextBoxColumn();
            col_created = new DataGridViewTextBoxColumn();
            col_AuthUser = new DataGridViewTextBoxColumn();
            col_ClientMachineName = new DataGridViewTextBoxColumn();
            UseTestPortal = new DataGridViewCheckBoxColumn();
            col_suspended = new DataGridViewCheckBoxColumn();
            contextMenuStrip1 = new ContextMenuStrip(components);
            cmiDetail = new ToolStripMenuItem();
            cmiClose = new SpecialToolStripMenuItem();
            cmiQueue = new SpecialToolStripMenuItem();
            cmiDelete = new SpecialToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            cmiCopy = new ToolStripMenuItem();
            cmiSettings = new ToolStripMenuItem();
            cmiExport = new ToolStripMenuItem();
            cmiPrint = new ToolStripMenuItem();
            trzbaRecordCollection1 = new TrzbaRecordCollection(components);
            pnlLeftSide = new Panel();
            trzbaRecordSumarCtr1 = new TrzbaRecordSumarCtr();
            trzbaFilterCtr1 = new TrzbaFilterCtr();
            splitter1 = new Splitter();
            toolStrip1 = new ToolStrip();
            tsbDetail = new ToolStripButton();
            tsbClose = new SpecialToolStripButton();
            tsbQueue = new SpecialToolStripButton();
            tsbDelete = new SpecialToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            tsbCopy = new ToolStripButton();
            tsbProperty = new ToolStripButton();
            tsbExport = new ToolStripButton();
            tsbPrint = new ToolStripButton();
            menuStrip1 = new MenuStrip();
            miRecord = new ToolStripMenuItem();
            miDetail = new ToolStripMenuItem();
            miClose = new ToolStripMenuItem();
            miQueue = new ToolStripMenuItem();
            miDelete = new ToolStripMenuItem();
            miTable = new ToolStripMenuItem();
            miCopy = new ToolStripMenuItem();
            miSettings = new ToolStripMenuItem();
            miExport = new ToolStripMenuItem();
            miPrint = new ToolStripMenuItem();
            ((ISupportInitialize)grid1).BeginInit();
            contextMenuStrip1.SuspendLayout();
            pnlLeftSide.SuspendLayout();
            toolStrip1.SuspendLayout();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // grid1
            // 
            grid1.AllowUserToAddRows = false;
            grid1.AllowUserToDeleteRows = false;
            grid1.AllowUserToOrderColumns = true;
            grid1.AllowUserToResizeRows = false;
            grid1.AutoGenerateColumns = false;
            grid1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid1.Columns.AddRange(new DataGridViewColumn[] {
                col_GUID,
                col_closed,
                col_eic_popl,
                col_eic_poverujiciho,
                col_povereni_vice_popl,
                col_id_jednotky,
                col_id_pokl,
                col_porad_cis,
                col_dat_trzby,
                col_celk_trzba,
                col_urceno_cerp_zuct,
                col_cerp_zuct,
                col_overeni,
                col_pok,
                col_created,
                col_AuthUser,
                col_ClientMachineName,
                UseTestPortal,
                col_suspended});
            grid1.ContextMenuStrip = contextMenuStrip1;
            grid1.DataSource = trzbaRecordCollection1;
            grid1.Dock = DockStyle.Fill;
            grid1.EditMode = DataGridViewEditMode.EditProgrammatically;
            grid1.Location = new Point(0, 63);
            grid1.MultiSelect = false;
            grid1.Name = "grid1";
            grid1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid1.Size = new Size(651, 431);
            grid1.TabIndex = 0;
            grid1.RowDeactivated += grid1_RowDeactivated;
            grid1.RowActivated += grid1_RowActivated;
            grid1.CellPainting += grid1_CellPainting;
            grid1.MouseDoubleClick += grid1_MouseDoubleClick;
            // 
            // col_GUID
            // 
            col_GUID.DataPropertyName = "GUID";
            col_GUID.HeaderText = "GUID";
            col_GUID.Name = "col_GUID";
            col_GUID.Visible = false;
            // 
            // col_closed
            // 
            col_closed.DataPropertyName = "Closed";
            col_closed.HeaderText = "Uzavřeno";
            col_closed.Name = "col_closed";
            col_closed.Width = 60;
            // 
            // col_eic_popl
            // 
            col_eic_popl.DataPropertyName = "eic_popl";
            col_eic_popl.HeaderText = "EIČ poplatníka";
            col_eic_popl.Name = "col_eic_popl";
            // 
            // col_eic_poverujiciho
            // 
            col_eic_poverujiciho.DataPropertyName = "eic_poverujiciho";
            col_eic_poverujiciho.HeaderText = "EIČ pověřujícího";
            col_eic_poverujiciho.Name = "col_eic_poverujiciho";
            col_eic_poverujiciho.Visible = false;
            // 
            // col_povereni_vice_popl
            // 
            col_povereni_vice_popl.DataPropertyName = "povereni_vice_popl";
            col_povereni_vice_popl.HeaderText = "Pověření více popl.";
            col_povereni_vice_popl.Name = "col_povereni_vice_popl";
            col_povereni_vice_popl.Visible = false;
            // 
            // col_id_jednotky
            // 
            col_id_jednotky.DataPropertyName = "id_jednotky";
            col_id_jednotky.HeaderText = "Jednotka";
            col_id_jednotky.Name = "col_id_jednotky";
            // 
            // col_id_pokl
            // 
            col_id_pokl.DataPropertyName = "id_pokl";
            col_id_pokl.HeaderText = "Pokladna";
            col_id_pokl.Name = "col_id_pokl";
            // 
            // col_porad_cis
            // 
            col_porad_cis.DataPropertyName = "porad_cis";
            col_porad_cis.HeaderText = "Pořad. číslo";
            col_porad_cis.Name = "col_porad_cis";
            // 
            // col_dat_trzby
            // 
            col_dat_trzby.DataPropertyName = "dat_trzby";
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.TopRight;
            dataGridViewCellStyle1.Format = "G";
            col_dat_trzby.DefaultCellStyle = dataGridViewCellStyle1;
            col_dat_trzby.HeaderText = "Dat. tržby";
            col_dat_trzby.Name = "col_dat_trzby";
            col_dat_trzby.Width = 120;
            // 
            // col_celk_trzba
            // 
            col_celk_trzba.DataPropertyName = "celk_trzba";
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.TopRight;
            col_celk_trzba.DefaultCellStyle = dataGridViewCellStyle2;
            col_celk_trzba.HeaderText = "Celk. tržba";
            col_celk_trzba.Name = "col_celk_trzba";
            // 
            // col_urceno_cerp_zuct
            // 
            col_urceno_cerp_zuct.DataPropertyName = "urceno_cerp_zuct";
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.TopRight;
            col_urceno_cerp_zuct.DefaultCellStyle = dataGridViewCellStyle3;
            col_urceno_cerp_zuct.HeaderText = "Určeno čerp.";
            col_urceno_cerp_zuct.Name = "col_urceno_cerp_zuct";
            // 
            // col_cerp_zuct
            // 
            col_cerp_zuct.DataPropertyName = "cerp_zuct";
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.TopRight;
            col_cerp_zuct.DefaultCellStyle = dataGridViewCellStyle4;
            col_cerp_zuct.HeaderText = "Čerp. zúčt.";
            col_cerp_zuct.Name = "col_cerp_zuct";
            // 
            // col_overeni
            // 
            col_overeni.DataPropertyName = "overeni";
            col_overeni.HeaderText = "Ověření";
            col_overeni.Name = "col_overeni";
            // 
            // col_pok
            // 
            col_pok.DataPropertyName = "pok";
            col_pok.HeaderText = "POK";
            col_pok.Name = "col_pok";
            col_pok.Width = 220;
            // 
            // col_created
            // 
            col_created.DataPropertyName = "Created";
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.TopRight;
            dataGridViewCellStyle5.Format = "G";
            col_created.DefaultCellStyle = dataGridViewCellStyle5;
            col_created.HeaderText = "Vytvořeno";
            col_created.Name = "col_created";
            col_created.Width = 120;
            // 
            // col_AuthUser
            // 
            col_AuthUser.DataPropertyName = "AuthUser";
            col_AuthUser.HeaderText = "Uživatel";
            col_AuthUser.Name = "col_AuthUser";
            // 
            // col_ClientMachineName
            // 
            col_ClientMachineName.DataPropertyName = "ClientMachineName";
            col_ClientMachineName.HeaderText = "Počítač klienta";
            col_ClientMachineName.Name = "col_ClientMachineName";
            // 
            // UseTestPortal
            // 
            UseTestPortal.DataPropertyName = "UseTestPortal";
            UseTestPortal.HeaderText = "Test. portál";
            UseTestPortal.Name = "UseTestPortal";
            UseTestPortal.Width = 60;
            // 
            // col_suspended
            // 
            col_suspended.DataPropertyName = "Suspended";
            col_suspended.HeaderText = "Pozastaveno";
            col_suspended.Name = "col_suspended";
            col_suspended.Width = 80;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                cmiDetail,
                cmiClose,
                cmiQueue,
                cmiDelete,
                toolStripMenuItem1,
                cmiCopy,
                cmiSettings,
                cmiExport,
                cmiPrint});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(172, 186);
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            contextMenuStrip1.ItemClicked += ContextMenuItem_Clicked;
            // 
            // cmiDetail
            // 
            cmiDetail.Image = Resources.Preview16x16;
            cmiDetail.Name = "cmiDetail";
            cmiDetail.Size = new Size(171, 22);
            cmiDetail.Tag = "DETAIL";
            cmiDetail.Text = "&Detail";
            cmiDetail.ToolTipText = "Zobrazí detail aktuálního záznamu";
            // 
            // cmiClose
            // 
            cmiClose.Image = Resources.Close16x16;
            cmiClose.Name = "cmiClose";
            cmiClose.Size = new Size(171, 22);
            cmiClose.Tag = "CLOSE";
            cmiClose.Text = "&Uzavřít tržbu";
            cmiClose.ToolTipText = "Vyřadit tržbu z automatického zpracování";
            // 
            // cmiQueue
            // 
            cmiQueue.Image = Resources.Send16x16;
            cmiQueue.Name = "cmiQueue";
            cmiQueue.Size = new Size(171, 22);
            cmiQueue.Tag = "QUEUE";
            cmiQueue.Text = "&Znovu odeslat";
            cmiQueue.ToolTipText = "Znovu odešle uzavřenou nebo pozastavenou tržbu";
            // 
            // cmiDelete
            // 
            cmiDelete.Image = Resources.Delete16x16;
            cmiDelete.Name = "cmiDelete";
            cmiDelete.Size = new Size(171, 22);
            cmiDelete.Tag = "DELETE";
            cmiDelete.Text = "S&mazat tržbu...";
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new Size(168, 6);
            // 
            // cmiCopy
            // 
            cmiCopy.Image = Resources.Copy16x16;
            cmiCopy.Name = "cmiCopy";
            cmiCopy.Size = new Size(171, 22);
            cmiCopy.Tag = "COPY";
            cmiCopy.Text = "&Kopírovat řádky";
            // 
            // cmiSettings
            // 
            cmiSettings.Image = Resources.Settings16x16;
            cmiSettings.Name = "cmiSettings";
            cmiSettings.Size = new Size(171, 22);
            cmiSettings.Tag = "SETTINGS";
            cmiSettings.Text = "Nastavení &sloupců";
            // 
            // cmiExport
            // 
            cmiExport.Image = Resources.SaveAs16x16;
            cmiExport.Name = "cmiExport";
            cmiExport.Size = new Size(171, 22);
            cmiExport.Tag = "EXPORT";
            cmiExport.Text = "&Export";
            // 
            // cmiPrint
            // 
            cmiPrint.Image = Resources.Print16x16;
            cmiPrint.Name = "cmiPrint";
            cmiPrint.Size = new Size(171, 22);
            cmiPrint.Tag = "PRINT";
            cmiPrint.Text = "&Tisk";
            cmiPrint.Visible = false;
            // 
            // trzbaRecordCollection1
            // 
            trzbaRecordCollection1.AllowEdit = true;
            trzbaRecordCollection1.AllowNew = true;
            trzbaRecordCollection1.AllowRemove = true;
            trzbaRecordCollection1.RaiseListChangedEvents = true;
            trzbaRecordCollection1.Sort = "dat_trzby";
            // 
            // pnlLeftSide
            // 
            pnlLeftSide.AutoScroll = true;
            pnlLeftSide.BackColor = Color.FromArgb(237, 244, 255);
            pnlLeftSide.Controls.Add(trzbaRecordSumarCtr1);
            pnlLeftSide.Controls.Add(trzbaFilterCtr1);
            pnlLeftSide.Dock = DockStyle.Right;
            pnlLeftSide.Location = new Point(656, 0);
            pnlLeftSide.Name = "pnlLeftSide";
            pnlLeftSide.Padding = new Padding(10);
            pnlLeftSide.Size = new Size(235, 494);
            pnlLeftSide.TabIndex = 1;
            // 
            // trzbaRecordSumarCtr1
            // 
            trzbaRecordSumarCtr1.BackColor = Color.FromArgb(237, 244, 255);
            trzbaRecordSumarCtr1.Dock = DockStyle.Top;
            trzbaRecordSumarCtr1.Location = new Point(10, 389);
            trzbaRecordSumarCtr1.Name = "trzbaRecordSumarCtr1";
            trzbaRecordSumarCtr1.Size = new Size(215, 97);
            trzbaRecordSumarCtr1.TabIndex = 1;
            // 
            // trzbaFilterCtr1
            // 
            trzbaFilterCtr1.BackColor = Color.Transparent;
            trzbaFilterCtr1.Dock = DockStyle.Top;
            trzbaFilterCtr1.Location = new Point(10, 10);
            trzbaFilterCtr1.Name = "trzbaFilterCtr1";
            trzbaFilterCtr1.Padding = new Padding(1);
            trzbaFilterCtr1.Size = new Size(215, 379);
            trzbaFilterCtr1.TabIndex = 0;
            // 
            // splitter1
            // 
            splitter1.Dock = DockStyle.Right;
            splitter1.Location = new Point(651, 0);
            splitter1.Name = "splitter1";
            splitter1.Size = new Size(5, 494);
            splitter1.TabIndex = 2;
            splitter1.TabStop = false;
            // 
            // toolStrip1
            // 
            toolStrip1.BackColor = Color.FromArgb(237, 244, 255);
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.ImageScalingSize = new Size(32, 32);
            toolStrip1.Items.AddRange(new ToolStripItem[] {
                tsbDetail,
                tsbClose,
                tsbQueue,
                tsbDelete,
                toolStripSeparator1,
                tsbCopy,
                tsbProperty,
                tsbExport,
                tsbPrint});
            toolStrip1.Location = new Point(0, 24);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(651, 39);
            toolStrip1.TabIndex = 3;
            toolStrip1.Text = "toolStrip1";
            toolStrip1.ItemClicked += ToolstripItem_Clicked;
            // 
            // tsbDetail
            // 
            tsbDetail.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbDetail.Image = Resources.Preview32x32;
            tsbDetail.ImageTransparentColor = Color.Magenta;
            tsbDetail.Name = "tsbDetail";
            tsbDetail.Size = new Size(36, 36);
            tsbDetail.Tag = "DETAIL";
            tsbDetail.Text = "&Detail";
            // 
            // tsbClose
            // 
            tsbClose.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbClose.Image = Resources.Close32x32;
            tsbClose.ImageTransparentColor = Color.Magenta;
            tsbClose.Name = "tsbClose";
            tsbClose.Size = new Size(36, 36);
            tsbClose.Tag = "CLOSE";
            tsbClose.Text = "&Uzavřít tržbu";
            tsbClose.ToolTipText = "Vyřadit tržbu z automatického zpracování";
            // 
            // tsbQueue
            // 
            tsbQueue.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbQueue.Image = Resources.Send32x32;
            tsbQueue.ImageTransparentColor = Color.Magenta;
            tsbQueue.Name = "tsbQueue";
            tsbQueue.Size = new Size(36, 36);
            tsbQueue.Tag = "QUEUE";
            tsbQueue.Text = "&Znovu odeslat";
            tsbQueue.ToolTipText = "Znovu odeslat uzavřenou nebo pozastavenou tržbu";
            // 
            // tsbDelete
            // 
            tsbDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbDelete.Image = Resources.Delete32x32;
            tsbDelete.ImageTransparentColor = Color.Magenta;
            tsbDelete.Name = "tsbDelete";
            tsbDelete.Size = new Size(36, 36);
            tsbDelete.Tag = "DELETE";
            tsbDelete.Text = "S&mazat tržbu...";
            tsbDelete.ToolTipText = "Vymazat tržbu z databáze...";
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 39);
            // 
            // tsbCopy
            // 
            tsbCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbCopy.Image = Resources.Copy32x32;
            tsbCopy.ImageTransparentColor = Color.Magenta;
            tsbCopy.Name = "tsbCopy";
            tsbCopy.Size = new Size(36, 36);
            tsbCopy.Tag = "COPY";
            tsbCopy.Text = "&Kopírovat řádky";
            // 
            // tsbProperty
            // 
            tsbProperty.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbProperty.Image = Resources.Settings32x32;
            tsbProperty.ImageTransparentColor = Color.Magenta;
            tsbProperty.Name = "tsbProperty";
            tsbProperty.Size = new Size(36, 36);
            tsbProperty.Tag = "SETTINGS";
            tsbProperty.Text = "Nastavení &sloupců";
            // 
            // tsbExport
            // 
            tsbExport.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbExport.Image = Resources.SaveAs32x32;
            tsbExport.ImageTransparentColor = Color.Magenta;
            tsbExport.Name = "tsbExport";
            tsbExport.Size = new Size(36, 36);
            tsbExport.Tag = "EXPORT";
            tsbExport.Text = "&Export...";
            // 
            // tsbPrint
            // 
            tsbPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbPrint.Image = Resources.Print32x32;
            tsbPrint.ImageTransparentColor = Color.Magenta;
            tsbPrint.Name = "tsbPrint";
            tsbPrint.Size = new Size(36, 36);
            tsbPrint.Tag = "PRINT";
            tsbPrint.Text = "&Tisk";
            tsbPrint.Visible = false;
            // 
            // menuStrip1
            // 
            menuStrip1.BackColor = Color.FromArgb(237, 244, 255);
            menuStrip1.Items.AddRange(new ToolStripItem[] {
                miRecord,
                miTable});
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(651, 24);
            menuStrip1.TabIndex = 4;
            menuStrip1.Text = "menuStrip1";
            // 
            // miRecord
            // 
            miRecord.DropDownItems.AddRange(new ToolStripItem[] {
                miDetail,
                miClose,
                miQueue,
                miDelete});
            miRecord.Name = "miRecord";
            miRecord.Size = new Size(60, 20);
            miRecord.Text = "&Záznam";
            miRecord.DropDownItemClicked += MenuItem_Clicked;
            // 
            // miDetail
            // 
            miDetail.Image = Resources.Preview16x16;
            miDetail.Name = "miDetail";
            miDetail.Size = new Size(157, 22);
            miDetail.Tag = "DETAIL";
            miDetail.Text = "&Detail";
            // 
            // miClose
            // 
            miClose.Image = Resources.Close16x16;
            miClose.Name = "miClose";
            miClose.Size = new Size(157, 22);
            miClose.Tag = "CLOSE";
            miClose.Text = "&Uzavřít tržbu";
            // 
            // miQueue
            // 
            miQueue.Image = Resources.Send16x16;
            miQueue.Name = "miQueue";
            miQueue.Size = new Size(157, 22);
            miQueue.Tag = "QUEUE";
            miQueue.Text = "&Znovu odeslat";
            miQueue.ToolTipText = "Znovu odešle uzavřenou nebo pozastavenou tržbu";
            // 
            // miDelete
            // 
            miDelete.Image = Resources.Delete16x16;
            miDelete.Name = "miDelete";
            miDelete.Size = new Size(157, 22);
            miDelete.Tag = "DELETE";
            miDelete.Text = "S&mazat tržbu...";
            // 
            // miTable
            // 
            miTable.DropDownItems.AddRange(new ToolStripItem[] {
                miCopy,
                miSettings,
                miExport,
                miPrint});
            miTable.Name = "miTable";
            miTable.Size = new Size(61, 20);
            miTable.Text = "&Tabulka";
            miTable.DropDownItemClicked += MenuItem_Clicked;
            // 
            // miCopy
            // 
            miCopy.Image = Resources.Copy16x16;
            miCopy.Name = "miCopy";
            miCopy.Size = new Size(171, 22);
            miCopy.Tag = "COPY";
            miCopy.Text = "&Kopírovat řádky";
            // 
            // miSettings
            // 
            miSettings.Image = Resources.Settings16x16;
            miSettings.Name = "miSettings";
            miSettings.Size = new Size(171, 22);
            miSettings.Tag = "SETTINGS";
            miSettings.Text = "Nastavení &sloupců";
            // 
            // miExport
            // 
            miExport.Image = Resources.SaveAs16x16;
            miExport.Name = "miExport";
            miExport.Size = new Size(171, 22);
            miExport.Tag = "EXPORT";
            miExport.Text = "&Export...";
            // 
            // miPrint
            // 
            miPrint.Image = Resources.Print16x16;
            miPrint.Name = "miPrint";
            miPrint.Size = new Size(171, 22);
            miPrint.Tag = "PRINT";
            miPrint.Text = "&Tisk";
            miPrint.Visible = false;
            // 
            // TrzbaRecordListFrm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(891, 494);
            Controls.Add(grid1);
            Controls.Add(toolStrip1);
            Controls.Add(menuStrip1);
            Controls.Add(splitter1);
            Controls.Add(pnlLeftSide);
            MainMenuStrip = menuStrip1;
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(650, 612);
            Name = "TrzbaRecordListFrm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Seznam tržeb";
            ((ISupportInitialize)grid1).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            pnlLeftSide.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
