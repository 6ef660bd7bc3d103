/*
 * Shows one submission record in four tabs: a rendered preview, the state history grid, the sent
 * XML and the received XML. LoadData stores the record and fills the tabs in order. The preview
 * step allocates the SOAP consumer contract, which later supplies the short name event and the
 * print job description. The history and XML steps catch their own exceptions, log them and show a
 * message box. The contract and the record are disposed together with the control.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Media;
using valvivex.eNeschopenka.logger;
using System.ComponentModel;
using valvivex.eNeschopenka.Tools.UI.Common;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Components;
using valvivex.eNeschopenka.UI.Forms.GridRecords;
using valvivex.eNeschopenka.UI.Tools.Xml;

namespace valvivex.eNeschopenka.UI.Forms.NeschopenkaDetail
{
    /// <summary>
    /// Carries one string for OnChangeShortName; the value may be null when no contract matches the
    /// record.
    /// </summary>
    public class StringArgs : EventArgs
    {
        public StringArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    [ComVisible(false)]
    public partial class DetailCtn : UserControl
    {
        /// <summary>
        /// Raised during LoadData with Contract?.ShortName.
        /// </summary>
        public event EventHandler<StringArgs> OnChangeShortName;

        private SeznamGridRecord RowData { get; set; }

        /// <summary>
        /// Requires a parent form. The close button becomes both its Enter and its Escape button.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.ParentForm.AcceptButton = btnZavri;
            this.ParentForm.CancelButton = btnZavri;
        }

        internal void OnShown()
        {
        }

        /// <summary>
        /// Set in LoadData_Content. It is null when no consumer matches the record's submission
        /// type; the preview is then skipped and printing uses a null description.
        /// </summary>
        public ISoapConsumerContract Contract { get; private set; }

        public DetailCtn()
        {
            this.InitializeComponent();
            this.Disposed += OnDisposed_DetailCtn;
        }

        /// <summary>
        /// Disposes the record that LoadData received as well as the contract, so callers must not
        /// use that record after this control is disposed.
        /// </summary>
        private void OnDisposed_DetailCtn(object sender, EventArgs e)
        {
            Contract?.Dispose();
            RowData?.Dispose();
        }

        /// <summary>
        /// Forwards to Component.Dispose, which runs the designer's Dispose(true) and raises
        /// Disposed, and that runs OnDisposed_DetailCtn.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// RowData must be set before the steps run, and each step reads RowData.DetailJson. The
        /// SeznamGridRecord constructor leaves DetailJson null, so it must be filled first.
        /// LoadData_Content sets Contract, which the print handler reads later.
        /// </summary>
        public void LoadData(SeznamGridRecord rowData)
        {
            RowData = rowData;
            LoadData_Content();
            LoadData_History(dsHistorie);
            LoadData_RequestData();
            LoadData_ResponseData();
        }

        private void LoadData_Content()
        {
            Contract = ConsumerManager.AllocationSoap(RowData.TypPodani, false);

            OnChangeShortName?.Invoke(this, new StringArgs(Contract?.ShortName));

            // Returning here, before the try, also skips the scaling in the finally block, and the
            // preview tab stays empty.
            if (Contract == null || Contract.PresentationControl == null)
                return;

            var newVisibility = Contract.PresentationControl.PreviewControl;
            var xPath = Contract.PresentationControl.DataXPath;

            try
            {
                string xml;
                // "xmlais" holds Base64 text. It is decoded and stripped of namespaces before the
                // contract's XPath is applied.
                JsonTool.SelectValue(RowData.DetailJson, "xmlais", out xml);

                var xDoc = XmlTool.RemoveAllNamespaces(Base64.Decode(xml));

                // The preview element must define an XmlDataProvider resource keyed "DataPn". If
                // it doesn't, the cast yields null, the next line throws, and the catch logs it.
                var viewer = (System.Windows.Data.XmlDataProvider)newVisibility.TryFindResource("DataPn");

                // DeferRefresh gathers the three assignments into one refresh. IsAsynchronous
                // false makes the document load on this thread.
                using (viewer.DeferRefresh())
                {
                    viewer.Document = xDoc;
                    viewer.IsAsynchronous = false;
                    viewer.XPath = xPath;
                }

                this.elementHostUcho1.Child = newVisibility;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            finally
            {
                // Runs even when loading failed. It scales the preview by the form's percentage,
                // for example 125 gives 1.25. The hosting form must be a FormBase, or this line
                // throws outside the catch.
                float scaleFactor = (this.FindForm() as FormBase).CurrentScalingFactor / 100F;
                newVisibility.LayoutTransform = new ScaleTransform(scaleFactor, scaleFactor);
            }
        }

        /// <summary>
        /// Clears the list, then adds one HistorieGridRecord per element of "historie". If that key
        /// is missing, SelectToken returns null, ToArray throws, and the user gets a message box.
        /// LoadData passes dsHistorie, the grid's data source.
        /// </summary>
        internal void LoadData_History(System.ComponentModel.BindingList<IHistorieGridRecord> lstRecord)
        {
            lstRecord.Clear();
            try
            {
                var items = ((Newtonsoft.Json.Linq.JToken)RowData.DetailJson).SelectToken("historie").ToArray();
                for (int i = 0; i < items.Count(); i++)
                {
                    HistorieGridRecord row = new HistorieGridRecord(items[i]);
                    lstRecord.Add(row);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                InformationMessageBox.ShowModal(this, "Nelze načíst informace o stavech.\nDetail: " + ex.Message, "Chyba při načtení dat.");
            }
        }

        private void LoadData_RequestData()
        {
            // The box is cleared first, so a failed decode leaves it empty instead of showing the
            // previous record's XML.
            txtAisXml.Text = "";

            try
            {
                string xml;
                JsonTool.SelectValue(RowData.DetailJson, "xmlais", out xml);

                var xDoc = XmlTool.RemoveAllNamespaces(Base64.Decode(xml));

                txtAisXml.Text = XmlHelper.FormatXML(xDoc.DocumentElement);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                InformationMessageBox.ShowModal(this, "Nelze zobrazit informace o odeslaném xml.\nDetail: " + ex.Message, "Chyba při načtení dat.");
            }
        }

        private void LoadData_ResponseData()
        {
            txtCsszXml.Text = "";

            try
            {
                string xml;
                JsonTool.SelectValue(RowData.DetailJson, "xmlcssz", out xml);

                // An empty "xmlcssz" means there is no response yet; the tab stays blank and no
                // message is shown.
                if (xml != "")
                {
                    var xDoc = XmlTool.RemoveAllNamespaces(Base64.Decode(xml));

                    txtCsszXml.Text = XmlHelper.FormatXML(xDoc.DocumentElement);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                InformationMessageBox.ShowModal(this, "Nelze zobrazit informace o vráceném xml.\nDetail: " + ex.Message, "Chyba při načtení dat.");
            }
        }

        private void OnSelectedIndexChanged_tabsDetails(object sender, EventArgs e)
        {
            // Index 0 is the preview tab, the first page added, so printing is offered only there.
            btnPrint.Visible = tabsDetails.SelectedIndex == 0;
        }

        private void OnClick_btnPrint(object sender, EventArgs e)
        {
            try
            {
                using (PrintProtokol printProtokol = new PrintProtokol())
                {
                    // If Contract is null, the whole chain is null and the text becomes "Kopie
                    // tiskopisu ''".
                    string defaultText = "Kopie tiskopisu '" + Contract?.PrinterDefault.PrinterJobDescription + "'";

                    // A false result is only logged, with the record's identifiers. Exceptions are
                    // reported through CsszException.FailException.
                    if (!printProtokol.Print(RowData, defaultText, true))
                        Logger.Warning(
                            "Tisk protokolu se nezdařil.",
                            new LoggerParams("Protokol name", Contract?.PrinterDefault.PrinterJobDescription),
                            new LoggerParams("ID Protokolu", RowData.ProtokolID),
                            new LoggerParams("Číslo DPN", RowData.CisloDPN));
                }
            }
            catch (Exception ex)
            {
                CsszException
                    .FailException(
                        ex,
                        0,
                        string.Format("Tisk náhradního protokolu {0} se nezdařil.", RowData.ProtokolID),
                        new StackTrace(false),
                        null);
            }
        }

        private void OnClick_btnClose(object sender, EventArgs e)
        {
            // Closing through this button always reports Cancel to the caller.
            this.ParentForm.DialogResult = DialogResult.Cancel;
            this.ParentForm.Close();
        }
    }
}
