/*
 * Adapts the module-wide ModuleSettings to the IGuiParams contract that the form base uses. Every
 * property reads the setting at the moment it is asked for, so changes take effect without
 * copying.
 */
using VALVIVEX.Tools;
using VALVIVEX.Tools.UI.Common;

namespace ETrzby.UI
{
	/// <summary>
	/// Describes the parameters for GUI.
	/// </summary>
	internal class ETrzbyGuiParams : IGuiParams
	{
		/// <summary>
		/// Custom scaling factor for forms.
		/// </summary>
		public float CustomScalingFactor
		{
			// Turns a percentage into a factor. Example: 125 gives 1.25, and 100 leaves forms at
			// their designed size.
			get { return ModuleSettings.FormScalingFactor / 100f; }
		}

		/// <summary>
		/// Default URL for HTML help.
		/// </summary>
		public string DefaultHelpUrl
		{
			get { return ModuleSettings.DefaultHelpUrl; }
		}

		/// <summary>
		/// Gets an implementation of the <see cref="ICriticalExceptionResolver"/> interface used by GUI widgets. If <c>null</c>, the critical exception is handled within GUI widgets.
		/// </summary>
		public ICriticalExceptionResolver CriticalExceptionResolver
		{
			// Passes the setting through unchanged, so a null setting reaches the widgets as null.
			get { return ModuleSettings.CriticalExceptionResolver; }
		}

		/// <summary>
		/// Gets an implementation of the <see cref="IUserPreferencesPersistor"/> interface used by GUI widgets for storing / retrieving user preferences. 
		/// If <c>null</c>, in-process store will be used.
		/// </summary>
		public IUserPreferencesPersistor UserPreferencesPersistor
		{
			get { return ModuleSettings.UserPreferences; }
		}
	}
}
