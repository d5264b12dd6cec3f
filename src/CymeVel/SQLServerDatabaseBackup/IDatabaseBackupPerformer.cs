using System;
using System.Collections.Generic;
using System.Linq;
using CymeVelCommon.Paths;
using CymeVelCoreStructure;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelCoreStructure.TaskScheduler;
using CymeVel.SQLServerDatabaseBackup.Remote;

namespace CymeVel.SQLServerDatabaseBackup
{
    /// <summary>
    /// Represents database backup performer
    /// </summary>
    public interface IDatabaseBackupPerformer
    {
        /// <summary>
        /// Does database backup and put it to destination file
        /// </summary>
        /// <param name="taskConfiguration">backup task that we have to perform</param>
        BackupInformationData DoBackup(IDatabaseBackupTask taskConfiguration, BackupFileNameFilter filterData, DateTime backupTime, DBBackupOptions dbBackupOptions
            , ITransferGroup transferGroup, ISmoWrapper smowrapper);

        /// <summary>
        /// Gets files that are in the value corresponding to queue name in the data structure, if the old backup task is still running 
        /// and if current backup is associated with this operation. Previous files will be removed from CrashReduceRecovery 
        /// </summary>
        /// <returns>the collection of newly added upload queues or empty collection, if the task does not connected with previous batch job, or if 
        /// previous task was completed</returns>
        ICollection<string> GetFilesInQueueConnectedToRunningTask(IDatabaseBackupTask taskInfo, BackupFileNameFilter filter);

        /// <summary>
        /// Gets file names from CrashRecovery corresponding available from the task number we have determined. It will be possibly not all of the system
        /// files.
        /// </summary>
        List<string> GetDBBackupFilesFromCrashRecovery(IDatabaseBackupTask backupTask);

        /// <summary>
        /// Synchronize database backup based on the data consequently identified.
        /// </summary>
        void SynchronizeNow(string serverName, string databaseName, DBBackupOptions dbBackupOptions, ITransferGroup transferGroup, GuiProviderContext guiCtx);

        /// <summary>
        /// Synchronize database backup based on database task identifier
        /// </summary>
        void SynchronizeNow(long idOnServer, DBBackupOptions dbBackupOptions, ITransferGroup transferGroup, GuiProviderContext guiCtx);

        /// <summary>
        /// Registers pending task, if the same database was updated before synchronization ended.
        /// </summary>
        void RegisterPendingTask(IDatabaseBackupUploadTransferTask uploadTT);
    }
}
