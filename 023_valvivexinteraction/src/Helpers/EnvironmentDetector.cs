/*
 * Wraps the static army check behind IEnvironmentDetector and exposes one shared instance, so
 * contracts can be given another detector.
 */
using valvivex.interaction.Interfaces;
using valvivex.interaction.Helpers;

namespace valvivex.interaction.Helpers
{
    class EnvironmentDetector : IEnvironmentDetector
    {
        // Wrapped Singleton object:
        internal static IEnvironmentDetector Default { get; } = new EnvironmentDetector();

        public bool IsArmy()
        {
            return Helper.ThisIsArmy();
        }
    }
}
