/*
 * Holds a product, code and count exposed through ITokenModule.
 */
namespace raldezo.Tokeny
{
    internal class TokenModule : ITokenModule
    {
        public string Product { get; set; }
        public string Code { get; set; }
        public int Count { get; set; }
    }
}
