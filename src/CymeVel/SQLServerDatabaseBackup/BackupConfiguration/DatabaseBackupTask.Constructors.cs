using System;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;

namespace CymeVel.SQLServerDatabaseBackup.BackupConfiguration
{
    public partial class DatabaseBackupTask
    {
        /// <summary>
        /// Creates a task from its stored values.
        /// </summary>
        public DatabaseBackupTask(long id, string server, string databaseName, AuthenticationType authenticationType,
            string login, string password, long scheduleId, CymeVelVisualRemotePath targetRemotePath, string temporaryLocalPath,
            DateTime? lastBackupStartTime, DateTime? lastBackupTime, bool forceFullBackup, uint maxIncrementalBackupsAmount,
            long? backupInfoIdOnServer, bool compression, bool encryption, long? credentialsId, decimal? lastCheckpointLsn)
        {
            BackupTaskId = id;
            Server = server;
            DatabaseName = databaseName;
            AuthenticationType = authenticationType;
            Login = login;
            Password = password;
            ScheduleId = scheduleId;
            TargetRemotePath = targetRemotePath;
            TemporaryLocalPath = temporaryLocalPath;
            LastBackupStartTime = lastBackupStartTime;
            LastBackupTime = lastBackupTime;
            ForceFullBackup = forceFullBackup;
            MaxIncrementalBackupsAmount = maxIncrementalBackupsAmount;
            BackupInfoIdOnServer = backupInfoIdOnServer;
            Compression = compression;
            Encrypted = encryption ? 1 : 0;
            CredentialsId = credentialsId;
            LastCheckpointLSN = lastCheckpointLsn;
        }

        /// <summary>
        /// Copies a task, its identifier included.
        /// </summary>
        public DatabaseBackupTask(IDatabaseBackupTask task)
            : this(task.BackupTaskId, task.Server, task.DatabaseName, task.AuthenticationType, task.Login, task.Password,
                task.ScheduleId, task.TargetRemotePath, task.TemporaryLocalPath, task.LastBackupStartTime, task.LastBackupTime,
                task.ForceFullBackup, task.MaxIncrementalBackupsAmount, task.BackupInfoIdOnServer, task.Compression,
                task.Encrypted == 1, task.CredentialsId, task.LastCheckpointLSN)
        {
            IncrementalBackupsAmountSinceLastFull = task.IncrementalBackupsAmountSinceLastFull;
        }
    }
}
