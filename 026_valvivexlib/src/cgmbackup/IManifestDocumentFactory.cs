namespace cgmbackup
{
    /// <summary>
    /// Reads the manifest of a backup archive file.
    /// </summary>
    public interface IManifestDocumentFactory
    {
        IManifestDocument Create(string archivePath);
    }
}
