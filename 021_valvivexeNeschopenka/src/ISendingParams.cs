using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Označuje parametry, se kterými se zpráva odesílá (SenderParams, ParamsWriter).
    /// </summary>
    [ComVisible(false)]
    public interface ISendingParams
    {
    }
}
