using System;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVel.SQLServerDatabaseBackup.Remote.Actions;

namespace CymeVel.SQLServerDatabaseBackup.Remote.Actions
{
    /// <summary>
    /// Revomes database backup remote action
    /// </summary>
    public interface IRemoveDatabaseBackupRemoteAction : IRemoteAction, IDisposable
    {
        /// <summary>
        /// Gets the database backup id to be removed.
        /// </summary>
        UInt64 DatabaseBackupId { get; }
    }
}
