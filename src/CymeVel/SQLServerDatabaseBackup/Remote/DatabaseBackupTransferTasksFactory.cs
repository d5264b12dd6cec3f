/*
 * Creates database-backup upload tasks from dependencies captured once by the constructor, so
 * callers supply only per-transfer data. The short overload takes the server-side backup ID,
 * comment and type from the backup task and information data, and forwards them to the full
 * overload with transfer mode 0. The full overload builds the task for disk transfer and adds it
 * to the given transfer group. It also subscribes a handler that removes the task from that group
 * when it reaches Finished or FailedTransferred.
 */
using System;
using CymeVel.SQLServerDatabaseBackup;
using CymeVel.SQLServerDatabaseBackup.Remote;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelCoreStructure.HighLevelLogic.SynchronizationDatabaseWrapper;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCommon.Paths;
using CymeVelRemoteActions;
using Utils;

internal sealed class DatabaseBackupTransferTasksFactory : IDatabaseBackupTransferTasksFactory
{
    /// <summary>
    /// All fields are set once in the constructor and shared by every task this factory creates, so
    /// each task receives the same instances.
    /// </summary>
    private readonly InternetConnectionChronServant _context;
    private readonly IUserQueriesFacade _guiThread;
    private readonly ISynchronizationDatabase _db;

    private readonly IDBBackupRemoteActionsFactory _dbBackupRemoteActionsFactory;
    private readonly IActionsAbstractFactory _remoteActionsAbstractFactory;
    private readonly ISynchronizationDatabaseHandlesManager _dbHandlesManager;
    private readonly IGuiDispatcher _guiDispatcher;

    private readonly SQLServerBackupFeature _sqlServerBackupFeature;

    private readonly IUploadTasksStatistics _uploadTasksStats;
    private readonly ILoggedUserContext _userContext;

    public DatabaseBackupTransferTasksFactory(InternetConnectionChronServant context, IUserQueriesFacade guiThread,
        ISynchronizationDatabase synchronizationDatabase,
        IDBBackupRemoteActionsFactory dbBackupRemoteActionsFactory,
        IActionsAbstractFactory remoteActionsAbstractFactory, ISynchronizationDatabaseHandlesManager dbHandlesManager,
        IGuiDispatcher guiDispatcher, SQLServerBackupFeature sqlServerBackupFeature,
        IUploadTasksStatistics uploadTasksStats,
        ILoggedUserContext userContext)
    {
        // Null is rejected only for these six dependencies, and the remaining four are stored as
        // given. The upload task's own constructor does reject a null
        // remoteActionsAbstractFactory.
        if (context == null)
        {
            throw new ArgumentNullException("context");
        }
        if (guiThread == null)
        {
            throw new ArgumentNullException("guiThread");
        }
        if (synchronizationDatabase == null)
        {
            throw new ArgumentNullException("synchronizationDatabase");
        }
        if (dbBackupRemoteActionsFactory == null)
        {
            throw new ArgumentNullException("dbBackupRemoteActionsFactory");
        }
        if (dbHandlesManager == null)
        {
            throw new ArgumentNullException("dbHandlesManager");
        }
        if (guiDispatcher == null)
        {
            throw new ArgumentNullException("guiDispatcher");
        }

        _context = context;
        _guiThread = guiThread;
        _db = synchronizationDatabase;
        _dbBackupRemoteActionsFactory = dbBackupRemoteActionsFactory;
        _remoteActionsAbstractFactory = remoteActionsAbstractFactory;
        _dbHandlesManager = dbHandlesManager;
        _guiDispatcher = guiDispatcher;
        _sqlServerBackupFeature = sqlServerBackupFeature;
        _uploadTasksStats = uploadTasksStats;
        _userContext = userContext;
    }

    #region ITransferTasksFactory Members

    public IDatabaseBackupUploadTransferTask CreateUploadDatabaseBackupTask(CymeVelLocalPath localPath,
        IFSInfo fsInfoTask,
        CymeVelVisualRemotePath remotePath, IUploadOverwriteDecisionProvider uploadOverwritingDecisionProvider,
        ISQLServerBackupFeature sqlServerBackupFeature,
        RemoteFileDescription remoteFileDescription, ITransferToken transferToken,
        string backupDatabaseName, IDatabaseBackupTask dbBackupTask,
        BackupInformationData backupInformationData, ITransferGroup transferGroup)
    {
        // BackupInfoIdOnServer is nullable and read through Value, so the backup task must already
        // hold a server-side ID or an InvalidOperationException is thrown before any task exists.
        // dbBackupTask and backupInformationData must also be non-null.
        return CreateUploadDatabaseBackupTask(localPath, fsInfoTask, remotePath, uploadOverwritingDecisionProvider,
            sqlServerBackupFeature,
            remoteFileDescription, transferToken,
            0, backupDatabaseName, dbBackupTask.BackupInfoIdOnServer.Value,
            backupInformationData.BackupComment,
            backupInformationData.Type, transferGroup);
    }

    public IDatabaseBackupUploadTransferTask CreateUploadDatabaseBackupTask(CymeVelLocalPath localPath,
        IFSInfo fsInfoTask,
        CymeVelVisualRemotePath remotePath, IUploadOverwriteDecisionProvider uploadOverwritingDecisionProvider,
        ISQLServerBackupFeature sqlServerBackupFeature,
        RemoteFileDescription remoteFileDescription, ITransferToken transferToken,
        int transferMode, string backupDatabaseName, long backupInfoIdOnServer, string backupComment,
        DBBackupType dbBackupType,
        ITransferGroup transferGroup)
    {
        // The action is always TransferAction.Disk here. backupDatabaseName is passed on as the
        // base upload task's name argument, alongside the server ID, comment and type.
        var newTransferTask =
            new DatabaseBackupUploadTransferTask(fsInfoTask, remotePath, TransferAction.Disk,
                uploadOverwritingDecisionProvider, _context, _guiThread, _db, _guiDispatcher, _dbHandlesManager,
                transferToken,
                transferMode, remoteFileDescription, _dbBackupRemoteActionsFactory, _remoteActionsAbstractFactory,
                _sqlServerBackupFeature, backupDatabaseName, backupInfoIdOnServer,
                backupComment, dbBackupType,
                transferGroup, _uploadTasksStats, _userContext);
        // transferGroup is dereferenced here, so a null group fails after the task has been built.
        // The task is added to the group before the handler below is attached.
        transferGroup.AddTransferTask(newTransferTask);
        newTransferTask.Updated += delegate(object sender, TransferTaskUpdatedEventArgs args)
        {
            // Only these two terminal statuses remove the task; any other update leaves it in the
            // group. The handler captures newTransferTask and transferGroup, so it deletes from
            // the same group the task was added to.
            if (args.Task.Status == TransferStatus.Finished || args.Task.Status == TransferStatus.FailedTransferred)
            {
                transferGroup.DeleteTransferTask(newTransferTask.Id);
            }
        };

        // Callers get the task already registered and need not add it to the group themselves.
        return newTransferTask;
    }

    #endregion

}
