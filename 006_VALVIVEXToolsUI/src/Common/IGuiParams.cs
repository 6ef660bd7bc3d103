/*
 * The settings a BaseFormTemplate<T> form takes from its parameter type T: the custom scaling
 * factor, the default help URL, the resolver for critical errors and the per-user preferences store.
 */
namespace VALVIVEX.Tools.UI.Common
{
    public interface IGuiParams
    {
        float CustomScalingFactor { get; }

        string DefaultHelpUrl { get; }

        ICriticalExceptionResolver CriticalExceptionResolver { get; }

        IUserPreferencesPersistor UserPreferencesPersistor { get; }
    }
}
