using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Dialog.Advert2 {
	using BaseParams = DocumentViewerBase.DocumentViewerBaseGuiParams;

	public partial class DocumentViewer {

		protected override void Dispose (bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent () {
			ComponentResourceManager resources=new ComponentResourceManager(typeof(DocumentViewer));
			webBrowser1=Activator.CreateInstance(Assembly.LoadWithPartialName("WebView, PublicKeyToken=78e00a37dbb6a03f").GetType("Dialog.Webview.WebviewControl")) as Control;
			this.btEsc=new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// webBrowser1
			//
			this.webBrowser1.Anchor=((AnchorStyles)((((AnchorStyles.Top|AnchorStyles.Bottom)
					|AnchorStyles.Left)
					|AnchorStyles.Right)));
			this.webBrowser1.Location=new Point(0, 0);
			this.webBrowser1.MinimumSize=new Size(200, 100);
			this.webBrowser1.Name="webBrowser1";
			this.webBrowser1.Size=new Size(882, 530);
			this.webBrowser1.TabIndex=0;
			// 
			// btEsc
			// 
			this.btEsc.Anchor=((AnchorStyles)(AnchorStyles.Bottom|AnchorStyles.Right));
			this.btEsc.DialogResult=DialogResult.Cancel;
			this.btEsc.Font=new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point,
						((byte)(238)));
			this.btEsc.ForeColor=Color.RoyalBlue;
			this.btEsc.Location=new Point(758, 535);
			this.btEsc.Name="btEsc";
			this.btEsc.Size=new Size(100, 27);
			this.btEsc.TabIndex=1;
			this.btEsc.Text="Zpět";
			this.btEsc.UseVisualStyleBackColor=true;
			// 
			// DocumentViewer
			// 
			this.AutoScaleDimensions=new SizeF(6F, 13F);
			this.AutoScaleMode=AutoScaleMode.Font;
			this.BackColor=Color.LightSteelBlue;
			this.CancelButton=this.btEsc;
			this.ClientSize=new Size(882, 566);
			this.Controls.Add(this.btEsc);
			this.Controls.Add(this.webBrowser1);
			this.Icon=((Icon)(resources.GetObject("$this.Icon")));
			this.Name="DocumentViewer";
			this.StartPosition=FormStartPosition.CenterParent;
			this.Text="Doplňující informace";
			this.WindowState=FormWindowState.Normal;
			this.ResumeLayout(false);
		}
		#endregion

		private IContainer components;
		private Control webBrowser1;
		private System.Windows.Forms.Button btEsc;
	}
}
