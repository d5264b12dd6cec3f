using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;

namespace CymeVel.SQLServerDatabaseBackup.Remote
{
    /// <summary>
    /// Upload of a database backup file to the backup record on the server.
    /// </summary>
    public interface IDatabaseBackupUploadTransferTask : ITransferTask
    {
        long BackupInfoIDOnServer { get; }

        string BackupComment { get; }

        DBBackupType BackupType { get; }
    }
}
