namespace valvivex.eNeschopenka.UI.Forms.NeschopenkaDetail
{
    partial class DetailFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ctrNeschopenkaDetail = new valvivex.eNeschopenka.UI.Forms.NeschopenkaDetail.DetailCtn();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.Location = new System.Drawing.Point(893, 487);
            this.pnlContainer.Size = new System.Drawing.Size(0, 0);
            this.pnlContainer.Visible = false;
            // 
            // ctrNeschopenkaDetail
            // 
            this.ctrNeschopenkaDetail.BackColor = System.Drawing.Color.White;
            this.ctrNeschopenkaDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrNeschopenkaDetail.Location = new System.Drawing.Point(0, 0);
            this.ctrNeschopenkaDetail.Name = "ctrNeschopenkaDetail";
            this.ctrNeschopenkaDetail.Size = new System.Drawing.Size(870, 552);
            this.ctrNeschopenkaDetail.TabIndex = 1;
            // 
            // NeschopenkaDetailFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(870, 552);
            this.Controls.Add(this.ctrNeschopenkaDetail);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.HelpButtonVisible = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "NeschopenkaDetailFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "eNeschopenka";
            this.Controls.SetChildIndex(this.pnlContainer, 0);
            this.Controls.SetChildIndex(this.ctrNeschopenkaDetail, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private DetailCtn ctrNeschopenkaDetail;
    }
}
