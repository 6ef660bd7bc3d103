/*
 * Modal, topmost wait dialog without window buttons, whose Cancel button appears only after a
 * delay. A 500 ms WinForms timer, enabled by WaitFormFactory.ShowDialog, adds its interval to a
 * running count until the delay in seconds has passed, then stops and shows the button. Clicking
 * the button cancels the shared CancellationTokenSource and closes the form.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace valvivex.interaction
{
    public class WaitFrm : Form
    {
        private CancellationTokenSource token { get; set; }
        private IAsyncResult asyncResult { get; set; }

        private ModulCore core { get; set; }
        public System.Windows.Forms.Timer Casovac { get; set; } = new System.Windows.Forms.Timer();

        int timerTickCount;

        /// <summary>
        /// Keeps 3 seconds when the constructor gets null.
        /// </summary>
        private int showDelayTimeSec { get; set; } = 3;
        public WaitFrm( CancellationTokenSource token ,int? showDelayTimeSec =null)
        {
            this.token = token;
            if(showDelayTimeSec != null)
            {
                this.showDelayTimeSec = showDelayTimeSec.Value;
            }
            InitializeComponent();
            Casovac.Enabled = false;
            Casovac.Interval = 500;
            Casovac.Tick += new EventHandler(Timer_Tick);
        }

        private delegate void PostDataCallback(System.Runtime.InteropServices.ComTypes.IStream xmlTam, System.Runtime.InteropServices.ComTypes.IStream userXml, System.Runtime.InteropServices.ComTypes.IStream returnXml);

        /// <summary>
        /// With the 3 s default the count goes 500, 1000 and so on and reaches 3000 on the sixth
        /// tick, so the button shows about three seconds after the timer starts.
        /// </summary>
        void Timer_Tick(object sender, EventArgs e)
        {          
            timerTickCount += Casovac.Interval;
            if (timerTickCount >= showDelayTimeSec*1000)
            { 
                Casovac.Enabled = false;
                btn_Cancel.Visible = true;
            }
        }
        
        private object callback { get; set; }

        

        /// <summary>
        /// Clears the references, then base.Dispose() runs Dispose(bool) below.
        /// </summary>
        public void Dispose()
        {
            callback = null;
            core = null;
            asyncResult = null;
            base.Dispose();
        }
        private const int CP_NOCLOSE_BUTTON = 0x200;

        protected override CreateParams CreateParams
        {
            get
            {
                var myCp = base.CreateParams;
                // Adds the CP_NOCLOSE_BUTTON bit to the window class style; together with
                // ControlBox = false, the user has no title-bar button to close the form.
                myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            // Cancels before closing, so code watching the token learns of the cancellation before
            // the dialog disappears.
            token.Cancel();
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblDetail = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 39.17749F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60.82251F));
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDetail, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.btn_Cancel, 1, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 45.09804F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 54.90196F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 46F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(462, 138);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::valvivex.interaction.Properties.Resources.wait;
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.tableLayoutPanel1.SetRowSpan(this.pictureBox1, 3);
            this.pictureBox1.Size = new System.Drawing.Size(175, 132);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // lblDetail
            // 
            this.lblDetail.AutoSize = true;
            this.lblDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblDetail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblDetail.Location = new System.Drawing.Point(184, 24);
            this.lblDetail.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
            this.lblDetail.Name = "lblDetail";
            this.lblDetail.Size = new System.Drawing.Size(275, 13);
            this.lblDetail.TabIndex = 3;
            this.lblDetail.Text = "Vyčkejte chvilku prosím.\r\n";
            this.lblDetail.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(184, 45);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(275, 46);
            this.label1.TabIndex = 4;
            this.label1.Text = "Probíhá komunikace se serverem lékových interakcí";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btn_Cancel.Location = new System.Drawing.Point(184, 99);
            this.btn_Cancel.Margin = new System.Windows.Forms.Padding(3, 8, 8, 8);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(270, 31);
            this.btn_Cancel.TabIndex = 5;
            this.btn_Cancel.Text = "Potlačit dotaz";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Visible = false;
            this.btn_Cancel.Click += new System.EventHandler(this.Btn_Cancel_Click);
            // 
            // WaitFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(462, 138);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Komunikace se SÚKLem";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblDetail;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_Cancel;
    }
}
