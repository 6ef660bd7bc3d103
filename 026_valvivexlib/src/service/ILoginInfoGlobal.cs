using System;

namespace valvivex.lib.service
{
    /// <summary>
    /// The login shared by all modules: the AIS user, database, client and computer.
    /// </summary>
    public interface ILoginInfoGlobal
    {
        string AisAuthUserId { get; }
        Guid AisDbId { get; }
        int AisUserId { get; }
        string ClientId { get; }
        string CompName { get; }
        string G2ExtendedInfo { get; }
    }
}
