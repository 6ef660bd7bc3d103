using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
    /// <summary>
    /// Základ informačního okna: panel obsahu (s obrázkem a zprávou, případně nastavením dávky) a panel tlačítek
    /// s tlačítkem OK; místní nabídka zkopíruje sdělení do schránky.
    /// </summary>
    [ComVisible(false)]
    internal class InformationMessageBoxBase : Form
    {
        protected Panel pnlContent;
        protected Panel pnlBatchSettings;
        protected Panel pnlImageMessage;
        protected Panel pnlButtons;
        protected Button btnOK;
        protected PictureBox pictureBox1;

        public InformationMessageBoxBase()
        {
            pnlContent = new Panel { Dock = DockStyle.Fill, Padding = new Padding(6) };
            pnlBatchSettings = new Panel { Dock = DockStyle.Fill };
            pnlImageMessage = new Panel { Dock = DockStyle.Fill };
            pictureBox1 = new PictureBox { Dock = DockStyle.Left, Width = 48, Image = SystemIcons.Information.ToBitmap(), SizeMode = PictureBoxSizeMode.CenterImage };
            pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            btnOK = new Button { Text = "&OK", DialogResult = DialogResult.OK, Size = new Size(75, 25), Visible = false };

            pnlImageMessage.Controls.Add(pictureBox1);
            pnlBatchSettings.Controls.Add(pnlImageMessage);
            pnlContent.Controls.Add(pnlBatchSettings);
            pnlButtons.Controls.Add(btnOK);
            Controls.Add(pnlContent);
            Controls.Add(pnlButtons);

            var menu = new ContextMenuStrip();
            menu.Items.Add("Kopírovat sdělení", null, OnClick_kopirovatZdeleniToolStripMenuItem);
            ContextMenuStrip = menu;
            AcceptButton = btnOK;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected virtual void OnClick_kopirovatZdeleniToolStripMenuItem(object sender, EventArgs e)
        {
        }
    }
}
