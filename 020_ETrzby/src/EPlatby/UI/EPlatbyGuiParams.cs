/*
 * Supplies the UI layer's parameters by forwarding each one to the module settings.
 */
using VALVIVEX.Tools;
using VALVIVEX.Tools.UI.Common;

namespace EPlatby.UI
{
	internal class EPlatbyGuiParams : IGuiParams
	{
		/// <summary>
		/// The setting holds a percentage, so 125 becomes a scaling factor of 1.25.
		/// </summary>
		public float CustomScalingFactor => EPlatbyModuleSettings.FormScalingFactor / 100F;

		public string DefaultHelpUrl => EPlatbyModuleSettings
			.DefaultHelpUrl;

		public ICriticalExceptionResolver CriticalExceptionResolver => EPlatbyModuleSettings
			.CriticalExceptionResolver;

		public IUserPreferencesPersistor UserPreferencesPersistor => EPlatbyModuleSettings
			.UserPreferences;
	}
}
