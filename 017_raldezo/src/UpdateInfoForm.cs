using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace raldezo
{
    /// <summary>
    /// Nabídka aktualizace: vypíše opravy (hotfixInfo) z výsledku kontroly aktualizací a zeptá se,
    /// zda je nainstalovat (DialogResult.Yes) nebo ne (DialogResult.No).
    /// </summary>
    public class UpdateInfoForm : Form
    {
        public UpdateInfoForm(XmlElement hotfixResult, string productName)
        {
            Text = productName;
            ClientSize = new Size(560, 280);
            StartPosition = FormStartPosition.CenterParent;
            var label = new Label { Dock = DockStyle.Top, Height = 28, Text = "Jsou k dispozici aktualizace. Chcete je nyní nainstalovat?" };
            var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, Font = new Font(FontFamily.GenericMonospace, 9f) };
            foreach (var hotfix in new UpdateInfo(hotfixResult).Hotfixes)
            {
                list.Items.Add(hotfix.ToString());
            }
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            var no = new Button { Text = "&Ne", DialogResult = DialogResult.No };
            var yes = new Button { Text = "&Ano", DialogResult = DialogResult.Yes };
            buttons.Controls.Add(no);
            buttons.Controls.Add(yes);
            Controls.Add(list);
            Controls.Add(label);
            Controls.Add(buttons);
            AcceptButton = yes;
            CancelButton = no;
        }
    }
}
