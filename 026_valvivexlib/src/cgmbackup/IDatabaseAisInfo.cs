using System;

namespace cgmbackup
{
    /// <summary>
    /// The AIS (business application) a backed-up database belongs to.
    /// </summary>
    public interface IDatabaseAisInfo
    {
        string AisType { get; }
        Uri AisUrl { get; }
    }
}
