using System;
using CymeVel.SQLServerDatabaseBackup.Remote.Actions;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.RemoteCommunication.Actions.Upload;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;

namespace CymeVel.SQLServerDatabaseBackup.Remote
{
    /// <summary>
    /// Creates communication with remote host for database backup logic
    /// </summary>
    public interface IDBBackupRemoteActionsFactory
    {
        /// <summary>
        /// Creates empty file in the provided prestagingStorage
        /// </summary>
        /// <param name="parentId">parent identifier for the new element</param>
        /// <param name="fileName">Backup file name</param>
        /// <param name="fileSize">Size in bytes</param>
        /// <param name="localModificationDate">Date of file</param>
        /// <param name="attributes">For the future - file attributes description</param>
        /// <param name="contentType">Content type of the file</param>
        /// <param name="localFileStream">Local file stream</param>
        /// <param name="remotefileDescription">Remote file description</param>
        /// <param name="backupInfoIdOnServer">The backup information id on server.</param>
        /// <param name="backupComment">The backup comment.</param>
        /// <param name="type">The type.</param>
        IAddRemoteAction CreateAddDatabaseBackupAction(long parentId, string fileName, long fileSize, DateTime localModificationDate, 
            byte attributes, string contentType,System.IO.FileStream localFileStream, RemoteFileDescription remotefileDescription,
            long backupInfoIdOnServer, string backupComment, DBBackupType type);

        /// <summary>
        /// Create a call establishing database backup
        /// </summary>
        ISetUpDatabaseBackupRemoteAction CreateSetUpDatabaseBackup(string userSid, string serverName, string databaseName,
            UInt32 maxBackupsAmount, string scheduleName);

        /// <summary>
        /// Create database backup on server remove action
        /// </summary>
        IRemoveDatabaseBackupRemoteAction CreateRemoveDatabaseBackup(ulong backupId);

        /// <summary>
        /// Create database backup on server update action
        /// </summary>
        IUpdateDatabaseBackupRemoteAction CreateUpdateDatabaseBackup(ulong backupId, uint maxBackupLimit);

        /// <summary>
        /// Create database backup update schedule action
        /// </summary>
        IRemoteAction CreateUpdateDbBackupScheduleAction(ulong backupId, string scheduleName);
    }
}
