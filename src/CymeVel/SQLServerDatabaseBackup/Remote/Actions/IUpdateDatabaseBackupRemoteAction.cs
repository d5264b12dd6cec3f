using System;
using CymeVelCoreStructure.RemoteCommunication.Actions;

namespace CymeVel.SQLServerDatabaseBackup.Remote.Actions
{
    /// <summary>
    /// Updates database backup remote action
    /// </summary>
    public interface IUpdateDatabaseBackupRemoteAction : IRemoteAction, IDisposable
    {
        /// <summary>
        /// Gets the database backup id to be updated.
        /// </summary>
        UInt64 DatabaseBackupId { get; }
        /// <summary>
        /// Gets the max backup limit.
        /// </summary>
        UInt32 MaxBackupLimit { get; }
    }
}
