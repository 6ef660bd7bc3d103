/*
 * The GUI parameters of the bubble forms, shared by the whole process: the scaling factor the host
 * sets in percent (100 = normal), the critical-error resolver (the default one until the host sets
 * another) and the per-user preferences file in which the bubble keeps its position and size.
 */
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.UI.CriticalError;

namespace VALVIVEX.Tools.UI.Bubble
{
    public class BubbleGuiParams : IGuiParams
    {
        private static IUserPreferencesPersistor _userPreferencesPersistor;

        public static int FormScalingFactor { get; set; } = 100;

        public static ICriticalExceptionResolver CriticalExceptionResolver { get; set; } = new DefaultCriticalExceptionResolver();

        public static IUserPreferencesPersistor UserPreferencesPersistor
        {
            get => _userPreferencesPersistor ?? (_userPreferencesPersistor = new BubbleUserPreferences(BubbleUserPreferences.DefaultFileName));
            set => _userPreferencesPersistor = value;
        }

        float IGuiParams.CustomScalingFactor => FormScalingFactor / 100f;

        string IGuiParams.DefaultHelpUrl => null;

        ICriticalExceptionResolver IGuiParams.CriticalExceptionResolver => CriticalExceptionResolver;

        IUserPreferencesPersistor IGuiParams.UserPreferencesPersistor => UserPreferencesPersistor;
    }
}
