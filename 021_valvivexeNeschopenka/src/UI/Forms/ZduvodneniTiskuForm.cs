/*
 * Lets the user pick a provider code and enter a justification, then prints the matching records
 * and writes their new status back to the server. When the selection control loads, the form asks
 * for a printer and closes if the user backs out. Continue on the selection control calls Print,
 * which swaps in the progress control, loads two status-filtered lists from WsServices and passes
 * each record to FormPrint. After each successful print, the status "P" is written back. The form
 * always closes when Print ends, whether it succeeded, was cancelled or failed.
 */
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Services;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.Tools.UI.Common;
using valvivex.eNeschopenka.UI.Components;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
  [ComVisible(false)]
  public class ZduvodneniTiskuForm: GraphicBaseFrm
  {
    private System.ComponentModel.IContainer components = null;
    public ZduvodneniTiskuVyberCtr CtrVyber;

    /// <summary>
    /// Created in CtrVyber_Load and handed to each FormPrint, so it stays null until the selection
    /// control has loaded.
    /// </summary>
    System.Windows.Controls.PrintDialog printDialog
    { get; set; }

    private ZduvodneniTiskuPrubehCtr CtrPrubeh { get; set; }

    /// <summary>
    /// Server address used for every service call and filter in Print; it defaults to an empty
    /// string.
    /// </summary>
    public string Uri { get; set; } = "";

    /// <summary>
    /// Index 0 is the first combo item added in the designer, which Print treats as no provider
    /// filter.
    /// </summary>
    public int SelectIcpe {
      get { return CtrVyber.cbSelectIcpe.SelectedIndex; }
      set { CtrVyber.cbSelectIcpe.SelectedIndex = value; }
    }

    public ZduvodneniTiskuForm() 
    {
      InitializeComponent();

      // The progress control is built here but is added to the panel only when Print runs.
      CtrPrubeh = new ZduvodneniTiskuPrubehCtr {
        Dock = DockStyle.Fill,
        Location = new Point(0, 0),
        Name = "CtrVyber",
        TabIndex = 0
      };
    }

    /// <summary>
    /// Disposes the progress control explicitly because it sits in a Controls collection only after
    /// Print has run.
    /// </summary>
    public new void Dispose() 
    {
      printDialog = null;
      CtrPrubeh.Dispose();


      base.Dispose();
    }

    /// <summary>
    /// Returns the new item's index; codes are appended after the all-providers entry at index 0.
    /// </summary>
    internal int AddIcpe(string icpe) {
      return CtrVyber.cbSelectIcpe.Items.Add(icpe);
    }

    #region Tisk---------------
    public void Print() {

      Cursor.Current = Cursors.WaitCursor;
      try {

        pnlContainer.Controls.Remove(CtrVyber);
        pnlContainer.Controls.Add(CtrPrubeh);

        using(var ws = new WsServices()) {

          // One progress range covers both lists printed below, sized by the server's count of
          // unsent records.
          CtrPrubeh.StavMaximum= ws.PocetNeodeslanych(Uri);
          CtrPrubeh.StavValue = 0;
          CtrPrubeh.Refresh();
         

          using ( var printer = new FormPrint() ) {
            printer.printDialog = printDialog;
            using ( var filter = new WsFilter{ UriValvivexServer = Uri }) {
              // With index 0 selected, the provider filter is empty; otherwise the selected code
              // text is sent.
              filter.Icpe = CtrVyber.cbSelectIcpe.SelectedIndex == 0 ? "" : CtrVyber.cbSelectIcpe.Text;
              filter.Stav = "S";
              using( var seznam = ws.DejSeznamAsObject(filter) ) {
                PrintSeznam(printer, seznam, ws);
              }
            }
            using (var filter = new WsFilter { UriValvivexServer = Uri }) {
              filter.Icpe = CtrVyber.cbSelectIcpe.SelectedIndex == 0 ? "" : CtrVyber.cbSelectIcpe.Text;
              filter.Stav = "F";
              using (var seznam = ws.DejSeznamAsObject(filter)) {
                PrintSeznam(printer, seznam, ws);
              }
            }
          }
        }
      } catch(Exception ex) {
        // Any failure while loading or printing is reported here, and the finally block still
        // closes the form.
        CsszException.FailException(ex, 0, "Chyba při tisku náhradních neschopenek", new StackTrace());
      }
      finally {
        Cursor.Current = Cursors.Default;
        // Closing in finally means the form never returns to the selection step after a print run.
        Close();

      }
    }

    private void PrintSeznam(FormPrint printer, SeznamProtokolu seznam, WsServices ws) {

      // The list is walked by index and reads Protokoly[j], so Count() and that array must
      // describe the same records.
      for (int j = 0; j < seznam.Count(); j++) {

        // Pumps messages so a click on the progress control's Cancel button is seen before the
        // next record.
        Application.DoEvents();
        // The flag stays set after a cancel, so the call for the second list stops at its first
        // record as well.
        if(CtrPrubeh.isCanceled) {
          Logger.Hint("Tisk přerušen uživatelem"); break;
        }
        // The counter is raised before printing, so it shows the number of the record now being
        // printed.
        CtrPrubeh.StavValue += 1;
        CtrPrubeh.Refresh();

        // Status "P" is written only when PrintOneProtokol returns true; records for which it
        // returns false keep their status.
        if (printer.PrintOneProtokol(seznam.Protokoly.Protokoly[j], CtrVyber.teZduvodneni.Text)) {
          // A failed status write is logged and shown in a message box for that record, and the
          // loop goes on with the next one.
          if (!ws.ZapisOdpoved(Uri, seznam.Protokoly.Protokoly[j].IdProtokol, new epnResult(), null, "P")) {
            Logger.Warning($"Nepodařilo se uložit stav protokolu {seznam.Protokoly.Protokoly[j].IdProtokol}");

            MessageBox.Show("Nepodařilo se uložit aktualizaci stavu protokolu.",
              "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          };
        }
      }
    }

    private void CtrVyber_Load(object sender, EventArgs e)
    {
      // The default queue and its default ticket are preselected in the dialog; any result other
      // than true closes the form before the user can enter anything.
      printDialog = new System.Windows.Controls.PrintDialog();
      printDialog.PrintQueue = LocalPrintServer.GetDefaultPrintQueue();
      printDialog.PrintTicket = printDialog.PrintQueue.DefaultPrintTicket;

      if (printDialog.ShowDialog() != true)
        Close();
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      if (disposing)
      {
        CtrPrubeh?.Dispose();
        CtrVyber?.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.CtrVyber = new ZduvodneniTiskuVyberCtr();
      this.pnlContainer.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlContainer
      // 
      this.pnlContainer.Controls.Add(this.CtrVyber);
      this.pnlContainer.Dock = DockStyle.Fill;
      this.pnlContainer.Location = new Point(0, 0);
      this.pnlContainer.Size = new Size(569, 192);
      // 
      // CtrVyber
      // 
      this.CtrVyber.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.CtrVyber.Location = new Point(4, 4);
      this.CtrVyber.Margin = new Padding(4);
      this.CtrVyber.Name = "CtrVyber";
      this.CtrVyber.Size = new Size(561, 184);
      this.CtrVyber.TabIndex = 0;
      this.CtrVyber.Load += new EventHandler(this.CtrVyber_Load);
      // 
      // ZduvodneniTiskuForm
      // 
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.ClientSize = new Size(569, 192);
      this.DoubleBuffered = true;
      this.Name = "ZduvodneniTiskuForm";
      this.Text = "Zdůvodnění";
      this.pnlContainer.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }


}
