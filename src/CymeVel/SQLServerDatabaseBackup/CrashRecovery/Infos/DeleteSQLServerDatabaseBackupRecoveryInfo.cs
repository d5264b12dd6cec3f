namespace CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos
{
    using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Factories;
    using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos;
    using CymeVelCoreStructure.CrashRecovery;
    using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
    using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;
    using System;
    using System.Linq;

    /// <summary>
    ///     Implements class DeleteSQLServerDatabaseBackupRecoveryInfo.
    /// </summary>
    [Serializable()]
    [CrashRecoveryCycleAttribute(RecoveryCycleTypes = CrashRecoveryCycleType.KindOfUserAction)]
    public class DeleteSQLServerDatabaseBackupRecoveryInfo : ICrashRecoveryInfo, ISQLBackupOperationInfo, IDisposable
    {
        /// <summary>
        ///     Represends the database backup task that should be deleted.
        /// </summary>
        private readonly IDatabaseBackupTask _backupToRemove;

        /// <summary>
        ///     Stores the backup feature for this backup operation.
        /// </summary>
        [NonSerialized]
        private ISQLServerBackupFeature _backupFeature;
        
        /// <summary>
        ///     Initializes new instance of DeleteSQLServerDatabaseBackupRecoveryInfo.
        /// </summary>
        /// <param name="backupTask">
        ///     Specifies the deleting database backup task.
        /// </param>
        public DeleteSQLServerDatabaseBackupRecoveryInfo(IDatabaseBackupTask backupTask)
        {
            _backupToRemove = backupTask;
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
        ///     Recovers from specified crash recovery handle.
        /// </summary>
        /// <param name="crashRecoveryHandle">
        ///     Specifies the crash recovery handle.
        /// </param>
        /// <returns>
        ///     Returns the behaviour after recovery.
        /// </returns>
        public BehaviourAfterRecovery Recover(ICrashRecoveryInfoHandle crashRecoveryHandle)
        {
            if (this._backupToRemove == null)
                throw new NullReferenceException("Object is not initialized.");
            // The feature is not serialized, so after a reload InitializeInfo must run before
            // Recover. It must also be a SQLServerBackupFeature, because the calls below cast to
            // that type.
            if (_backupFeature == null)
                throw new NullReferenceException("Object is not initialized.");
            // A not-found from the local removal counts as already done and skips the record
            // removal below. Any other exception propagates out of Recover.
            try
            {
                (_backupFeature as SQLServerBackupFeature).RemoveTaskLocally(_backupToRemove);
                // The record is removed only after the local removal succeeded. A missing record
                // counts as already removed.
                try
                {
                    (_backupFeature as SQLServerBackupFeature).RemoveTaskRecord(_backupToRemove);
                }
                catch (DatabaseBackupInfoNotFoundException)
                {
                }
            }
            catch (DatabaseBackupInfoNotFoundException)
            {
            }
            // Reached whether the task was removed or already missing, so the info is discarded in
            // both cases.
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
