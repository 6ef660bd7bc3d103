/*
 * The common base of the card-payment forms: 96-DPI scaling, default size and font, and the class name as
 * the help key, on the form template with the card-payment module's settings.
 */
using System.Drawing;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;

namespace EPlatby.UI
{
	internal class EPlatbyFormBase : BaseFormTemplate<EPlatbyGuiParams>
	{
		public EPlatbyFormBase()
		{
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(290, 264);
			Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			Name = "EPlatbyFormBase";
			Text = "EPlatbyFormBase";
			HelpParam = GetType().Name;
		}
	}
}
