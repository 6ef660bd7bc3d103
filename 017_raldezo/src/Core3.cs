using valvivex.lib.cgmserver;

namespace raldezo
{
    /// <summary>
    /// Core s volitelnou HTTP metodou (např. GET pro servercore/G2/GetAisList).
    /// </summary>
    internal class Core3 : Core, ICgmserverInvokerExtendedCore1
    {
        public Core3(Client client) : base(client)
        {
        }

        public string HttpMethod { get; set; }
    }
}
