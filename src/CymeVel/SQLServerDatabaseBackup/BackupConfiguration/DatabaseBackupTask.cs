using System;
using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.BaseDataClasses.CommunicationServerData.TasksData.ArchivesData;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.DataElements;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.FunctionalSubsystems.SqlServerUtils;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelCoreStructure.Logic.GUIContext;
using CymeVelCoreStructure.Logic.SQLServerWrapper;
using CymeVelCommon.Debug;
using CymeVelCoreStructure.RemoteCommunication.ClientTransfers;
using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;
using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions.CommandExceptions;
using CymeVelCoreStructure.RemoteCommunication.RSyncCommands;

namespace CymeVel.SQLServerDatabaseBackup.BackupConfiguration
{
    /// <summary>
    /// Defines backup task - which sql server has to be backuped and where all commands should be sent.
    /// </summary>
    [Serializable()]
    public partial class DatabaseBackupTask : IDatabaseBackupTask
    {
        /// <summary>
        /// Marks a task that has no database record yet; CreateNewBackupTask always starts a task
        /// with it.
        /// </summary>
        private const long NoIdValue = -1;
        
        #region Synchronization-related properties
      
        /// <summary>
        /// OptionalField lets serialized data that lacks this field still deserialize, leaving it
        /// null. The field name is part of the serialized form, so renaming it stops stored tasks
        /// from restoring this value. LastBackupStartTime reads and writes it.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public DateTime? _lastBackupStartTime = null;
        
        #endregion
        
        #region IBackupTask members

        /// <summary>
        /// Name is only the database name, so tasks for equally named databases on different
        /// servers share it. BackupInfoIdOnServer is what tells server backups apart.
        /// </summary>
        public string Name
        {
            get { return DatabaseName; }
        }

        /// <summary>
        /// This method must be used in visitor pattern.
        /// </summary>
        /// <param name="visitor">reference to the visitor which can visit this backup task.</param>
        /// <returns>true if all is ok and false in case of errors.</returns>
        public bool Accept(BackupTaskVisitor visitor)
        {
            // Double dispatch: the visitor's overload for this type runs, and its result is
            // returned unchanged.
            return visitor.Visit(this);
        }

        #endregion


        /// <summary>
        /// Identifier of credentials which should be passed to RSync service as parameter.
        /// </summary>
        public long? CredentialsId { get; set; }

        /// <summary>
        /// Gets or sets identifier of the backup.
        /// Identifier can have positive value defining backup task object in the database or 
        /// -1 value which means that object is not created yet and there is no any identifier since
        /// it has no any relationship with the database.
        /// </summary>
        public long BackupTaskId { get; private set; }
        
        /// <summary>
        /// Sets identifier of the backup.
        /// </summary>
        /// <param name="newId">the backup identifier which should be set. It can either be "-1" value or positive one.</param>
        internal void SetBackupTaskId(long newId)
        {
            // No range check is made here; callers must pass -1 or a positive identifier.
            BackupTaskId = newId;
        }

        /// <summary>
        /// Identifier of the schedule to which the backup is linked. It may not have any links, which 
        /// is indicated by -1 value in the field.
        /// </summary>
        public long ScheduleId { get; set; }

        /// <summary>
        /// The name of the server which must be backuped.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Type of authentication which should be used to login to SQL server.
        /// </summary>
        public AuthenticationType AuthenticationType { get; set; }

        /// <summary>
        /// Login of the database which should be backed up.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Password of user of the database which should be backup. This password is decoded and not encoded.
        /// The encoded password can be obtained by method GetEncodedPassword.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Name of the database which should be backup.
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Determines the final directory on the remote computer where the backups must be stored.
        /// </summary>
        public CymeVelVisualRemotePath TargetRemotePath { get; set; }

        /// <summary>
        /// Full path to the temporary local directory where archive files must be placed before sending them to the
        /// target remote directory.
        /// </summary>
        public string TemporaryLocalPath { get; set; }

        /// <summary>
        /// Flag indicating whether next backup should be performed with specified option:
        /// <code>true</code> - the next backup should be a full backup. <code>false</code> - 
        /// the next backup should be an incremental backup.
        /// </summary>
        public bool ForceFullBackup { get; set; }

        /// <summary>
        /// Time of last backup. Is null if there were no backups at all.
        /// </summary>
        public DateTime? LastBackupTime { get; set; }

        /// <summary>
        /// How many incremental backups have been made since the last full backup.
        /// </summary>
        public uint IncrementalBackupsAmountSinceLastFull { get; set; }

        /// <summary>
        /// Maximum amount of incremental backups to be done before automatically doing a full backup.
        /// </summary>
        public uint MaxIncrementalBackupsAmount { get; set; }

        /// <summary>
        /// In case of server mode is used this backup task can store backup identification from the backup service.
        /// The value is required to distinguish server backups because the may have the same server name and
        /// database name.
        /// </summary>
        public long? BackupInfoIdOnServer { get; set; }

        /// <summary>
        /// Determines whether the backup should be compressed.
        /// </summary>
        public bool Compression { get; set; }

        /// <summary>
        /// Determines whether the backup should be encrypted.
        /// </summary>
        public long Encrypted { get; set; }
        
        /// <summary>
        /// Repsresent the time when was last backup of the task was started.
        /// </summary>
        public DateTime? LastBackupStartTime
        {
            // Both accessors go straight to the public serialized field, so the two always hold
            // one value.
            get { return _lastBackupStartTime; }
            set { _lastBackupStartTime = value; }
        }

        /// <summary>
        /// Determines LSN of the last checkpoint.
        /// </summary>
        public Decimal? LastCheckpointLSN { get; set; }
        
        /// <summary>
        /// Creates new instance of the class which can be wiped to <exception><see cref="IDatabaseBackupConfiguration"/> </exception> interface as
        /// new backup configuration.
        /// </summary>
        /// <param name="serverName">the name of the SQL server which should be connected to for integration.</param>
        /// <param name="databaseName">the name of the database on the SQL server which has to be integrated.</param>
        /// <param name="authenticationType">type of authentication to be using while connecting.</param>
        /// <param name="login">login to the database to be used to by CymeVel to perform backup actions.</param>
        /// <param name="password">password for the user to the database to be used to by CymeVel to perform backup actions.</param>
        /// <param name="targetPathOnCymeVel">distination folder into which archive file of the database should be sent.</param>
        /// <param name="tempLocalPath">local location on the SQL Server side where all temporary database backup files can be stored.</param>
        /// <returns>the newly created backup task ready to be added to configuration.</returns>
        public static IDatabaseBackupTask CreateNewBackupTask(string serverName, string databaseName,
            AuthenticationType authenticationType, string login, string password, CymeVelVisualRemotePath targetPathOnCymeVel,
            string tempLocalPath, uint maxIncrementalBackups, bool compression, bool encryption, 
            long? credentialsId, Decimal? lastCheckpointLsn)
        {
            // Arguments are passed by position and several share a type or are plain null or true,
            // so a reordered constructor signature would still compile and silently mix values. A
            // new task has no identifier yet and is linked to DBBackupScheduleData.DefaultId.
            return new DatabaseBackupTask(NoIdValue, serverName, databaseName,
                authenticationType, login, password, DBBackupScheduleData.DefaultId, targetPathOnCymeVel, tempLocalPath, null, null, true,
                maxIncrementalBackups, null, compression, encryption, credentialsId, lastCheckpointLsn);
        }

        /// <summary>
        /// Creates the task recovery description for task removal operation.
        /// </summary>
        /// <returns>the task recovery info instance.</returns>
        public ICrashRecoveryInfo CreateRemoveBackupRecoveryInfo()
        {
            return new DeleteSQLServerDatabaseBackupRecoveryInfo(this);
        }

        /// <summary>
        /// Creates the task recovery description for task editing operation.
        /// </summary>
        /// <param name="maxBackups">the new maximum number of incremental backups to be performed instead of full ones.</param>
        /// <returns>the task recovery info instance.</returns>
        public ICrashRecoveryInfo CreateEditBackupRecoveryInfo(uint maxBackups)
        {
            // maxBackups is passed separately from MaxIncrementalBackupsAmount, so the recovery
            // info can carry the new limit while this task still holds its current one.
            return new EditSQLServerDatabaseBackupRecoveryInfo(this, maxBackups);
        }

        /// <summary>
        /// Creates recovery infomation for the task creation.
        /// </summary>
        /// <param name="maxBackups">maximum number of incremental backups to be performed.</param>
        /// <param name="guiCtx">GUI context to be used during crash recovery. It is required to perform database driven
        /// archive file creation.</param>
        /// <returns>the task recovery info instance.</returns>
        public ICrashRecoveryInfo CreateAddBackupRecoveryInfo(uint maxBackups, GuiProviderContext guiCtx)
        {
            // The GUI context goes into the recovery info because re-creating the archive file
            // during crash recovery needs it; the incremental limit is passed separately here as
            // well.
            return new AddSQLServerDatabaseBackupRecoveryInfo(this, maxBackups, guiCtx);
        }
    }
}
