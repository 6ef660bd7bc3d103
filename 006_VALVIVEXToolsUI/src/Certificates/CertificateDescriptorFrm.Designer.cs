namespace VALVIVEX.Tools.UI.Certificates
{
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Security;
    using VALVIVEX.Tools.UI.Common;

    partial class CertificateDescriptorFrm
    {
        private System.ComponentModel.IContainer components = null;
        private Panel pnlButtons;
        private Button btnClose;
        private Panel pnlMain;
        private TextBox txtSubject;
        private Label lblSubject;
        private Label lblCaption;
        private RoundCornerPanel pnlCertificateProperties;
        private CertificateDescriptorWrapperCmp certificateDescriptorCmp;
        private TextBox txtEnhancedKeyUsage;
        private Label lblEnhancedKeyUsage;
        private TextBox txtKeyUsage;
        private Label lblKeyUsage;
        private TextBox txtNotAfter;
        private Label lblNotAfter;
        private TextBox txtNotBefore;
        private Label lblNotBefore;
        private TextBox txtSerialNumber;
        private Label lblSerialNumber;
        private TextBox txtIssuer;
        private Label lblIssuer;
        private TextBox txtFriendlyName;
        private Label lblFriendlyName;
        private Label lblHasPrivateKey;
        private TextBox txtThumbprint;
        private Label lblThumbprint;
        private CheckBox chbHasPrivateKey;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateDescriptorFrm));
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnlCertificateProperties = new VALVIVEX.Tools.UI.Common.RoundCornerPanel();
            this.chbHasPrivateKey = new System.Windows.Forms.CheckBox();
            this.certificateDescriptorCmp = new VALVIVEX.Tools.UI.Certificates.CertificateDescriptorWrapperCmp();
            this.txtFriendlyName = new System.Windows.Forms.TextBox();
            this.lblFriendlyName = new System.Windows.Forms.Label();
            this.lblHasPrivateKey = new System.Windows.Forms.Label();
            this.txtThumbprint = new System.Windows.Forms.TextBox();
            this.lblThumbprint = new System.Windows.Forms.Label();
            this.txtEnhancedKeyUsage = new System.Windows.Forms.TextBox();
            this.lblEnhancedKeyUsage = new System.Windows.Forms.Label();
            this.txtKeyUsage = new System.Windows.Forms.TextBox();
            this.lblKeyUsage = new System.Windows.Forms.Label();
            this.txtNotAfter = new System.Windows.Forms.TextBox();
            this.lblNotAfter = new System.Windows.Forms.Label();
            this.txtNotBefore = new System.Windows.Forms.TextBox();
            this.lblNotBefore = new System.Windows.Forms.Label();
            this.txtSerialNumber = new System.Windows.Forms.TextBox();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.txtIssuer = new System.Windows.Forms.TextBox();
            this.lblIssuer = new System.Windows.Forms.Label();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            this.pnlButtons.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlCertificateProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            this.pnlButtons.Controls.Add(this.btnClose);
            this.pnlButtons.Name = "pnlButtons";
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // pnlMain
            // 
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Controls.Add(this.pnlCertificateProperties);
            this.pnlMain.Controls.Add(this.lblCaption);
            this.pnlMain.Name = "pnlMain";
            // 
            // pnlCertificateProperties
            // 
            resources.ApplyResources(this.pnlCertificateProperties, "pnlCertificateProperties");
            this.pnlCertificateProperties.BackColor = System.Drawing.Color.White;
            this.pnlCertificateProperties.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(141)))), ((int)(((byte)(197)))), ((int)(((byte)(230)))));
            this.pnlCertificateProperties.Controls.Add(this.chbHasPrivateKey);
            this.pnlCertificateProperties.Controls.Add(this.txtFriendlyName);
            this.pnlCertificateProperties.Controls.Add(this.lblFriendlyName);
            this.pnlCertificateProperties.Controls.Add(this.lblHasPrivateKey);
            this.pnlCertificateProperties.Controls.Add(this.txtThumbprint);
            this.pnlCertificateProperties.Controls.Add(this.lblThumbprint);
            this.pnlCertificateProperties.Controls.Add(this.txtEnhancedKeyUsage);
            this.pnlCertificateProperties.Controls.Add(this.lblEnhancedKeyUsage);
            this.pnlCertificateProperties.Controls.Add(this.txtKeyUsage);
            this.pnlCertificateProperties.Controls.Add(this.lblKeyUsage);
            this.pnlCertificateProperties.Controls.Add(this.txtNotAfter);
            this.pnlCertificateProperties.Controls.Add(this.lblNotAfter);
            this.pnlCertificateProperties.Controls.Add(this.txtNotBefore);
            this.pnlCertificateProperties.Controls.Add(this.lblNotBefore);
            this.pnlCertificateProperties.Controls.Add(this.txtSerialNumber);
            this.pnlCertificateProperties.Controls.Add(this.lblSerialNumber);
            this.pnlCertificateProperties.Controls.Add(this.txtIssuer);
            this.pnlCertificateProperties.Controls.Add(this.lblIssuer);
            this.pnlCertificateProperties.Controls.Add(this.txtSubject);
            this.pnlCertificateProperties.Controls.Add(this.lblSubject);
            this.pnlCertificateProperties.Name = "pnlCertificateProperties";
            // 
            // chbHasPrivateKey
            // 
            resources.ApplyResources(this.chbHasPrivateKey, "chbHasPrivateKey");
            this.chbHasPrivateKey.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.certificateDescriptorCmp, "HasPrivateKey", true));
            this.chbHasPrivateKey.Name = "chbHasPrivateKey";
            this.chbHasPrivateKey.TabStop = false;
            this.chbHasPrivateKey.UseVisualStyleBackColor = true;
            // 
            // txtFriendlyName
            // 
            resources.ApplyResources(this.txtFriendlyName, "txtFriendlyName");
            this.txtFriendlyName.BackColor = System.Drawing.Color.White;
            this.txtFriendlyName.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "FriendlyName", true));
            this.txtFriendlyName.Name = "txtFriendlyName";
            this.txtFriendlyName.ReadOnly = true;
            this.txtFriendlyName.TabStop = false;
            // 
            // lblFriendlyName
            // 
            resources.ApplyResources(this.lblFriendlyName, "lblFriendlyName");
            this.lblFriendlyName.Name = "lblFriendlyName";
            // 
            // lblHasPrivateKey
            // 
            resources.ApplyResources(this.lblHasPrivateKey, "lblHasPrivateKey");
            this.lblHasPrivateKey.Name = "lblHasPrivateKey";
            // 
            // txtThumbprint
            // 
            resources.ApplyResources(this.txtThumbprint, "txtThumbprint");
            this.txtThumbprint.BackColor = System.Drawing.Color.White;
            this.txtThumbprint.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "Thumbprint", true));
            this.txtThumbprint.Name = "txtThumbprint";
            this.txtThumbprint.ReadOnly = true;
            this.txtThumbprint.TabStop = false;
            // 
            // lblThumbprint
            // 
            resources.ApplyResources(this.lblThumbprint, "lblThumbprint");
            this.lblThumbprint.Name = "lblThumbprint";
            // 
            // txtEnhancedKeyUsage
            // 
            resources.ApplyResources(this.txtEnhancedKeyUsage, "txtEnhancedKeyUsage");
            this.txtEnhancedKeyUsage.BackColor = System.Drawing.Color.White;
            this.txtEnhancedKeyUsage.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "EnhancedKeyUsage", true));
            this.txtEnhancedKeyUsage.Name = "txtEnhancedKeyUsage";
            this.txtEnhancedKeyUsage.ReadOnly = true;
            this.txtEnhancedKeyUsage.TabStop = false;
            // 
            // lblEnhancedKeyUsage
            // 
            resources.ApplyResources(this.lblEnhancedKeyUsage, "lblEnhancedKeyUsage");
            this.lblEnhancedKeyUsage.Name = "lblEnhancedKeyUsage";
            // 
            // txtKeyUsage
            // 
            resources.ApplyResources(this.txtKeyUsage, "txtKeyUsage");
            this.txtKeyUsage.BackColor = System.Drawing.Color.White;
            this.txtKeyUsage.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "KeyUsage", true));
            this.txtKeyUsage.Name = "txtKeyUsage";
            this.txtKeyUsage.ReadOnly = true;
            this.txtKeyUsage.TabStop = false;
            // 
            // lblKeyUsage
            // 
            resources.ApplyResources(this.lblKeyUsage, "lblKeyUsage");
            this.lblKeyUsage.Name = "lblKeyUsage";
            // 
            // txtNotAfter
            // 
            resources.ApplyResources(this.txtNotAfter, "txtNotAfter");
            this.txtNotAfter.BackColor = System.Drawing.Color.White;
            this.txtNotAfter.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "NotAfter", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "G"));
            this.txtNotAfter.Name = "txtNotAfter";
            this.txtNotAfter.ReadOnly = true;
            this.txtNotAfter.TabStop = false;
            // 
            // lblNotAfter
            // 
            resources.ApplyResources(this.lblNotAfter, "lblNotAfter");
            this.lblNotAfter.Name = "lblNotAfter";
            // 
            // txtNotBefore
            // 
            resources.ApplyResources(this.txtNotBefore, "txtNotBefore");
            this.txtNotBefore.BackColor = System.Drawing.Color.White;
            this.txtNotBefore.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "NotBefore", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "G"));
            this.txtNotBefore.Name = "txtNotBefore";
            this.txtNotBefore.ReadOnly = true;
            this.txtNotBefore.TabStop = false;
            // 
            // lblNotBefore
            // 
            resources.ApplyResources(this.lblNotBefore, "lblNotBefore");
            this.lblNotBefore.Name = "lblNotBefore";
            // 
            // txtSerialNumber
            // 
            resources.ApplyResources(this.txtSerialNumber, "txtSerialNumber");
            this.txtSerialNumber.BackColor = System.Drawing.Color.White;
            this.txtSerialNumber.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "SerialNumber", true));
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.ReadOnly = true;
            this.txtSerialNumber.TabStop = false;
            // 
            // lblSerialNumber
            // 
            resources.ApplyResources(this.lblSerialNumber, "lblSerialNumber");
            this.lblSerialNumber.Name = "lblSerialNumber";
            // 
            // txtIssuer
            // 
            resources.ApplyResources(this.txtIssuer, "txtIssuer");
            this.txtIssuer.BackColor = System.Drawing.Color.White;
            this.txtIssuer.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "Issuer", true));
            this.txtIssuer.Name = "txtIssuer";
            this.txtIssuer.ReadOnly = true;
            this.txtIssuer.TabStop = false;
            // 
            // lblIssuer
            // 
            resources.ApplyResources(this.lblIssuer, "lblIssuer");
            this.lblIssuer.Name = "lblIssuer";
            // 
            // txtSubject
            // 
            resources.ApplyResources(this.txtSubject, "txtSubject");
            this.txtSubject.BackColor = System.Drawing.Color.White;
            this.txtSubject.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.certificateDescriptorCmp, "Subject", true));
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.ReadOnly = true;
            this.txtSubject.TabStop = false;
            // 
            // lblSubject
            // 
            resources.ApplyResources(this.lblSubject, "lblSubject");
            this.lblSubject.Name = "lblSubject";
            // 
            // lblCaption
            // 
            resources.ApplyResources(this.lblCaption, "lblCaption");
            this.lblCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(160)))));
            this.lblCaption.Name = "lblCaption";
            // 
            // CertificateDescriptorFrm
            // 
            this.AcceptButton = this.btnClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CertificateDescriptorFrm";
            this.ShowInTaskbar = false;
            this.pnlButtons.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlCertificateProperties.ResumeLayout(false);
            this.pnlCertificateProperties.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
