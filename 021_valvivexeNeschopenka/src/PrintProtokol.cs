/*
 * Prints a single protocol chosen from the list grid. Print lets the user confirm the default
 * print queue in a WPF print dialog, then copies the row's fields into a Protokol together with
 * the SOAP contract found for its submission type. It hands the Protokol to
 * FormPrint.PrintOneProtokol and returns that method's result. Dispose only sets a flag.
 */
using System.Drawing.Printing;

using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using System.Runtime.InteropServices;
using System.Diagnostics;
using valvivex.eNeschopenka.UI.Tools.Helpers;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    class PrintProtokol : System.IDisposable
    {
        public bool Disposing { get; private set; }
        public PrintProtokol()
        {
        }

        public void Dispose()
        {
            if (Disposing)
                return;
            Disposing = true;
        }
        /// <summary> Tisk protokolu </summary>
        internal bool Print(SeznamGridRecord rowData, string priterJobName, bool reprint)
        {
            bool toReturn = false;
            try
            {
                System.Windows.Controls.PrintDialog printDialog1 = new System.Windows.Controls.PrintDialog
                {
                    PrintQueue = System.Printing.LocalPrintServer.GetDefaultPrintQueue()
                };
                // The ticket is taken from the default queue, so the dialog opens with that
                // queue's settings.
                printDialog1.PrintTicket = printDialog1.PrintQueue.DefaultPrintTicket;
                bool? Result = printDialog1.ShowDialog();
                // ShowDialog returns bool?, and only an explicit true prints; closing or
                // cancelling the dialog leaves the result false.
                if (Result == true)
                {
                    // The wait cursor is set here and is not restored by this method.
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    using (FormPrint printForm = new FormPrint())
                    {
                        printForm.printDialog = printDialog1;
                        using (Protokol p = new Protokol())
                        {
                            p.IdProtokol = rowData.ProtokolID;
                            p.Ico = rowData.Ico;
                            p.Icpe = rowData.Icpe;
                            p.IdAisUzivatele = rowData.IDAisUser;
                            p.TypPodani = rowData.TypPodani.ToString();
                            p.Stav = rowData.StavID;
                            p.Rc = rowData.RC;
                            p.Lekar = rowData.Uzivatel;
                            // The contract is looked up by the same short name as TypPodani, so
                            // the row's submission type decides the SOAP consumer used for
                            // printing.
                            p.Contract = ConsumerManager.AllocationSoapByShortName(rowData.TypPodani.ToString(), false);
                            toReturn = printForm.PrintOneProtokol(p, priterJobName, reprint);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Failures go to FailException with code 0 and a message naming the protocol ID;
                // the method then returns false unless FailException throws.
                CsszException.FailException(e, 0, $"Tisk protokolu {rowData.ProtokolID} se nezdařil.", new StackTrace());
            }
            return toReturn;
        }
    }
}
