using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace valvivex.eNeschopenka.UI.Forms
{
    /// <summary>
    /// Okno přehledu neodeslaných podání; hostí CtnSeznam a předává mu uživatele, adresu serveru a filtr.
    /// </summary>
    [ComVisible(false)]
    public class SeznamFrm : Form
    {
        private readonly CtnSeznam ctnSeznam;

        public SeznamFrm(string xmlUser)
        {
            ctnSeznam = new CtnSeznam { Dock = DockStyle.Fill };
            Controls.Add(ctnSeznam);
            ClientSize = new Size(1280, 720);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "VALVIVEX eNeschopenka - přehled podání";
            ctnSeznam.XmlUser = xmlUser;
        }

        public string Uri
        {
            get => ctnSeznam.Uri;
            set => ctnSeznam.Uri = value;
        }

        public int UserId
        {
            get => ctnSeznam.UserId;
            set => ctnSeznam.UserId = value;
        }

        public void Filtr(XmlDocument filtr)
        {
            ctnSeznam.Filtr(filtr);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            ctnSeznam.Activated(this, ref e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            ctnSeznam.FormClosing(this, ref e);
            base.OnFormClosing(e);
        }
    }
}
