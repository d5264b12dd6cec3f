using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;

namespace CymeVel.SQLServerDatabaseBackup.CrashRecovery.Factories
{
    /// <summary>
    /// Represents a facility for transferring to crash recovery.
    /// </summary>
    public interface ISQLBackupOperationInfo
    {
        /// <summary>
        /// Populates this info from the given server backup feature.
        /// </summary>
        void InitializeInfo(ISQLServerBackupFeature serverBackupFeature);
    }
}
