/*
 * Holds one name and value pair exposed through ITokenMarketingAttr.
 */
namespace raldezo.Tokeny
{
    internal class TokenMarketingAttr : ITokenMarketingAttr
    {
        public string Name { get; set; }
        public string Value { get; set;}
    }
}
