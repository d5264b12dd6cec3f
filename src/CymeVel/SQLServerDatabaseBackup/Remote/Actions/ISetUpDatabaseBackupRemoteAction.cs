using System;
using CymeVelCoreStructure.RemoteCommunication.Actions;

namespace CymeVel.SQLServerDatabaseBackup.Remote.Actions
{
    /// <summary>
    /// Creates database backup on the server action.
    /// </summary>
    public interface ISetUpDatabaseBackupRemoteAction : IRemoteAction, IDisposable
    {
        /// <summary>
        /// Gets the name of the server.
        /// </summary>
        string ServerName { get; }
        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        string DatabaseName { get; }
        /// <summary>
        /// Gets the max backups amount on server.
        /// </summary>
        UInt32 MaxBackupsAmountOnServer { get; }
        /// <summary>
        /// Gets the database backup id.
        /// </summary>
        long DatabaseBackupId { get; }
    }
}
