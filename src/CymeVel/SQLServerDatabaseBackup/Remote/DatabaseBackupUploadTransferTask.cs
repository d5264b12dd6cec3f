using System;
using System.IO;
using CymeVel.SQLServerDatabaseBackup;
using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos;
using CymeVel.SQLServerDatabaseBackup.Remote;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.FunctionalSubsystems.CachedFileSystem;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelCoreStructure.HighLevelLogic.SynchronizationDatabaseWrapper;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.RemoteCommunication.Actions.Upload;
using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;
using CymeVelCommon.Paths;
using CymeVelRemoteActions;
using CymeVelRemoteActions.TransferTasks;
using Utils;

internal sealed class DatabaseBackupUploadTransferTask : BaseUploadTransferTask, IDatabaseBackupUploadTransferTask
{
    private const int _maximalTrialsFileLocked = 30;
    private const int _maximalTrialsServerError = 5;

    private readonly IDBBackupRemoteActionsFactory _dbBackupRemoteActionsFactory;
    private readonly IActionsAbstractFactory _remoteActionsAbstractFactory;
    private readonly SQLServerBackupFeature _sqlServerBackupFeature;

    public DatabaseBackupUploadTransferTask(IFSInfo fsInfo, CymeVelVisualRemotePath remotePath, TransferAction action,
        IUploadOverwriteDecisionProvider uploadOverwritingDecisionProvider,
        InternetConnectionChronServant context,
        IUserQueriesFacade guiThread, ISynchronizationDatabase db, IGuiDispatcher guiDispatcher,
        ISynchronizationDatabaseHandlesManager dbHandlesManager, ITransferToken transferToken,
        int transferMode, RemoteFileDescription remoteFileDescription,
        IDBBackupRemoteActionsFactory dbBackupRemoteActionsFactory,
        IActionsAbstractFactory remoteActionsAbstractFactory, SQLServerBackupFeature sqlServerBackupFeature,
        string backupDatabaseName,
        long backupInfoIdOnServer, string backupComment, DBBackupType backupType, ITransferGroup transferGroup,
        IUploadTasksStatistics uploadTasksStatistics,
        ILoggedUserContext userContext)
        : base(fsInfo, remotePath, backupDatabaseName, action, uploadOverwritingDecisionProvider, context,
            guiThread, db, guiDispatcher, dbHandlesManager, transferToken, transferMode, remoteFileDescription,
            false, transferGroup, uploadTasksStatistics, userContext)
    {
        if (dbBackupRemoteActionsFactory == null)
        {
            throw new ArgumentNullException("dbBackupRemoteActionsFactory");
        }
        if (remoteActionsAbstractFactory == null)
        {
            throw new ArgumentNullException("remoteActionsAbstractFactory");
        }
        this._dbBackupRemoteActionsFactory = dbBackupRemoteActionsFactory;
        this._remoteActionsAbstractFactory = remoteActionsAbstractFactory;
        this._sqlServerBackupFeature = sqlServerBackupFeature;
        this.BackupInfoIDOnServer = backupInfoIdOnServer;
        this.BackupComment = backupComment;
        this.BackupType = backupType;
        this.BackupDate = DateTime.Now;
    }

    /// <summary>
    /// Backup information id on the server side.
    /// </summary>
    public long BackupInfoIDOnServer { get; private set; }

    /// <summary>
    /// Database backup comment.
    /// </summary>
    public string BackupComment { get; private set; }

    /// <summary>
    /// Type of database backup.
    /// </summary>
    public DBBackupType BackupType { get; private set; }

    /// <summary>
    /// Database backup date (that is a <see cref="DateTime.Now"/> of a moment,
    /// when a database backup was performed on the client side).
    /// </summary>
    public DateTime BackupDate { get; private set; }

    #region IMPLEMENTING OF BASE CLASS ABSTRACT METHODS

    /// <summary>
    /// Creates an instance of a remote action to upload a new file.
    /// </summary>
    /// <param name="fileSystemParentId">Id of a parent file system element.</param>
    /// <param name="fsInfo">FS-information object from which an action was invoked.</param>
    /// <param name="selectedDLRa">
    /// If <see langword="true"/> then an action is invoked from an upload transfer task
    /// in which task <see cref="TransferAction"/> is equals to <see cref="TransferAction.ToSelectedRA"/>;
    /// otherwise - <see langword="false"/>.
    /// </param>
    /// <returns>An instance of a remote action to upload a new database backup file.</returns>
    protected override IUploadRemoteAction CreateAddNewElementUploadAction(long fileSystemParentId,
        IFSInfo fsInfo, bool selectedDLRa)
    {
        if (selectedDLRa)
        {
            throw new InvalidOperationException("Database backup files cannot be uploaded to a selected DL-RA.");
        }

        var localDatabaseBackupFileInfo = new FileInfo(LocalPath.FullPath);
        LastModificationTime = File.GetLastWriteTime(localDatabaseBackupFileInfo.FullName);

        var stream = File.Open(localDatabaseBackupFileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);

        return _dbBackupRemoteActionsFactory.CreateAddDatabaseBackupAction(fileSystemParentId, RemotePath.GetFileName(), Size, localDatabaseBackupFileInfo.LastWriteTime, (byte)CymeVelCommon.Extensions.FileAttributesToSbyte(FileAttributes.Archive), CymeVelCommon.Extensions.GetMimeType(localDatabaseBackupFileInfo.FullName), stream, RemoteFileDescription, BackupInfoIDOnServer, BackupComment, BackupType);
    }

    /// <summary>
    /// Creates an instance of a remote action to overwrite a file being uploaded.
    /// </summary>
    /// <param name="existed">File system element being overwritten.</param>
    /// <param name="fsInfo">FS-information object from which an action was invoked.</param>
    /// <param name="selectedDLRa">
    /// If <see langword="true"/> then an action is invoked from an upload transfer task
    /// in which task <see cref="TransferAction"/> is equals to <see cref="TransferAction.ToSelectedRA"/>;
    /// otherwise - <see langword="false"/>.
    /// </param>
    /// <returns>An instance of a remote action to overwrite a file being uploaded.</returns>
    protected override IUploadRemoteAction CreateOverwriteUploadAction(IFileSystemElement existed, IFSInfo fsInfo,
        bool selectedDLRa)
    {
        var localDatabaseBackupFileInfo = new FileInfo(LocalPath.FullPath);
        var stream = File.Open(localDatabaseBackupFileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
        LastModificationTime = File.GetLastWriteTime(localDatabaseBackupFileInfo.FullName);
        return _remoteActionsAbstractFactory.CreateOverwriteFileRemoteAction((long)existed.DatabaseId, localDatabaseBackupFileInfo.LastWriteTime,
            (byte)CymeVelCommon.Extensions.FileAttributesToSbyte(localDatabaseBackupFileInfo.Attributes), selectedDLRa,
            CymeVelCommon.Extensions.GetMimeType(localDatabaseBackupFileInfo.FullName), stream, RemoteFileDescription);
    }
    #endregion

    public override ICrashRecoveryInfo CreateNewRecoveryInfo()
    {
        return new DatabaseBackupUploadTransferTaskRecoveryInfo(this,
            backupOptions: null,
            sqlServerBackupFeature: this._sqlServerBackupFeature,
            transferGroupId: TransferGroup.TransferGroupId);
    }

    public override void OnRemovedFromQueue(bool transferOmitted)
    {
        if (!transferOmitted)
        {
            if (LastException is FileLockedException && TrialNumber < _maximalTrialsFileLocked)
            {
                //try again later (if fewer than 30 trials were made)
                ReplaceRecoveryInfo(CreateNewRecoveryInfo());
            }
            else if (LastException is RSyncServerInternalException && TrialNumber < _maximalTrialsServerError)
            {
                //try again later (if fewer than 5 trials were made)
                ReplaceRecoveryInfo(CreateNewRecoveryInfo());
            }
            else
            {
                //a backup file should not be left, after the transfer task is removed from the queue
                base.OnRemovedFromQueue(false);//of course, if a task will be re-planned then a new backup file will be created

                //trying to delete the temporary backup file (otherwise a space on disk corresponding to the
                // database backup is filled by a backup file forever)
                try
                {
                    File.Delete(LocalPath.FullPath);
                }
                catch (Exception ex)
                {
                    Utils.Logger.WriteException(_userContext, ex);
                }
            }
        }
        if (this.Status != TransferStatus.FailedTransferred && this.Status != TransferStatus.Finished)
        {
            TransferGroup.Log.Log(LogEventType.Warning, LocalPath, TransferEventIds.TransferOmitted, 0);
        }
        TransferGroup.DeleteTransferTask(this.Id);
    }

    protected override bool UserOverwriteDecision()
    {
        return true;
    }
}
