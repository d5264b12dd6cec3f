namespace CymeVelCoreStructure.FunctionalSubsystems.CachedFileSystem
{
    /// <summary>
    /// Element (file or folder) of the storage server's file system.
    /// </summary>
    public interface IFileSystemElement
    {
        /// <summary>
        /// Id of the element on the server; null when it does not exist there.
        /// </summary>
        long? DatabaseId { get; }
    }
}
