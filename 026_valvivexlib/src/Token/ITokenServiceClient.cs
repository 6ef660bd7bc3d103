using System;

namespace valvivex.lib.Token
{
    /// <summary>
    /// How the host hands its token service to a module.
    /// </summary>
    public interface ITokenServiceClient
    {
        bool CanUseService(Version version, string moduleName);

        void InvokeMember(object starter);
    }
}
