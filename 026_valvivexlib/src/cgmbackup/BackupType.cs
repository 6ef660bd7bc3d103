namespace cgmbackup
{
    /// <summary>
    /// What a backup archive holds (the backupType attribute of its manifest).
    /// </summary>
    public enum BackupType
    {
        Database,
        ServerConfig
    }
}
