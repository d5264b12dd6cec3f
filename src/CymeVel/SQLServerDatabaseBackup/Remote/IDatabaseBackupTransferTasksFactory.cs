using System;
using CymeVel.SQLServerDatabaseBackup.Remote;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.RemoteCommunication;

namespace CymeVel.SQLServerDatabaseBackup.Remote
{
    /// <summary>
    /// Creates upload tasks for database backup files. The first overload takes the backup task and
    /// its BackupInformationData. The second takes a trial number, the server-side backup id, the
    /// comment and the backup type instead. These are the values
    /// IDBBackupRemoteActionsFactory.CreateAddDatabaseBackupAction also expects.
    /// </summary>
    public interface IDatabaseBackupTransferTasksFactory
    {
        /// <summary>
        /// Creates upload database backup transfer task 
        /// </summary>
        /// <param name="backupFeature">The WorkingCopyFeature element containing backup file.</param>
        /// <param name="token">Transfer token to indicate whether batch job has been stopped.</param>
        /// <param name="transferGroup">The transfer group associated with it.</param>
        IDatabaseBackupUploadTransferTask CreateUploadDatabaseBackupTask(CymeVelLocalPath localPath, IFSInfo localElement, CymeVelVisualRemotePath targetRemotePathBase, 
            IUploadOverwriteDecisionProvider uploadOverwriteDecisionProvider, ISQLServerBackupFeature backupFeature, RemoteFileDescription remoteFileDescription,
            ITransferToken token, string fileNameOnServer, IDatabaseBackupTask backupTask, BackupInformationData backupData, ITransferGroup transferGroup);

        /// <summary>
        /// Creates upload database backup transfer task that is used when we deem down the synchroniztion for a while and we are aware of the
        /// server side element identifier for outstanding upload operations.
        /// </summary>
        /// <param name="backupFeature">The WorkingCopyFeature element containing backup file.</param>
        /// <param name="token">Transfer token to indicate whether batch job has been stopped.</param>
        /// <param name="backupInfoIdOnServer">The backup information id on server.</param>
        /// <param name="backupComment">The backup comment.</param>
        /// <param name="backupType">Type of the backup.</param>
        /// <param name="transferGroup">Transfer group</param>
        IDatabaseBackupUploadTransferTask CreateUploadDatabaseBackupTask(CymeVelLocalPath localPath, IFSInfo localElement, CymeVelVisualRemotePath targetRemotePathBase,
            IUploadOverwriteDecisionProvider uploadOverwriteDecisionProvider, ISQLServerBackupFeature backupFeature, RemoteFileDescription remoteFileDescription,
            ITransferToken token, int trialNumber, string fileNameOnServer, long backupInfoIdOnServer, string backupComment, DBBackupType backupType, ITransferGroup transferGroup);
    }
}
