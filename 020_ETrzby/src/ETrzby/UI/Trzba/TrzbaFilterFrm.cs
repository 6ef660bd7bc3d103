/*
 * Edits a sale-record filter in a dialog on TrzbaFilterCtr (its lists loaded from the server); the filter's apply
 * button confirms the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ETrzby.Helpers;

namespace ETrzby.UI.Trzba
{
    internal class TrzbaFilterFrm : ETrzbyFormBase
    {
        private TrzbaFilterCtr trzbaFilterCtr1;
        private Button btnCancel;

        public TrzbaFilterFrm()
        {
            InitializeComponent();
        }

        public TrzbaFilter Filter
        {
            get => trzbaFilterCtr1.Filter;
            set => trzbaFilterCtr1.Filter = value;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                trzbaFilterCtr1.SetEicList(WebServiceHelper.Call_LoadEic());
                trzbaFilterCtr1.SetAuthUserList(WebServiceHelper.Call_LoadAuthUser());
                trzbaFilterCtr1.SetJednotkaList(WebServiceHelper.Call_LoadIdJednotky(Filter?.eic_popl));
                trzbaFilterCtr1.SetPokladnaList(WebServiceHelper.Call_LoadIdPokl(Filter?.eic_popl, Filter?.id_jednotky));
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void trzbaFilterCtr1_FilterApplyClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            trzbaFilterCtr1 = new TrzbaFilterCtr { Dock = DockStyle.Fill, Name = "trzbaFilterCtr1" };
            trzbaFilterCtr1.FilterApplyClick += trzbaFilterCtr1_FilterApplyClick;
            btnCancel = DialogLayout.Button("btnCancel", "Storno", DialogResult.Cancel);
            SuspendLayout();
            Controls.Add(trzbaFilterCtr1);
            DialogLayout.AddButtons(this, btnCancel);
            CancelButton = btnCancel;
            ClientSize = new Size(260, 520);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "TrzbaFilterFrm";
            Text = "Filtr tržeb";
            ResumeLayout(false);
        }
    }
}
