using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Okno průběhu skládání případu z více volání služeb (text, ukazatel průběhu, tlačítka Zrušit a Offline).
    /// </summary>
    [ComVisible(false)]
    public class WaitMultiForm : Form
    {
        public Label lbl_Prubeh;
        public ProgressBar pbPrubeh;
        public Button btnCancel;
        public Button btnOffline;

        public WaitMultiForm()
        {
            lbl_Prubeh = new Label { Location = new Point(12, 12), Size = new Size(376, 36), Text = "Čekejte, prosím..." };
            pbPrubeh = new ProgressBar { Location = new Point(12, 52), Size = new Size(376, 20) };
            btnCancel = new Button { Location = new Point(313, 82), Size = new Size(75, 25), Text = "Zrušit", Visible = false };
            btnOffline = new Button { Location = new Point(232, 82), Size = new Size(75, 25), Text = "Offline", Visible = false };
            Controls.AddRange(new Control[] { lbl_Prubeh, pbPrubeh, btnCancel, btnOffline });
            ClientSize = new Size(400, 116);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "VALVIVEX eNeschopenka";
        }

        /// <summary>Krok průběhu; hodnota nad maximum se omezí na maximum.</summary>
        public int Progress
        {
            get => pbPrubeh.Value;
            set => pbPrubeh.Value = Math.Min(Math.Max(value, pbPrubeh.Minimum), pbPrubeh.Maximum);
        }

        /// <summary>Provede akci ve vlákně okna (volá ji vlákno, které skládá případ).</summary>
        public void SaveCall(MethodInvoker action)
        {
            if (IsDisposed)
                return;
            if (IsHandleCreated && InvokeRequired)
                Invoke(action);
            else
                action();
        }
    }
}
