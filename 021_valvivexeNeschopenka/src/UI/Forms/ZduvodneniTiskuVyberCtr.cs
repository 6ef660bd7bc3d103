/*
 * Collects the provider choice and a justification of up to 120 characters. The combo starts with
 * an all-providers entry, and the combo and text box are public so that the parent form can read
 * them. Continue runs the parent form's Print, and Cancel closes the parent form.
 */
using valvivex.eNeschopenka.logger;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
  [ComVisible(false)]
  public class ZduvodneniTiskuVyberCtr: UserControl
  {
    private System.ComponentModel.IContainer components = null;
    private Label lblInfo;
    private Button btnCancel;
    private Button btnOK;
    public ComboBox cbSelectIcpe;
    private Label lblVyberIcpe;
    private Label lblZduvodneni;
    public TextBox teZduvodneni;

    public ZduvodneniTiskuVyberCtr() {
      InitializeComponent();
    }

    /// <summary>
    /// Print runs synchronously on the UI thread and closes the form when it finishes.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e) => ((ZduvodneniTiskuForm)ParentForm).Print();

    private void ZduvodneniTiskuVyberCtr_Load(object sender, EventArgs e) {
      teZduvodneni.Focus();
    }

    private void btnCancel_Click(object sender, EventArgs e) => ParentForm.Close();

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.lblInfo = new Label();
      this.btnCancel = new Button();
      this.btnOK = new Button();
      this.cbSelectIcpe = new ComboBox();
      this.lblVyberIcpe = new Label();
      this.lblZduvodneni = new Label();
      this.teZduvodneni = new TextBox();
      this.SuspendLayout();
      // 
      // lblInfo
      // 
      this.lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.lblInfo.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
      this.lblInfo.Location = new Point(13, 16);
      this.lblInfo.Name = "lblInfo";
      this.lblInfo.Size = new Size(391, 102);
      this.lblInfo.TabIndex = 13;
      this.lblInfo.Text = "Vytiskne všechny protokoly, které jsou ve stavech Odesíláno nebo Chyba a zároveň tyto protokoly přesune do stavu Vytištěno. \r\n\r\nProtokoly ve stavu Vytištěno se již nebudou odesílat na ČSSZ.";
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.btnCancel.DialogResult = DialogResult.Cancel;
      this.btnCancel.Location = new Point(265, 188);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new Size(139, 27);
      this.btnCancel.TabIndex = 12;
      this.btnCancel.Text = "Zrušit";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
      // 
      // btnOK
      // 
      this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.btnOK.Location = new Point(122, 188);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new Size(137, 27);
      this.btnOK.TabIndex = 11;
      this.btnOK.Text = "Pokračovat";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new EventHandler(this.btnOK_Click);
      // 
      // cbSelectIcpe
      // 
      this.cbSelectIcpe.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.cbSelectIcpe.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cbSelectIcpe.FormattingEnabled = true;
      this.cbSelectIcpe.Items.AddRange(new object[] { "Všechna Ičpe" });
      this.cbSelectIcpe.Location = new Point(15, 149);
      this.cbSelectIcpe.Name = "cbSelectIcpe";
      this.cbSelectIcpe.Size = new Size(111, 21);
      this.cbSelectIcpe.TabIndex = 7;
      this.cbSelectIcpe.TabStop = false;
      // 
      // lblVyberIcpe
      // 
      this.lblVyberIcpe.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.lblVyberIcpe.AutoSize = true;
      this.lblVyberIcpe.Location = new Point(13, 132);
      this.lblVyberIcpe.Name = "lblVyberIcpe";
      this.lblVyberIcpe.Size = new Size(61, 13);
      this.lblVyberIcpe.TabIndex = 10;
      this.lblVyberIcpe.Text = "Výběr IČPE";
      // 
      // lblZduvodneni
      // 
      this.lblZduvodneni.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.lblZduvodneni.AutoSize = true;
      this.lblZduvodneni.Location = new Point(131, 132);
      this.lblZduvodneni.Name = "lblZduvodneni";
      this.lblZduvodneni.Size = new Size(91, 13);
      this.lblZduvodneni.TabIndex = 9;
      this.lblZduvodneni.Text = "Zdůvodnění tisku";
      // 
      // teZduvodneni
      // 
      this.teZduvodneni.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.teZduvodneni.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
      this.teZduvodneni.Location = new Point(134, 149);
      this.teZduvodneni.MaxLength = 120;
      this.teZduvodneni.Name = "teZduvodneni";
      this.teZduvodneni.Size = new Size(270, 21);
      this.teZduvodneni.TabIndex = 8;
      this.teZduvodneni.WordWrap = false;
      // 
      // ZduvodneniTiskuVyberCtr
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.lblInfo);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.cbSelectIcpe);
      this.Controls.Add(this.lblVyberIcpe);
      this.Controls.Add(this.lblZduvodneni);
      this.Controls.Add(this.teZduvodneni);
      this.Name = "ZduvodneniTiskuVyberCtr";
      this.Size = new Size(440, 232);
      this.Load += new EventHandler(this.ZduvodneniTiskuVyberCtr_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
