/*
 * A user control that lists submissions loaded from the server in a read-only grid, shows a
 * summary of the selected one, and offers actions on it: block, send, print or reprint, show
 * detail, and BIS export or import. Setting XmlUser configures the BIS buttons and starts the
 * periodic ČSSZ status check. OnLoad hides the grid behind a loading screen, and the first
 * Activated call loads, sorts and enables it. LoadData checks the server, refills dsNeschopenka
 * through LoadDataFronta and reads the pending and blocked counts. Row selection flows through
 * OnRowEnter to LoadRow, which sets rowData; rowData enables the buttons, and every action reads
 * it. TokenSource and FormIsClosing stop loops and UI updates once the form is closing.
 */
using valvivex.eNeschopenka;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Components;
using valvivex.eNeschopenka.UI.Forms.NeschopenkaDetail;
using valvivex.eneschopenka.UI.Tools.UI.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Task1 = System.Threading.Tasks.Task;

#pragma warning disable CA1416, IDE0090, IDE0057, CA1502, CA1507

namespace valvivex.eNeschopenka.UI.Forms
{
    [ComVisible(false)]
    [Guid("DFB027B5-8C7D-4938-AF4D-47D49C1CF27E")]
    public partial class CtnSeznam : UserControl
    {
        /// <summary>
        /// XML s parametry pro práci aplikace
        /// </summary>
        public string XmlUser
        {
            get { return _xmlUser; }
            // The value is stored before it is parsed, so XmlUser keeps even a string that then
            // fails to parse; LoadXml throws on malformed XML.
            set
            {
                {
                    _xmlUser = value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        var xUser = new XmlDocument();
                        xUser.LoadXml(value);

                        // A ServerID element anywhere below the root with the text "2" or "-2"
                        // switches the control into BIS mode. A missing element yields null, which
                        // matches neither value.
                        var isBIS = xUser.SelectSingleNode(".//*/ServerID")?.InnerText == "2" ||
                            xUser.SelectSingleNode(".//*/ServerID")?.InnerText == "-2";

                        btn_BisExport.Visible = isBIS;
                        btn_BisImport.Visible = isBIS;
                        // Rows 6 and 7 of layoutFilter hold the export and import buttons, so a
                        // zero height collapses them when not in BIS mode.
                        layoutFilter.RowStyles[6].Height = isBIS ? 32 : 0;
                        layoutFilter.RowStyles[7].Height = isBIS ? 32 : 0;

                        btnVypnoutOfflineMod.Visible = !isBIS;


                        // In BIS mode the two extra button rows need room, so a parent shorter
                        // than 670 px is raised to 710 px and cannot shrink below that.
                        if (isBIS && Parent != null && (Parent.Height < 670))
                        {
                            Parent.MinimumSize = new Size(Parent.Width, 710);
                            Parent.Height = 710;
                        }

                        xUser.RemoveAll();
                    }

                    // The ČSSZ status poll runs only outside BIS mode. The first check happens
                    // right away, and then every timer tick repeats it.
                    if (!string.IsNullOrEmpty(value) && ComStarter.Core.BIS == false)
                    {
                        timeGetStatusCssz.Enabled = true;
                        GetCsszStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Empty until the host sets XmlUser; the BIS checks, status checks and send actions all
        /// read it.
        /// </summary>
        private string _xmlUser = "";

        private ToolTip _toolTipNeodeslanych;

        /// <summary>
        /// Kept in sync with pnlFiltr.userId by the UserId setter.
        /// </summary>
        private int _userId;
        private bool _loadData;
        /// <summary>
        /// Backing field of rowData; it holds the record of the row the user has entered, or null.
        /// </summary>
        private SeznamGridRecord _rowData;

        /// <summary>
        /// Index of the last entered grid row; -1 means none. OnRowEnter uses it to skip repeated
        /// events for the same row.
        /// </summary>
        private int selectRow = -1;
        public string Uri { get; set; } = "";
        private bool isSorting { get; set; }

     
        /// <summary>
        /// The value is forwarded to the filter panel, which uses it when it loads data.
        /// </summary>
        public int UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                if (pnlFiltr != null)
                {
                    pnlFiltr.userId = value;
                }
            }
        }

        /// <summary>
        /// True until the first Activated call has loaded and sorted the grid. Until then Filtr
        /// only sets the filter, and LoadData skips sorting and enabling.
        /// </summary>
        private bool firstLoading { get; set; } = true;

        /// <summary>
        /// Set to true only when at least one record reached the grid. Every assignment clears
        /// rowData, and false also forgets the selected row index, so a reload always starts with
        /// no selection.
        /// </summary>
        private bool loadData
        {
            get { return _loadData; }
            set
            {
                _loadData = value;
                if (value == false)
                {
                    selectRow = -1;
                }

                rowData = null;
            }
        }

        /// <summary>
        /// Set by FormClosing; SetEnabled, LoadData, LoadDataFronta and LoadRow check it and stop
        /// touching the UI.
        /// </summary>
        public bool FormIsClosing { get; private set; }

        /// <summary>
        /// Shared by the load chains, the status task and the send transaction, so a single
        /// cancellation stops all of them.
        /// </summary>
        public CancellationTokenSource TokenSource { get; private set; } = new CancellationTokenSource();


        /// <summary>
        /// Every assignment updates the buttons. Detail needs a record; block is allowed for StavID
        /// X, F or S; send only for F or S. For example, a record with StavID "S" enables all
        /// three, while "X" enables detail and block only.
        /// </summary>
        private SeznamGridRecord rowData
        {
            get { return _rowData; }
            set
            {
                _rowData = value;
                btnDetail.Enabled = value != null;
                btnZablokovat.Enabled = new[] { "X", "F", "S" }.Contains(value?.StavID);
                btnOdeslat.Enabled = new[] { "F", "S" }.Contains(value?.StavID);
            }
        }

        /// <summary>
        /// Sort state reapplied after each reload. It starts as DatumPodani descending and is
        /// updated from OnSorted_gridFronta when the user sorts.
        /// </summary>
        private SortOrder sortColumnOrderGrid { get; set; } = SortOrder.Descending;
        private string sortColumnNameGrid { get; set; } = "DatumPodani";
        /// <summary>
        /// Set in OnLoad to the DatumPodani column; LoadData sorts only when this is not null.
        /// </summary>
        private DataGridViewTextBoxColumn sortTextBoxColumn { get; set; }

        /// <summary>
        /// Shows or hides the ProtokolID column; Activated hides it after the first load.
        /// </summary>
        public bool ShowRecNumber
        {
            get { return gridFronta.Columns[protokolIDDataGridViewTextBoxColumn.Index].Visible; }
            set
            {
                gridFronta.Columns[protokolIDDataGridViewTextBoxColumn.Index].Visible = value;
            }
        }

        public CtnSeznam()
        {
            InitializeComponent();
            pnlLoadInfo.Dock = DockStyle.Fill;
            // The label template has two slots. When the server version is known (greater than 0)
            // both are filled; otherwise the text is replaced by the client version alone.
            lblAboutDll.Text = ComStarter.Core.CurrentWarVersion > 0 ? string.Format(lblAboutDll.Text, ComStarter.Core.ThisVersion, ComStarter.Core.CurrentWarVersionFull) : string.Format("Klient: {0}", ComStarter.Core.ThisVersion);
        }

        /// <summary>
        /// Disposes the current record and the lazily created tooltip, then drops the token source
        /// reference before the base disposal runs.
        /// </summary>
        public void Dispose()
        {
            _rowData?.Dispose();
            rowData = null;
            _toolTipNeodeslanych?.Dispose();
            _toolTipNeodeslanych = null;
            TokenSource = null;
            base.Dispose();
        }

        /// <summary>
        /// The selected record is disposed as soon as the window handle goes away, before the
        /// control itself is disposed.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            _rowData?.Dispose();
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Win32 call used by the background status task to bring the process main window back to
        /// the front.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Applies a filter supplied from outside. Before the first activation it only presets the
        /// panel, because Activated will load the data anyway.
        /// </summary>
        public void Filtr(XmlDocument filtr)
        {
            pnlFiltr?.NastavFiltr(filtr);
            if (!firstLoading)
            {
                LoadData(true);
            }
        }

        /// <summary>
        /// Zamezí provádění akcí a zobrazí informační obrazovku
        /// </summary>
        private void SetEnabled(bool isEnabled)
        {
            // Once closing has started the controls may already be gone, so nothing is toggled.
            if (FormIsClosing)
            {
                return;
            }

            pnlLoadInfo.Visible = !isEnabled;
            gridFronta.Visible = isEnabled;
            btnLoad.Enabled = isEnabled;
            btnPrint.Enabled = isEnabled;
            btnClose.Enabled = isEnabled;
            lblGridCount.Visible = isEnabled;

            // When enabling, the selection-dependent buttons are not set here; LoadRow sets them
            // from the selected row. When disabling, they are all switched off.
            if (isEnabled)
            {
                LoadRow(gridFronta, selectRow);
            }
            else
            {
                btnDetail.Enabled = isEnabled;
                btnZablokovat.Enabled = isEnabled;
                btnOdeslat.Enabled = isEnabled;
                btnVypnoutOfflineMod.Enabled = isEnabled;
                lblGridCount.Visible = isEnabled;
            }
            pnlFiltr.SetEnabled(isEnabled);
            // Pumps messages so the loading screen or the grid repaints before the long
            // synchronous work that usually follows.
            Application.DoEvents();
        }

        /// <summary>
        /// Reloads the list and then moves the current cell to the row whose ProtokolID equals
        /// idpodani, so an action on a record leaves it selected. If no row matches, the current
        /// cell stays where the reload left it.
        /// </summary>
        private void LoadData(int idpodani, bool enabled = true)
        {
            LoadData(enabled);
            try
            {
                for (var i = 0; i < gridFronta.RowCount; i++)
                {
                    // The loop stops when cancellation is requested or when the reload put no rows
                    // in the grid (loadData false).
                    var token = TokenSource.Token;
                    if (token.IsCancellationRequested || !loadData)
                    {
                        break;
                    }

                    DataGridViewRow row = gridFronta.Rows[i];
                    var record = row?.DataBoundItem as SeznamGridRecord;
                    if (record != null && record.ProtokolID == idpodani)
                    {
                        // Column 5 (birth number) is used because it is never hidden, while
                        // columns 0, 2 and 4 can be, and a hidden cell cannot become the current
                        // cell.
                        gridFronta.CurrentCell = row.Cells[5];
                    }
                    gridFronta.Focus();
                }
            }
            catch (Exception ex) when (ComStarter.AutoShowExceptions)
            {
                throw CsszException.FailException(ex, CsszErrors.AppErrorIndexOfOut, ex.Message, new StackTrace(true), null, this);
            }
            catch (Exception) when (!ComStarter.AutoShowExceptions)
            {
                Logger.Exception(new Exception("Chyba při výběru řádku podle ID podání."));
                throw;
            }
            gridFronta.Refresh();
            // Shows the 1-based position. For example, a current row with index 4 in 20 rows gives
            // "5 / 20"; with no current row -1 + 1 gives "0 / 20".
            lblGridCount.Text = $"{(gridFronta.CurrentRow?.Index ?? -1) + 1} / {gridFronta.RowCount}";
        }

        public void Activated(object sender, ref EventArgs e)
        {
            var time = Logger.Method();
            // Only the first activation loads; later activations just log. The grid stays hidden
            // from OnLoad until SetEnabled(true) here.
            if (firstLoading)
            {
                Application.DoEvents();
                LoadData(true);
                firstLoading = false;
                time = DateTime.Now;
                // Applies the default sort, DatumPodani descending using the column set in OnLoad,
                // that LoadData skipped while firstLoading was true.
                gridFronta.Sort(sortColumnNameGrid, sortColumnOrderGrid, sortTextBoxColumn);

                firstLoading = false;
                isSorting = false;
                SetEnabled(true);
                ShowRecNumber = false;
            }

            Logger.Result(time);
        }

        /// <summary>
        /// Only sets the flag; the loading and row code checks it and stops.
        /// </summary>
        public void FormClosing(object sender, ref FormClosingEventArgs e)
        {
            FormIsClosing = true;
        }

        /// <summary>
        /// Načte všechny neschopenky a načte zobrazení do gridu
        /// </summary>
        private void LoadData(bool enabled = true)
        {
            // Flow: clear selection, make sure the server answers, refill the grid source, read
            // the pending and blocked counts, then reapply the sort and enable the UI unless this
            // is the first load or closing has started.
            Logger.Method();
            Cursor.Current = Cursors.WaitCursor;
            int pocetNeodeslanych = 0;
            int pocetBlokovanych = 0;

            // Clearing loadData here also clears rowData, so the buttons are disabled while the
            // list is rebuilt.
            loadData = false;
            using (var ws = new WsServices())
            {
                try
                {
                    // Any status other than 200 OK aborts the whole load with a 404 CsszException
                    // before the list is touched.
                    ws.PosledniOdeslani(Uri);
                    if (ws.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        if (!isSorting)
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        throw new CsszException(404, "VALVIVEX Server je momentálně nedostupný.");
                    }
                }
                catch (Exception ex) when (ComStarter.AutoShowExceptions)
                {
                    throw CsszException.FailException(ex, CsszErrors.AppErrorIndexOfOut, ex.Message, null, null, this);
                }
                catch (Exception ex) when (!ComStarter.AutoShowExceptions)
                {
                    Logger.Exception(ex);
                    throw;
                }

                // Each step runs only if the token has not been cancelled; a cancelled token runs
                // the empty branch instead, leaving the list or the counts unchanged.
                CancellationTokenChain.Canceled(TokenSource.Token, () => { })
                    .Otherwise(() => LoadDataFronta(dsNeschopenka));

                CancellationTokenChain.Canceled(TokenSource.Token, () => { })
                    .Otherwise(() => pocetNeodeslanych = ws.PocetNeodeslanych(Uri));

                CancellationTokenChain.Canceled(TokenSource.Token, () => { })
                    .Otherwise(() => pocetBlokovanych = ws.PocetZablokovanych(Uri));
            }

            if (FormIsClosing)
            {
                return;
            }
            // On the first load Activated sorts and enables the grid itself after this method
            // returns.
            if (!firstLoading)
            {
                if (sortTextBoxColumn != null)
                {
                    gridFronta.Sort(sortColumnNameGrid, sortColumnOrderGrid, sortTextBoxColumn);
                }

                // LoadData(int, false) passes false here so the caller can choose when to enable
                // the UI again.
                if (enabled)
                    SetEnabled(true);
            }

            CancellationTokenChain.Canceled(TokenSource.Token, () => { });
            // If a count step was skipped by cancellation, its value stays 0.
            ZobrazPoctyNeodeslanych(pocetNeodeslanych, pocetBlokovanych);
            Logger.Result();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Shows the pending and blocked counts as "pending / blocked" on the label and in a
        /// balloon tooltip; the label is hidden until the first call.
        /// </summary>
        private void ZobrazPoctyNeodeslanych(int pocetNeodeslanych, int pocetBlokovanych)
        {
            lblNeodeslanych.Text = $"Počet neodeslaných podání {pocetNeodeslanych} / {pocetBlokovanych}";
            // The tooltip is created once and reused; Dispose releases it.
            var toolTip = _toolTipNeodeslanych ??= new ToolTip
            {
                ToolTipIcon = ToolTipIcon.Info,
                IsBalloon = true,
                ShowAlways = true,
                ToolTipTitle = "Přehled neodeslaných podání."
            };

            toolTip.SetToolTip(lblNeodeslanych, $"Počet neodeslaných podání {pocetNeodeslanych}" + Environment.NewLine +
                $"Počet automaticky zablokovaných podání {pocetBlokovanych}");
            lblNeodeslanych.Visible = true;
        }

        /// <summary>
        /// Načte všechny neschopenky a vypíše je do gridu
        /// </summary>
        private void LoadDataFronta(BindingList<ISeznamGridRecord> lstRecord)
        {
            // Fills the grid's binding list from the filter panel's query, showing progress and
            // keeping the UI responsive while rows are added.
            if (FormIsClosing)
            {
                return;
            }
            var start = DateTime.Now;
            Logger.Params(new LoggerParams("LoadData.ParseData.Start", $"{start:HH:mm:ss.fffffff}"));

            loadData = false;
            // The list is cleared first, so an empty Uri or an empty result leaves the grid empty.
            lstRecord.Clear();
            if (Uri != "")
            {
                // The filter panel builds and runs the query for the server address; the result is
                // disposed when the block ends.
                using var seznam = pnlFiltr.NactiData(Uri);
                var time = DateTime.Now;
                if (seznam != null && (seznam.Count() > 0))
                {
                    try
                    {
                        pbLoad.Visible = true;
                        // Maximum is count + 1 so the bar never reaches full while rows are still
                        // added; for 3 records the value goes 1, 2, 3 out of 4.
                        pbLoad.Maximum = seznam.Count() + 1;
                        pbLoad.Value = 0;
                        for (var i = 0; i < seznam.Count(); i++)
                        {
                            // With the status filter "N" only records whose Stav is X, F or S are
                            // kept; any other filter value keeps every record.
                            if (pnlFiltr.StavPodani != "N" || new[] { "X", "F", "S" }.Contains(seznam.Protokoly.Protokoly[i].Stav))
                            {
                                lstRecord.Add(new SeznamGridRecord(seznam.Protokoly.Protokoly[i]));
                                loadData = true;
                                pbLoad.Value = i + 1;
                                if (FormIsClosing)
                                {
                                    break;
                                }

                                // Lets the grid and the progress bar repaint after each added row.
                                Application.DoEvents();

                            }
                        }
                        pbLoad.Visible = false;
                        pbLoad.Value = 0;
                    }
                    catch
                    {
                        InformationMessageBox.ShowModal(this, "Chyba při čtení dat", "Varování");
                    }

                    // With exactly one record no RowEnter may follow, so the row is loaded here to
                    // fill the summary and the buttons.
                    if (seznam.Count() == 1)
                    {
                        loadData = true;
                        LoadRow(gridFronta, 0);
                    }
                    ctnFrontaSummary.Visible = true;
                }
                else
                {
                    // An empty or null result only informs the user; loadData stays false.
                    InformationMessageBox.ShowModal(this, "Podmínkám omezení nevyhovuje žádný záznam.", "Upozornění");
                }

                Logger.Result(time);
            }
            Logger.Result(start);
        }

        private void OnLoad_CtnSeznam(object sender, EventArgs e)
        {
            // Clears the placeholder text from the designer so nothing shows until the first
            // status check.
            if (lblCsszInfo.Text == "Stav ČSSZ")
            {
                lblCsszInfo.Text = "";
            }

            // The offline button is enabled only when the core currently reports ČSSZ offline
            // mode.
            btnVypnoutOfflineMod.Enabled = ComStarter.Core.CsszOffline;

            lblCsszInfo.Visible = ComStarter.Core.BIS != true;

            RefreshQueueInfo();

            using (var ws = new WsServices())
            {
                // The Činnost column is shown only when the server version reported by WarVersion
                // is greater than 1.
                gridFronta.Columns[cinnostDataGridViewTextBoxColumn.Index].Visible = ws.WarVersion(Uri, out string message) > 1;
            }
            sortTextBoxColumn = datumPodaniDataGridViewTextBoxColumn;
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            isSorting = true;
            // Leaves the loading screen up and the buttons disabled until the first Activated call
            // loads the data.
            SetEnabled(false);
        }

        private void OnRowEnter_gridFronta(object sender, DataGridViewCellEventArgs e)
        {
            // Repeated events for the already entered row are ignored, so the detail is not
            // fetched again.
            if (e.RowIndex != selectRow)
            {
                selectRow = e.RowIndex;
                LoadRow(sender, selectRow);
            }
        }

        /// <summary>
        /// Zajišťuje zobrazení detailu, číslo záznamu...
        /// a aktivování tlačítek, když se do řádku jen vkusne
        /// </summary>
        private void LoadRow(object sender, int RowCount)
        {
            // Indexes outside the grid, including the -1 of "no selection", are ignored, and
            // rowData keeps its value.
            if (RowCount < 0 || RowCount >= ((DataGridView)sender).Rows.Count)
            {
                return;
            }
            if (FormIsClosing)
            {
                return;
            }

            try
            {
                // A row is accepted only after a load that added records and only when it is bound
                // to a record; otherwise the selection is cleared and the counter shows "0 / 0".
                if (loadData && ((DataGridView)sender).RowCount > 0 && ((DataGridView)sender).Rows[RowCount].DataBoundItem != null)
                {
                    lblGridCount.Text = $"{((DataGridView)sender).Rows[RowCount].Index + 1} / {gridFronta.RowCount}";
                    rowData = (SeznamGridRecord)((DataGridView)sender).Rows[RowCount].DataBoundItem;
                    btnZablokovat.Enabled = rowData.StavID == "F" || rowData.StavID == "X" || rowData.StavID == "S";
                    btnOdeslat.Enabled = rowData.StavID == "F" || rowData.StavID == "S";

                    // Tag drives OnClick_btnPrint: "1" (StavID P) reprints the selected protocol,
                    // "0" prints all pending ones.
                    if (rowData.StavID == "P")
                    {
                        btnPrint.Tag = "1";
                        btnPrint.Text = "Vytisknout znovu";
                    }
                    else
                    {
                        btnPrint.Tag = "0";
                        btnPrint.Text = "Vytisknout neodeslané";
                    }
                    // The detail JSON is fetched from the server only the first time a row is
                    // entered and is then cached on the record; setting it back to null forces a
                    // new fetch.
                    if (rowData.DetailJson == null)
                    {
                        using (var ws = new WsServices())
                        {
                            var podani = new JObject();
                            podani = ws.DejPodani(rowData.ProtokolID, true, false);
                            rowData.DetailJson = podani;
                        }
                    }

                    ctnFrontaSummary.ReadFromJson(rowData);
                }
                else
                {
                    rowData = null;
                    lblGridCount.Text = $"{0} / {0}";
                }
            }
            catch (Exception ex)
            {
                // Every failure while loading a row is rethrown as CsszException 10013 with the
                // original as the inner cause.
                throw new CsszException(ex, 10013);
            }
        }

        private void OnClick_btnClose(object sender, EventArgs e)
        {
            ParentForm.Close();
        }

        /// <summary>
        /// Asks for confirmation, marks the selected submission as blocked on the server, then
        /// reloads and reselects it. The wait cursor is reset even when the call fails.
        /// </summary>
        private void OnClick_btnZablokovat(object sender, EventArgs e)
        {
            if (rowData != null)
            {
                if (MessageBox.Show("Chcete vybrané podání označit jako blokované?", "Dotaz", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Cursor.Current = Cursors.WaitCursor;

                    try
                    {
                        using (var ws = new WsServices())
                        {
                            ws.ZablokujPodani(Uri, rowData.ProtokolID);
                            // Reloading refreshes the StavID and the counts, so the button states
                            // follow the new state.
                            LoadData(rowData.ProtokolID);
                        }
                    }
                    catch (CsszException) { throw; }
                    catch (Exception ex) when (ComStarter.AutoShowExceptions)
                    {
                        throw CsszException.FailException(ex, 0, ex.Message, new StackTrace(false), null, null, null);
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a full reload with the current filter behind the loading screen. The grid is shown
        /// again in finally, even if the load throws.
        /// </summary>
        private void OnClick_btnLoad(object sender, EventArgs e)
        {
            ctnFrontaSummary.Visible = false;
            gridFronta.Visible = false;
            pnlLoadInfo.Visible = true;
            SetEnabled(false);
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            try
            {
                LoadData();
            }
            finally
            {
                pnlLoadInfo.Visible = false;
                gridFronta.Visible = true;
                lblGridCount.Text = gridFronta.CurrentRow != null
                    ? $"{gridFronta.CurrentRow.Index} / {gridFronta.RowCount}"
                    : $"{0} / {gridFronta.RowCount}";
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens the modal detail form for rowData. An empty grid does nothing, and an
        /// out-of-memory failure is logged together with the memory usage instead of being
        /// rethrown.
        /// </summary>
        private void OnClick_btnDetail(object sender, EventArgs e)
        {
            if (gridFronta.RowCount == 0)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using var frm = new DetailFrm();
                frm.LoadData(rowData);
                Cursor.Current = Cursors.Default;
                frm.ShowDialog();
            }
            catch (OutOfMemoryException ex)
            {
                Logger.InfoAndTrace("valvivex.eNeschopenka.OutOfMemoryException",
                    new LoggerParams("Memory log", Logger.UsedMemory()));

                Logger.Exception(new Exception("valvivex.eNeschopenka.OutOfMemoryException",
                        new Exception(Logger.UsedMemory())));

                Logger.Exception(ex, true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void OnSorted_gridFronta(object sender, EventArgs e)
        {
            // Remembers the user's sort column and order so LoadData can reapply them after a
            // reload, then refreshes the summary for the selected row index.
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            if (gridFronta.SortedColumn != null)
            {
                sortColumnNameGrid = gridFronta.SortedColumn.Name;
                sortColumnOrderGrid = gridFronta.SortOrder;
            }
            LoadRow(sender, selectRow);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Clears both offline flags in the core and disables the button until a new load enables
        /// it again.
        /// </summary>
        private void OnClick_btnVypnoutOfflineMod(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ComStarter.Core.CsszOffline = false;
                ComStarter.Core.ValvivexOffline = false;
                btnVypnoutOfflineMod.Enabled = false;
            }
            catch (Exception exception)
            {
                Cursor.Current = Cursors.Default;
                throw CsszException.FailException(exception, 11009, exception.Message, new StackTrace(false), null, null, null);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void OnClick_btnPrint(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // The Tag is set in LoadRow from the selected row's StavID.
            if (btnPrint.Tag.ToString() == "0")
            {
                PrintAll();
            }
            else
            {
                PrintAgain();
            }
            Cursor.Current = Cursors.Default;
        }

        private void OnCellMouseDoubleClick_gridFronta(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A double click anywhere in the grid behaves like the detail button.
            OnClick_btnDetail(this, new EventArgs());
        }

        private void OnDoubleClick_lblFrontaInfo(object sender, EventArgs e)
        {
            // Red means RefreshQueueInfo found the queue not running, so only then is the user
            // offered to start it in the background.
            if (lblFrontaInfo.ForeColor == Color.Red)
            {
                var result = MessageBox.Show("Opravdu chcete spustit odesílání podání na pozadí?", "Dotaz",
                    MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ComStarter.Inner.VALVIVEX.StartQueueStr(5, XmlUser);
                    lblFrontaInfo.Text = "Fronta je spuštěna.";
                    lblFrontaInfo.ForeColor = Color.Green;
                    // Waits two seconds so the queue can complete a loop before its last run time
                    // is shown.
                    System.Threading.Thread.Sleep(2000);
                    var time = ComStarter.Core.QueueLastLoop;
                    lblFrontaInfo.Text += $" Naposled odesláno v {ComStarter.Core.QueueLastLoop}.";
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        private void OnDataSourceChanged_gridFronta(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
        }

        /// <summary>
        /// The first tick raises the interval from 30 s to 60 s, so later checks run every minute.
        /// </summary>
        private void TimeGetCsszStatus(object sender, EventArgs e)
        {
            GetCsszStatus();

            if (timeGetStatusCssz.Interval == 30000)
            {
                timeGetStatusCssz.Interval = 60000;
            }
        }

        /// <summary>
        /// Lets the user print replacement protocols for pending submissions, grouped by the ICPE
        /// values found in the grid, then reloads the list and the counts. It returns early when
        /// the server reports no pending submissions.
        /// </summary>
        private void PrintAll()
        {
            using (var ws = new WsServices())
            {
                if (ws.PocetNeodeslanych(Uri) == 0)
                {
                    InformationMessageBox.ShowModal(this, "Ve frontě nejsou žádná podání čekající na odeslání.", "Upozornění");
                    return;
                }
                try
                {
                    using var form = new ZduvodneniTiskuForm { Uri = Uri, SelectIcpe = -1 };
                    var selectedIndex = 0;
                    SeznamGridRecord record = null;
                    var nIco = "";
                    // Only rows with StavID F or S contribute; each Icpe value is appended
                    // followed by a space.
                    for (var i = 0; i < gridFronta.RowCount; i++)
                    {
                        record = (SeznamGridRecord)gridFronta.Rows[i].DataBoundItem;
                        if (record.StavID == "F" || record.StavID == "S")
                        {
                            nIco += $"{record.Icpe} ";
                        }
                    }

                    // For example "111 222 111 " splits into "111", "222", "111" and "", and the
                    // set keeps "111", "222" and "" in that order; the empty entry is skipped
                    // below.
                    var unikatni = nIco.Split(' ');
                    HashSet<string> set;
                    set = new HashSet<string>(unikatni);
                    var currentIndex = 0;
                    foreach (var s in set)
                    {
                        if (s != "")
                        {
                            currentIndex = form.AddIcpe(s);
                            // The ICPE typed in the filter panel, if present among them, is
                            // preselected in the print dialog.
                            if (s == pnlFiltr.teICPE.Text)
                            {
                                selectedIndex = currentIndex;
                            }
                        }
                    }

                    form.SelectIcpe = selectedIndex;
                    form.ShowDialog();
                }
                catch (Exception exception)
                {
                    // The result of FailException is not thrown, so the reload in finally still
                    // runs.
                    CsszException.FailException(exception, 0, "Tisk náhradních protokolů se nezdařil.", new StackTrace(false), null, null, null);
                }
                finally
                {
                    // Reloads with the previous selection kept when a record was selected.
                    if (rowData != null)
                        LoadData(rowData.ProtokolID);
                    else
                        LoadData();
                    ZobrazPoctyNeodeslanych(ws.PocetNeodeslanych(Uri), ws.PocetZablokovanych(Uri));
                }
            }

        }

        /// <summary>
        /// Reprints the selected protocol and, if printing succeeded, records state P for it on the
        /// server and reloads the list.
        /// </summary>
        private void PrintAgain()
        {
            try
            {
                using (var p = new PrintProtokol())
                {
                    var tisk = p.Print(rowData, "Náhradní tisk", false);
                    if (tisk)
                    {
                        using (var ws = new WsServices())
                        {
                            // State "P" is what LoadRow uses to switch the print button into
                            // reprint mode.
                            var uloz = ws.ZapisOdpoved(Uri, rowData.ProtokolID, new epnResult(), null, "P");
                            if (!uloz)
                            {
                                Logger.Warning($"Nepodařilo se uložit stav protokolu {rowData.ProtokolID}");
                                InformationMessageBox.ShowModal(this, "Nepodařilo se uložit aktualizaci stavu protokolu.", "Chyba");
                            }
                            else
                            {
                                // Clearing the cached detail makes LoadRow fetch the updated
                                // submission from the server.
                                rowData.DetailJson = null;
                                LoadData(rowData.ProtokolID);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                CsszException.FailException(exception, 0, $"Tisk náhradního protokolu {rowData.ProtokolID} se nezdařil.", new StackTrace(false), null, null, null);
            }
        }

        /// <summary>
        /// Runs the BIS export for the current user XML. Result 0 reports success, 12003 is passed
        /// over silently, and any other value or exception is shown to the user; the list is
        /// reloaded in all cases.
        /// </summary>
        private void BisExport(object sender, EventArgs e)
        {
            var b = 0;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                b = ComStarter.Inner.BIS.BisExportStr(XmlUser);

                if (b == 0)
                {
                    MessageBox.Show("Export neodeslaných podání byl dokončen.", "eNeschopenka");
                }
                else if (b != 12003)
                {
                    MessageBox.Show($"Export neodeslaných podání skončil chybou ({b}).", "eNeschopenka");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"Export neodeslaných podání skončil chybou ({exception.Message}).", "eNeschopenka");
            }
            finally
            {
                OnClick_btnLoad(sender, e);
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs the BIS import the same way as BisExport, with 12002 as the silently ignored
        /// result; the list is always reloaded afterwards.
        /// </summary>
        private void BISImport(object sender, EventArgs e)
        {
            var b = 0;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                b = ComStarter.Inner.BIS.BisImportStr(XmlUser);

                if (b == 0)
                {
                    MessageBox.Show("Import odeslaných podání byl dokončen.", "eNeschopenka");
                }
                else if (b != 12002)
                {
                    MessageBox.Show($"Import neodeslaných podání skončil chybou ({b}).", "eNeschopenka");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"Import neodeslaných podání skončil chybou ({exception.Message}).", "eNeschopenka");
            }
            finally
            {
                OnClick_btnLoad(sender, e);
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Sends the selected submission to ČSSZ directly from this client, then reloads the list
        /// and reselects it. The button is enabled only for StavID F or S.
        /// </summary>
        private void SendPodaniToCsszClick(object sender, EventArgs e)
        {
            var pTemp = Process.GetCurrentProcess();
            var hwnd = ParentForm.Handle;


            // The stored AIS XML is read from the cached detail JSON of the record and
            // Base64-decoded before parsing.
            JsonTool.SelectValue(rowData.DetailJson, "xmlais", out string xmlAIS);
            xmlAIS = Base64.Decode(xmlAIS);
            using (var user = new UserXml(XmlUser))
            {
                using (var reader = new CsszXmlReader(xmlAIS, rowData.CsszFunctionID))
                {
                    using (var tran = new CsszTransaction())
                    {
                        // The SOAP consumer is chosen from the record's function ID and from
                        // whether the user must sign requests.
                        var consumer = Services.SoapServiceClients.ConsumerManager.AllocationSoap(rowData.CsszFunctionID, user.SignRequired);
                        // A certificate hash found in the submission XML overrides the one in the
                        // user settings.
                        if (reader.SslCertificateHash() != null)
                        {
                            user.SslCertificateHash = reader.SslCertificateHash();
                        }

                        using (var usr = new User(user, consumer, ComStarter.Core.InitializeXml))
                        {
                            // Builds the message for this protocol ID and sends it with the shared
                            // token source, so closing the form can cancel it.
                            var msg = tran.PrepareXml(usr, consumer, reader.XmlDocument, rowData.ProtokolID);
                            tran.SendToServer(consumer, msg, user, ComStarter.Core, TokenSource);
                        }
                    }
                }
            };

            // The UI is disabled during the reload; LoadData gets false so that SetEnabled(true)
            // below reenables it only after reselection.
            SetEnabled(false);
            Application.DoEvents();
            LoadData(rowData.ProtokolID, false);
            SetEnabled(true);
        }

        /// <summary>
        /// Tests whether ČSSZ answers by running a service test on a background task, shows the
        /// result in red or green, and refreshes the queue label.
        /// </summary>
        private void GetCsszStatus()
        {
            var vysledek = false;

            var pTemp = Process.GetCurrentProcess();
            var hwnd = ParentForm?.Handle ?? IntPtr.Zero;

            // The task reads XmlUser and calls the service without showing a wait form; it writes
            // only the captured flag.
            var task = new Task(() =>
            {
                string data;
                using (var user = new UserXml(XmlUser))
                {
                    user.ShowWaitForm = false;
                    ComStarter.Inner.DPN.TestServiceStr("<PozadavekData />", user?.XmlUser.OuterXml ?? XmlUser, out data);
                }

                using (var ret = new epnResult(data))
                {
                    // Only an OK status counts as available; any other status leaves the flag
                    // false.
                    vysledek = ret.Status == CsszResponseStatus.OK;
                }

                SetForegroundWindow(pTemp.MainWindowHandle);
            }, TokenSource.Token);

            task.Start();
            // Waits at most 3 s. If the task has not finished by then, the flag is still false and
            // the label reports ČSSZ unavailable.
            task.Wait(3000);

            if (vysledek)
            {
                lblCsszInfo.ForeColor = Color.Green;
                lblCsszInfo.Text = "Systém ČSSZ je dostupný.";
            }
            else
            {
                lblCsszInfo.ForeColor = Color.Red;
                lblCsszInfo.Text = "Systém ČSSZ není dostupný.";
            }

            RefreshQueueInfo();

            Application.DoEvents();
        }

        /// <summary>
        /// Shows the queue state only for users on the test or the production server; for every
        /// other user, or without a user, the label is hidden.
        /// </summary>
        private void RefreshQueueInfo()
        {
            // Only calls the chain with an empty handler and continues whatever the token state.
            CancellationTokenChain.Canceled(TokenSource.Token, () => { });

            var rozsahIDPoslednichOdeslanychProtokolu = new[] { CsszServerType.TESTOVACI_ULOZISTE, CsszServerType.OSTRE_ULOZISTE };
            if (ComStarter.Core.User != null && rozsahIDPoslednichOdeslanychProtokolu.Contains(ComStarter.Core.User.ServerID.ID))
            {
                lblFrontaInfo.Visible = true;
                if (ComStarter.Core.QueueRunning)
                {
                    lblFrontaInfo.Text = "Fronta je spuštěna";
                    lblFrontaInfo.ForeColor = Color.Green;
                    lblFrontaInfo.Text += $", naposled v {ComStarter.Core.QueueLastLoop}.";
                }
                else
                {
                    lblFrontaInfo.Text = "Fronta není spuštěna.";
                    lblFrontaInfo.ForeColor = Color.Red;
                }
            }
            else
            {
                lblFrontaInfo.Visible = false;
            }
        }

        /// <summary>
        /// Enter in the grid opens the detail, but only when a record is selected (the detail
        /// button is enabled).
        /// </summary>
        private void OnKeyDown_gridFronta(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r' && btnDetail.Enabled)
                this.OnClick_btnDetail(sender, EventArgs.Empty);
        }
    }
}
#pragma warning restore CA1416, IDE0090, IDE0057
