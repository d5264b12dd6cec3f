using System;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;

namespace CymeVel.SQLServerDatabaseBackup.BackupConfiguration
{
    /// <summary>
    /// Backup settings of a whole SQL server, used for the databases added to it.
    /// </summary>
    [Serializable]
    public class ServerBackupTask : IDatabaseServerTask
    {
        public ServerBackupTask(long taskId, string server, AuthenticationType authenticationType, string login, string password,
            long scheduleId, CymeVelVisualRemotePath targetRemotePath, uint maxIncrementalBackupsAmount, bool compression,
            bool encryption, bool autoAddDBs, long updateScheduleId, long updateFilterId, uint maxBackupsOnServer, long? credentialsId)
        {
            TaskId = taskId;
            Server = server;
            AuthenticationType = authenticationType;
            Login = login;
            Password = password;
            ScheduleId = scheduleId;
            TargetRemotePath = targetRemotePath;
            MaxIncrementalBackupsAmount = maxIncrementalBackupsAmount;
            Compression = compression;
            Encrypted = encryption ? 1 : 0;
            AutoAddDBs = autoAddDBs;
            UpdateScheduleId = updateScheduleId;
            UpdateFilterId = updateFilterId;
            MaxBackupsOnServer = maxBackupsOnServer;
            CredentialsId = credentialsId;
        }

        /// <summary>
        /// Copies a server task, its identifier included.
        /// </summary>
        public ServerBackupTask(IDatabaseServerTask task)
            : this(task.TaskId, task.Server, task.AuthenticationType, task.Login, task.Password, task.ScheduleId,
                task.TargetRemotePath, task.MaxIncrementalBackupsAmount, task.Compression, task.Encrypted == 1, task.AutoAddDBs,
                task.UpdateScheduleId, task.UpdateFilterId, task.MaxBackupsOnServer, task.CredentialsId)
        {
        }

        public long TaskId { get; set; }

        public string Server { get; set; }

        public AuthenticationType AuthenticationType { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public long ScheduleId { get; set; }

        public CymeVelVisualRemotePath TargetRemotePath { get; set; }

        /// <summary>
        /// Maximum amount of differential backups between two full backups.
        /// </summary>
        public uint MaxIncrementalBackupsAmount { get; set; }

        public bool Compression { get; set; }

        /// <summary>
        /// 1 if the backups are encrypted, 0 otherwise.
        /// </summary>
        public long Encrypted { get; set; }

        /// <summary>
        /// Whether new databases of the server are added automatically.
        /// </summary>
        public bool AutoAddDBs { get; set; }

        public long UpdateScheduleId { get; set; }

        public long UpdateFilterId { get; set; }

        public uint MaxBackupsOnServer { get; set; }

        public long? CredentialsId { get; set; }

        /// <summary>
        /// Creates a server task not yet stored in the configuration.
        /// </summary>
        public static IDatabaseServerTask CreateNewBackupTask(string server, AuthenticationType authenticationType, string login,
            string password, CymeVelVisualRemotePath targetRemotePath, uint maxIncrementalBackupsAmount, bool compression,
            bool encryption, bool autoAddDBs, uint maxBackupsOnServer, long? credentialsId, long updateFilterId)
        {
            return new ServerBackupTask(0, server, authenticationType, login, password, DBBackupScheduleData.DefaultId, targetRemotePath,
                maxIncrementalBackupsAmount, compression, encryption, autoAddDBs, DBBackupScheduleData.DefaultId, updateFilterId,
                maxBackupsOnServer, credentialsId);
        }
    }
}
