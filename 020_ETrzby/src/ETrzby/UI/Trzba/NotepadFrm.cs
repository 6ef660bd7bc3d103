/*
 * Shows text in a resizable multiline box with a close button, as a modal dialog.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALVIVEX.Tools.UI;

namespace ETrzby.UI.Trzba;

internal class NotepadFrm : ETrzbyFormBase
{
    private IContainer components;
    private Panel pnlBottom;
    private Button btnClose;
    private TextBox txtData;

    private NotepadFrm()
    {
        InitializeComponent();
    }

    private void txtData_KeyDown(object sender, KeyEventArgs e)
    {
        // Ctrl+A selects all of the text in the box.
        if (e.KeyData == (Keys.A | Keys.Control))
        {
            txtData.SelectAll();
        }
    }

    /// <summary>
    /// The constructor is private, so this is the only way to show the form, and the form is
    /// disposed after it closes.
    /// </summary>
    public static void ShowDialog(IWin32Window dlgOwner, string text, string caption)
    {
        using NotepadFrm notepadFrm = new NotepadFrm();
        notepadFrm.txtData.Text = text;
        // Puts the caret at the end with nothing selected.
        notepadFrm.txtData.Select(notepadFrm.txtData.Text.Length, 0);
        notepadFrm.Text = caption;
        notepadFrm.ShowDialog(dlgOwner);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.pnlBottom = new Panel();
        this.btnClose = new Button();
        this.txtData = new TextBox();
        this.pnlBottom.SuspendLayout();
        this.SuspendLayout();
        // 
        // pnlBottom
        // 
        this.pnlBottom.Controls.Add(this.btnClose);
        this.pnlBottom.Dock = DockStyle.Bottom;
        this.pnlBottom.Location = new Point(0, 360);
        this.pnlBottom.Name = "pnlBottom";
        this.pnlBottom.Size = new Size(624, 51);
        this.pnlBottom.TabIndex = 1;
        // 
        // btnClose
        // 
        this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.btnClose.DialogResult = DialogResult.Cancel;
        this.btnClose.Location = new Point(522, 13);
        this.btnClose.Name = "btnClose";
        this.btnClose.Size = new Size(90, 26);
        this.btnClose.TabIndex = 0;
        this.btnClose.Text = "&Zavřít";
        this.btnClose.UseVisualStyleBackColor = true;
        // 
        // txtData
        // 
        this.txtData.Dock = DockStyle.Fill;
        this.txtData.Location = new Point(0, 0);
        this.txtData.Multiline = true;
        this.txtData.Name = "txtData";
        this.txtData.ScrollBars = ScrollBars.Vertical;
        this.txtData.Size = new Size(624, 360);
        this.txtData.TabIndex = 0;
        this.txtData.KeyDown += new KeyEventHandler(this.txtData_KeyDown);
        // 
        // NotepadFrm
        // 
        this.AcceptButton = this.btnClose;
        this.AutoScaleDimensions = new SizeF(96F, 96F);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.BackColor = Color.FromArgb(237, 244, 255);
        this.CancelButton = this.btnClose;
        this.ClientSize = new Size(624, 411);
        this.Controls.Add(this.txtData);
        this.Controls.Add(this.pnlBottom);
        this.Name = "NotepadFrm";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Text";
        this.pnlBottom.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
