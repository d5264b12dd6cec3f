using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.CachedFileSystem;

namespace CymeVelCoreStructure.HighLevelLogic
{
    /// <summary>
    /// Queries the storage server answers for the user.
    /// </summary>
    public interface IUserQueriesFacade
    {
        /// <summary>
        /// Returns the server's id of the backup record of a database, or null when it has none.
        /// </summary>
        long? GetDatabaseBackupId(string server, string database);

        /// <summary>
        /// Returns the server's element at a remote path.
        /// </summary>
        IFileSystemHandle GetFileSystemHandle(CymeVelVisualRemotePath path);
    }
}
