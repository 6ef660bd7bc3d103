/*
 * A wait dialog shown during sending that counts elapsed time and offers two ways to stop, gated
 * by settings in ComStarter.Core. A 500 ms timer adds half a second per tick, shows whole seconds
 * in the label and, once more than 2.5 seconds have passed, enables the cancel and offline
 * buttons. Load hides the button panel entirely when DbVersion is 0, and CreateParams removes the
 * window's close button.
 */
namespace valvivex.eNeschopenka.UI.Forms
{
    using valvivex.eNeschopenka.logger;
    using valvivex.eNeschopenka.Properties;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    [ComVisible(false)]
    public class WaitForm : Form
    {
        /// <summary>
        /// Seconds of waiting after which the buttons may be enabled; the comparison is strict, so
        /// they turn on at 3.0 s, the sixth tick.
        /// </summary>
        private const double buttonEnabled = 2.5;
        public Button btnCancel;
        public Button btnOffline;
        private const int CP_NOCLOSE_BUTTON = 0x200;
        private IContainer components;
        private Label lbl_About;
        private PictureBox imgWait;
        private PictureBox pictureBox1;
        private Panel pnlButtons;
        private System.Windows.Forms.Timer time_odpocet;

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        public WaitForm()
        {
            Logger.MethodAndTrace();
            base.Icon = UIHelper.GetDefaultIcon();
            this.InitializeComponent();
        }

        public void Dispose()
        {
            Logger.ResultAndTrace();
            base.Dispose();
        }
        ~WaitForm()
        {
            Logger.ResultAndTrace();
            Dispose(false);
        }

        private void FrmWaitFor_Load(object sender, EventArgs e)
        {
            this.Text = "Komunikace s ČSSZ";   
            this.lbl_About.Text = "Vyčkejte chvilku prosím.\nProbíhá odesílání na ČSSZ.";

            // With DbVersion 0 the timer can never enable either button, so the panel is hidden
            // and the form shrinks by the panel height less 20, e.g. 44 − 20 = 24 pixels.
            if (ComStarter.Core.DbVersion == 0)
            {
                this.pnlButtons.Visible = false;
                this.Height = this.Height - (this.pnlButtons.Height - 20);
            }
            WaitForm.SetForegroundWindow(this.Handle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WaitForm));
            this.pnlButtons = new Panel();
            this.btnCancel = new Button();
            this.btnOffline = new Button();
            this.pictureBox1 = new PictureBox();
            this.lbl_About = new Label();
            this.time_odpocet = new System.Windows.Forms.Timer(this.components);
            this.imgWait = new PictureBox();
            this.pnlButtons.SuspendLayout();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            ((ISupportInitialize) this.imgWait).BeginInit();
            base.SuspendLayout();
            this.pnlButtons.BackColor = SystemColors.Control;
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOffline);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.Location = new Point(0, 0x86);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Padding = new Padding(8);
            this.pnlButtons.Size = new Size(0x216, 0x2c);
            this.pnlButtons.TabIndex = 0;
            this.btnCancel.Cursor = Cursors.Arrow;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Dock = DockStyle.Right;
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new Point(0x7d, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(0xbd, 0x1c);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Přerušit";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnOffline.Cursor = Cursors.Arrow;
            this.btnOffline.Dock = DockStyle.Right;
            this.btnOffline.Enabled = false;
            this.btnOffline.Location = new Point(0x13a, 8);
            this.btnOffline.Name = "btnOffline";
            this.btnOffline.Size = new Size(0xd4, 0x1c);
            this.btnOffline.TabIndex = 0;
            this.btnOffline.Text = "Přerušit a přejít do Offline módu";
            this.btnOffline.UseVisualStyleBackColor = true;
            this.pictureBox1.Image = Resources.cssz_400x400;
            this.pictureBox1.Location = new Point(7, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(133, 0x7b);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            this.pictureBox1.WaitOnLoad = true;
            this.lbl_About.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top;
            this.lbl_About.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0xee);
            this.lbl_About.Location = new Point(0x94, 0x13);
            this.lbl_About.Name = "lbl_About";
            this.lbl_About.Size = new Size(0x17e, 0x52);
            this.lbl_About.TabIndex = 2;
            this.lbl_About.Text = @"Vyčkejte chvilku prosím.\nProbíhá odesílání na ČSSZ.";
            this.lbl_About.TextAlign = ContentAlignment.MiddleCenter;
            this.time_odpocet.Enabled = true;
            this.time_odpocet.Interval = 500;
            this.time_odpocet.Tick += new EventHandler(this.Odpocet_Tick);
            this.imgWait.Image = Resources.loader;
            this.imgWait.Location = new Point(-152, -82);
            this.imgWait.Name = "imgWait";
            this.imgWait.Size = new Size(0x12a, 0xdd);
            this.imgWait.TabIndex = 3;
            this.imgWait.TabStop = false;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            base.CancelButton = this.btnCancel;
            base.ClientSize = new Size(0x216, 0xb2);
            base.Controls.Add(this.lbl_About);
            base.Controls.Add(this.pnlButtons);
            base.Controls.Add(this.imgWait);
            base.Controls.Add(this.pictureBox1);
            this.Cursor = Cursors.Arrow;
            this.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = ((Icon) resources.GetObject("$this.Icon"));
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "WaitForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Komunikace s ČSSZ";
            base.Load += new EventHandler(this.FrmWaitFor_Load);
            this.pnlButtons.ResumeLayout(false);
            ((ISupportInitialize) this.pictureBox1).EndInit();
            ((ISupportInitialize) this.imgWait).EndInit();
            base.ResumeLayout(false);
        }

        private void Odpocet_Tick(object sender, EventArgs e)
        {
            // Each 500 ms tick adds 0.5; halves are exact in a double, so the modulo test hits
            // whole seconds exactly, e.g. the fourth tick gives 2.0 and shows "(2 vteřin)".
            waiting += 0.5;
            if ((waiting % 1) == 0)
            {
                this.lbl_About.Text = "Vyčkejte chvilku prosím.\nProbíhá odesílání na ČSSZ." + Environment.NewLine + $"({waiting} vteřin)";
            }
            // Recomputed on every tick from the elapsed time and the current ComStarter.Core
            // state; the offline button additionally needs IsNeschopenkaEnabled.
            this.btnCancel.Enabled = ((waiting > buttonEnabled) && ComStarter.Core.DbVersion > 0);
            this.btnOffline.Enabled = ((waiting > buttonEnabled) && ComStarter.Core.IsNeschopenkaEnabled && ComStarter.Core.DbVersion > 0);


        }

        public bool offline { get; set; }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // Class style bit 0x200, the Win32 CS_NOCLOSE bit named by CP_NOCLOSE_BUTTON,
                // disables the title-bar close button, so the user has to use the form's buttons.
                createParams.ClassStyle = createParams.ClassStyle | 0x200;
                return createParams;
            }
        }

        /// <summary>
        /// Elapsed seconds, starting at zero and advanced only by Odpocet_Tick.
        /// </summary>
        private double waiting { get; set; }
    }
}
