namespace CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos
{
    using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Factories;
    using CymeVelCoreStructure.CrashRecovery;
    using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
    using CymeVelCoreStructure.HighLevelLogic.GUI;
    using System;

    /// <summary>
    ///     Implements class AddSQLServerDatabaseBackupRecoveryInfo.
    /// </summary>
    [Serializable()]
    [CrashRecoveryCycleAttribute(RecoveryCycleTypes = CrashRecoveryCycleType.KindOfUserAction)]
    public class AddSQLServerDatabaseBackupRecoveryInfo : ICrashRecoveryInfo, ISQLBackupOperationInfo
    {
        /// <summary>
        ///     Stores the database backup task that should be added.
        /// </summary>
        private readonly IDatabaseBackupTask _backupToAdd;

        /// <summary>
        ///     Stores the max backups to leave on the server.
        /// </summary>
        private readonly uint _maxBackups;

        /// <summary>
        ///     Stores the backup feature for this backup operation.
        /// </summary>
        [NonSerialized]
        private ISQLServerBackupFeature _backupFeature;

        /// <summary>
        ///     Initializes new instance of <see cref="AddSQLServerDatabaseBackupRecoveryInfo"/>.
        /// </summary>
        public AddSQLServerDatabaseBackupRecoveryInfo(IDatabaseBackupTask backupTask, uint maxBackups, GuiProviderContext guiCtx)
        {
            _backupToAdd = backupTask;
            _maxBackups = maxBackups;
        }

        /// <summary>
        ///     Initializes this recovery info.
        /// </summary>
        public void InitializeInfo(ISQLServerBackupFeature backupFeature)
        {
            _backupFeature = backupFeature;
        }

        /// <summary>
        ///     Finishes the interrupted add: the local task, the backup record on the server, the task's record id.
        /// </summary>
        public BehaviourAfterRecovery Recover(ICrashRecoveryInfoHandle crashRecoveryHandle)
        {
            var feature = (SQLServerBackupFeature)_backupFeature;
            IDatabaseBackupTask task = feature.EnsureTask(_backupToAdd);
            task.BackupInfoIdOnServer = feature.EnsureBackupRecord(task.Server, task.DatabaseName, _maxBackups, _backupToAdd.ScheduleId);
            feature.UpdateTaskLocally(task);
            return BehaviourAfterRecovery.DestroyRecoveryInfo;
        }
    }
}
