/*
 * Wraps a CertificateRulesCtrl in a titled group box and passes its configuration and current rule
 * straight through as properties. The inner control's RefreshRequested event is raised again from
 * this control, so owners subscribe here rather than to the inner control.
 */
namespace ETrzby.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using ETrzbyServerServiceReference;

    internal class ServerConfigurationCtrl : UserControl
    {
        #region Designer Fields

        private IContainer components;
        private GroupBox gbCertificates;
        private CertificateRulesCtrl certificateRulesCtrl;

        #endregion

        #region Konstruktory

        public ServerConfigurationCtrl()
            : base()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get and set go straight to the inner rules control; nothing is stored here.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ETrzbyServerServiceReference.ServerConfigurationType Configuration
        {
            get
            {
                return this.certificateRulesCtrl.Configuration;
            }
            set
            {
                this.certificateRulesCtrl.Configuration = value;
            }
        }

        /// <summary>
        /// Read-only view of the rule that the inner control has current.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CertificateAssignmentRuleType CurrentRule
        {
            get 
            {
                return this.certificateRulesCtrl.CurrentRule;
            }
        }
        #endregion

        #region Redirect Events

        /// <summary>
        /// Raised whenever the inner rules control raises its own RefreshRequested, with this
        /// control as sender. With no subscribers nothing happens.
        /// </summary>
        public event System.EventHandler RefreshRequested;

        protected virtual void OnRefreshRequested(EventArgs e)
        {
            if (RefreshRequested != null)
            {
                RefreshRequested(this, e);
            }
        }
        #endregion

        private void certificateRulesCtrl_RefreshRequested(object sender, System.EventArgs e)
        {
            OnRefreshRequested(e);
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, the only wiring is the subscription that forwards RefreshRequested.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbCertificates = new GroupBox();
            this.certificateRulesCtrl = new CertificateRulesCtrl();
            this.gbCertificates.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbCertificates
            // 
            this.gbCertificates.Controls.Add(this.certificateRulesCtrl);
            this.gbCertificates.Dock = DockStyle.Fill;
            this.gbCertificates.Location = new Point(0, 0);
            this.gbCertificates.Name = "gbCertificates";
            this.gbCertificates.Size = new Size(469, 260);
            this.gbCertificates.TabIndex = 0;
            this.gbCertificates.TabStop = false;
            this.gbCertificates.Text = "Konfigurovaná pravidla pro výběr certifikátu k tržbě";
            // 
            // certificateRulesCtrl
            // 
            this.certificateRulesCtrl.Dock = DockStyle.Fill;
            this.certificateRulesCtrl.Location = new Point(3, 16);
            this.certificateRulesCtrl.Name = "certificateRulesCtrl";
            this.certificateRulesCtrl.Size = new Size(463, 241);
            this.certificateRulesCtrl.TabIndex = 0;
            this.certificateRulesCtrl.RefreshRequested += new System.EventHandler(this.certificateRulesCtrl_RefreshRequested);
            // 
            // ServerConfigurationCtrl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.gbCertificates);
            this.Name = "ServerConfigurationCtrl";
            this.Size = new Size(469, 260);
            this.gbCertificates.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
