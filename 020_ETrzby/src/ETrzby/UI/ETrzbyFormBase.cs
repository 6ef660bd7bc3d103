/*
 * Serves as the common base for the module's forms. It sets up 96-DPI automatic scaling, a default
 * size and font, and a help key. The help key starts as the runtime type's name. The
 * ShouldSerialize/Reset pair makes the designer store it only when a form sets a different key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VALVIVEX.Tools.UI.Common;

namespace ETrzby.UI
{
	/// <summary>
	/// Base class for all eTrzby forms.
	/// </summary>
	internal class ETrzbyFormBase : BaseFormTemplate <ETrzbyGuiParams>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ETrzbyFormBase()
		{
			// base
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			ClientSize = new System.Drawing.Size(290, 264);
			Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238))); 
			// 
			// FormBase
			// 
			Name = "FormBase";
			Text = "FormBase";
			// GetType() already returns the most-derived type inside this base constructor, so
			// each derived form gets its own class name as its help key.
			ResetHelpParam();
		}

		#region Dialog Help

		/// <summary>
		/// Determines whether HelpParam should be serialized to designer file or not.
		/// </summary>
		/// <returns><c>true</c> if HelpParam has custom value. Otherwise <c>false</c>.</returns>
		protected virtual bool ShouldSerializeHelpParam()
		{
			// Returns false for a form whose key still equals its class name, so that value is not
			// written to the designer file.
			return HelpParam != GetType().Name;
		}

		/// <summary>
		/// Resets the original value for HelpParam property.
		/// </summary>
		protected virtual void ResetHelpParam()
		{
			HelpParam = GetType().Name;
		}

		#endregion
	}
}
