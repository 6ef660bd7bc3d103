/*
 * Shows print progress as a bar and an "n of m" label and offers a cancel button. The printing
 * loop sets StavMaximum and StavValue and polls isCanceled, which the button sets.
 */
using valvivex.eNeschopenka.logger;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
  [ComVisible(false)]
  public class ZduvodneniTiskuPrubehCtr: UserControl
  {
    /// <summary>
    /// {0} is the current count and {1} is the maximum.
    /// </summary>
    private const string c_labelInfo = "Probíhá tisk protokolu {0} z {1}";
    private IContainer components = null;
    private Button btnCancel;
    private Label lblCounter;
    private ProgressBar pbPrubeh;

    /// <summary>
    /// Cleared only when the control loads; once set, it stays set for the rest of the run.
    /// </summary>
    public bool isCanceled { get; private set; }

    public ZduvodneniTiskuPrubehCtr() {
      InitializeComponent();
    }

    public int StavMaximum
    {
      get { return pbPrubeh.Maximum; }
      set {
        pbPrubeh.Maximum = value;
        // The label pairs the current value with the new maximum.
        lblCounter.Text = string.Format(c_labelInfo, StavValue, value);
        lblCounter.Refresh();
      }
    }
    public int StavValue
    {
      get { return pbPrubeh.Value; }
      set {
        pbPrubeh.Value = value;
        pbPrubeh.Refresh();
        lblCounter.Text = string.Format(c_labelInfo, value, StavMaximum);
        lblCounter.Refresh();
        // Pumps messages so repaints and Cancel clicks are handled while the caller keeps the UI
        // thread busy.
        Application.DoEvents();
      }

    }

    private void btnCancel_Click(object sender, EventArgs e) {
      // Disabling the button makes the request one-shot; printing stops only when the loop next
      // checks the flag.
      btnCancel.Enabled = false;
      isCanceled = true;
    }

    private void ZduvodneniTiskuPrubehCtr_Load(object sender, EventArgs e) {
      // Resets the flag when the control is first shown.
      isCanceled = false;
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.btnCancel = new Button();
      this.pbPrubeh = new ProgressBar();
      this.lblCounter = new Label();
      this.SuspendLayout();
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = AnchorStyles.Right;
      this.btnCancel.DialogResult = DialogResult.Cancel;
      this.btnCancel.Location = new Point(210, 112);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new Size(186, 27);
      this.btnCancel.TabIndex = 13;
      this.btnCancel.Text = "Přerušit tisk";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
      // 
      // pbPrubeh
      // 
      this.pbPrubeh.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      this.pbPrubeh.Location = new Point(35, 84);
      this.pbPrubeh.Name = "pbPrubeh";
      this.pbPrubeh.Size = new Size(361, 22);
      this.pbPrubeh.TabIndex = 14;
      // 
      // lblCounter
      // 
      this.lblCounter.Anchor = AnchorStyles.Left;
      this.lblCounter.AutoSize = true;
      this.lblCounter.Location = new Point(33, 65);
      this.lblCounter.Name = "lblCounter";
      this.lblCounter.Size = new Size(153, 13);
      this.lblCounter.TabIndex = 15;
      this.lblCounter.Text = c_labelInfo;
      // 
      // ZduvodneniTiskuPrubehCtr
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.lblCounter);
      this.Controls.Add(this.pbPrubeh);
      this.Controls.Add(this.btnCancel);
      this.Name = "ZduvodneniTiskuPrubehCtr";
      this.Size = new Size(443, 205);
      this.Load += new EventHandler(this.ZduvodneniTiskuPrubehCtr_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
