namespace CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos
{
    using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Factories;
    using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos;
    using CymeVelCoreStructure.CrashRecovery;
    using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
    using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;
    using System;

    /// <summary>
    /// Implements class EditSQLServerDatabaseBackupRecoveryInfo.
    /// </summary>
    [Serializable()]
    [CrashRecoveryCycleAttribute(RecoveryCycleTypes = CrashRecoveryCycleType.KindOfUserAction)]
    public class EditSQLServerDatabaseBackupRecoveryInfo : ICrashRecoveryInfo, ISQLBackupOperationInfo, IDisposable
    {
        /// <summary>
        /// Stores the database backup info that should be edited.
        /// </summary>
        private readonly IDatabaseBackupTask _backupToEdit;

        /// <summary>
        /// Stores the max backups to leave.
        /// </summary>
        private readonly uint _maxBackups;

        /// <summary>
        /// Stores the backup feature for this backup operation.
        /// </summary>
        [NonSerialized]
        private ISQLServerBackupFeature _backupFeature;

        /// <summary>
        ///     Initializes new instance of <see cref="EditSQLServerDatabaseBackupRecoveryInfo"/>.
        /// </summary>
        /// <param name="backupTask">
        ///     Specifies the database backup task.
        /// </param>
        /// <param name="maxBackups">
        ///     Specifies the max backups.
        /// </param>
        public EditSQLServerDatabaseBackupRecoveryInfo(IDatabaseBackupTask backupTask, uint maxBackups)
        {
            _backupToEdit = backupTask;
            // Both values are serialized with the info, so the edit can be reapplied on recovery.
            _maxBackups = maxBackups;
        }

        /// <summary>
        ///     Initializes this recovery info.
        /// </summary>
        /// <param name="backupFeature">
        ///     Specifies the backup feature.
        /// </param>
        public void InitializeInfo(ISQLServerBackupFeature backupFeature)
        {
            _backupFeature = backupFeature;
        }
        
        /// <summary>
        /// Recover this info.
        /// </summary>
        /// <param name="crashRecoveryHandle">
        /// Specifies the crash recovery handle.
        /// </param>
        /// <returns>
        ///     Returns the <see cref="BehaviourAfterRecovery.DestroyRecoveryInfo" />.
        /// </returns>
        public BehaviourAfterRecovery Recover(ICrashRecoveryInfoHandle crashRecoveryHandle)
        {
            if (this._backupToEdit == null)
                throw new NullReferenceException("Object is not initialized.");
            // _backupFeature is not serialized and stays null after a reload until InitializeInfo
            // is called. It must be a SQLServerBackupFeature for the casts below.
            if (_backupFeature == null)
                throw new NullReferenceException("Object is not initialized.");
            // The limit update runs first. A not-found here is ignored and does not stop the local
            // update below. Other exceptions propagate out of Recover.
            try
            {
                (_backupFeature as SQLServerBackupFeature).UpdateTaskBackupLimit(_backupToEdit, _maxBackups);
            }
            catch (DatabaseBackupInfoNotFoundException)
            {
            }
            // Runs whatever the limit update reported, so a not-found there never skips this step.
            try
            {
                (_backupFeature as SQLServerBackupFeature).UpdateTaskLocally(_backupToEdit);
            }
            catch (DatabaseBackupInfoNotFoundException)
            {
            }
            // Returned even when either step found no task, so the info is discarded whenever no
            // other exception was thrown.
            return BehaviourAfterRecovery.DestroyRecoveryInfo;
        }

        /// <summary>
        ///     Dispose this object.
        /// </summary>
        public void Dispose()
        {
            // nothing to do.
        }
    }
}
