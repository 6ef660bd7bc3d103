/*
 * Holds a shared colour for the reverse-payment background.
 */
using System.Drawing;

namespace EPlatby.UI
{
	internal static class UIParams
	{
		public static Color ReversePaymentBackColor = Color.FromArgb(248, 219, 218);
	}
}
