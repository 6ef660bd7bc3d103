/*
 * Declares the configuration kinds and read-only interfaces for configurations: IPCD and
 * IAmicusClientConfig extend the base interface, IPCDClientConfig builds on IPCD, and
 * IPCDCentralUpgradePublish stands alone.
 */
using System;
using System.IO;
using Dialog;

namespace Dialog
{
    #region Enum definitions 

    /// <summary>
    /// Each member has an explicit value, so reordering members keeps their numbers.
    /// </summary>
    public enum ConfigType
    {
        PCDLocal = 0,
        PCDDcomClient = 1,
        PCDCacheClient = 2,
        PCDDcomServer = 3,
        AmicusServer = 4,
        AmicusClient = 5,
    }

    #endregion

    /// <summary>
    /// Represents a base level config
    /// </summary>
    public interface ISolneNixConfig
    {
        string ProductCode { get; }
        ConfigType Type { get; }
    };

    public interface IPCD : ISolneNixConfig
    {
        string Directory { get; }
    }

    public interface IPCDClientConfig : IPCD, ISolneNixConfig
    {
        bool IsCentralUpgrade { get; }
        string CentralUpgradeDir { get; }
    };

    /// <summary>
    /// Extends no other interface, so implementing only this gives no ProductCode or Type.
    /// </summary>
    public interface IPCDCentralUpgradePublish
    {
        bool IsCentralUpgradePublish { get; }
        string CentralUpgradePublishDir { get; }
    }

    public interface IAmicusClientConfig : ISolneNixConfig
    {
        string ServerDirectory { get; }
    };
}
