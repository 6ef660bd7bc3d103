/*
 * Hosts a DetailCtn control that fills the form and passes a grid row to it through LoadData. The
 * form's caption changes when the control raises OnChangeShortName with a short name. The
 * constructor subscribes to that event after InitializeComponent has created the control, and
 * OnShown forwards the shown notification to the control once the base handling has run. Saving
 * and restoring user preferences go through the base form; any exception is logged and the caller
 * receives null instead.
 */
using System;
using System.Windows.Forms;

using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Tools;
using valvivex.eNeschopenka.Tools.UI.Common;
using System.Runtime.InteropServices;
using System.Drawing;
using valvivex.eNeschopenka.Properties;

namespace valvivex.eNeschopenka.UI.Forms.NeschopenkaDetail
{
    [ComVisible(false)]
    public partial class DetailFrm : GraphicBaseFrm
    {
        private UserProperties _userProperties { get; set; }

        private UserProperties UserProperties
        {
            get { return _userProperties; }
            set { _userProperties = value; }
        }

        #region Caption
        /// <summary>
        /// Backing value for Caption. It starts as a fixed title and is replaced with "Detail
        /// podání " plus the short name whenever the control reports one.
        /// </summary>
        private string caption = "Detail podání na ČSSZ";
        public override string Caption
        {
            get
            {
                return caption;
            }
        }
        #endregion

        #region HeaderBitmap
        public override Bitmap HeaderBitmap
        {
            get
            {
                return Resources.HeaderColor;
            }
        }
        #endregion

        #region Footer
        public override string Footer
        {
            get
            {
                return "";
            }
        }
        #endregion

        #region NeschopenkaDetailFrm
        public DetailFrm() : base(UIHelper.FormScalingFactor)
        {
            InitializeComponent();
            // This must follow InitializeComponent, because ctrNeschopenkaDetail is created there;
            // subscribing earlier would dereference null.
            ctrNeschopenkaDetail.OnChangeShortName += new EventHandler<StringArgs>(CtrNeschopenkaDetail_OnChangeShortName);
        }

        private void CtrNeschopenkaDetail_OnChangeShortName(object sender, StringArgs e)
        {
            caption = "Detail podání " + e.Value;
            // Refresh repaints the form so the changed Caption value is read again.
            this.Refresh();
        }

        /// <summary>
        /// Disposes and clears the child control before base disposal; from then on LoadData does
        /// nothing because of its null-conditional call.
        /// </summary>
        public void Dispose()
        {
            ctrNeschopenkaDetail.Dispose();
            ctrNeschopenkaDetail = null;
            base.Dispose();
        }


        public void LoadData(SeznamGridRecord rowData)
        {
            // The null-conditional call makes this a no-op once Dispose has cleared the control.
            ctrNeschopenkaDetail?.LoadData(rowData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Runs after base.OnShown, so the control reacts only once the form's own shown
            // handling is complete.
            ctrNeschopenkaDetail.OnShown();
        }

        #endregion

        #region Save/Restore

        protected override FormPreferencesWrapper SaveUserPreferences()
        {
            Logger.Method();
            // Stays null if the base call throws, and that null is what the caller receives.
            FormPreferencesWrapper tFormPreferences = null;
            try
            {
                tFormPreferences = base.SaveUserPreferences();
                // Save runs only when the base call returned a wrapper.
                tFormPreferences?.Save();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
            }
            Logger.Result();
            return tFormPreferences;
        }

        protected override FormPreferencesWrapper RestoreUserPreferences()
        {
            Logger.Method();
            FormPreferencesWrapper tFormPreferences = null;
            try
            {
                // A failure here is logged and turned into a null result instead of propagating.
                tFormPreferences = base.RestoreUserPreferences();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
            }
            Logger.Result();
            return tFormPreferences;
        }

        #endregion
    }
}
