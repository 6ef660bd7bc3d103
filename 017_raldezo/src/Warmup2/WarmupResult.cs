/*
 * Empty class with only a parameterless constructor; it holds no state.
 */
namespace raldezo.Warmup2
{
    public class WarmupResult
    {
        public WarmupResult()
        {
        }
    }
}
