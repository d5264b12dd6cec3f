namespace CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using CymeVelCoreStructure.CrashRecovery;
    using CymeVel.SQLServerDatabaseBackup.Remote;
    using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
    using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
    using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
    using CymeVelCoreStructure.RemoteCommunication;
    using CymeVelRemoteActions.TransferTasksResore;
    using CymeVelCommon.Paths;
    using Utils;
    using CymeVelCoreStructure.TaskScheduler;

    /// <summary>
    ///         Implements class DatabaseBackupUploadTransferTaskRecoveryInfo.
    /// </summary>
    [Serializable()]
    [CrashRecoveryCycleAttribute(RecoveryCycleTypes = CrashRecoveryCycleType.DatabaseBackups)]
    internal sealed class DatabaseBackupUploadTransferTaskRecoveryInfo : BaseUploadTransferTaskRecoveryInfo
    {
        /// <summary>
        ///         Stores the backup info ID on server.
        /// </summary>
        private readonly long _backupInfoIDOnServer;

        /// <summary>
        ///         Stores the backup comment.
        /// </summary>
        private readonly string _backupComment;

        /// <summary>
        ///         Stores the backup type.
        /// </summary>
        private readonly DBBackupType _backupType;

        /// <summary>
        ///         Stores the DatabaseBackupTransferTasksFactory.
        /// </summary>
        [NonSerialized()]
        private IDatabaseBackupTransferTasksFactory _tasksFactory;

        /// <summary>
        ///         Stores the DatabaseBackupPerformer.
        /// </summary>
        [NonSerialized()]
        private IDatabaseBackupPerformer _databaseBackupPerformer;

        /// <summary>
        ///         Stores the SQLServerBackupFeature.
        /// </summary>
        [NonSerialized()]
        private SQLServerBackupFeature _backupFeature;

        /// <summary>
        ///         Stores the upload tasks statistics.
        /// </summary>
        [NonSerialized()]
        private IUploadTasksStatistics _statistics;

        /// <summary>
        ///         Stores the source access manager.
        /// </summary>
        [NonSerialized()]
        private ISourceAccessManager _sourceAccessManager;

        /// <summary>
        ///         Stores the transfer group.
        /// </summary>
        [OptionalField()]
        private readonly Guid _transferGroup;

        /// <summary>
        ///         Stores the backup options.
        /// </summary>
        [OptionalField()]
        private DBBackupOptions _dbBackupOptions;

        /// <summary>
        ///         Initializes new instance of DatabaseBackupUploadTransferTaskRecoveryInfo.
        /// </summary>
        /// <param name="transferTask">
        ///         Specifies the transfer task.
        /// </param>
        /// <param name="backupOptions">
        ///         Specifies the backup options.
        /// </param>
        /// <param name="sqlServerBackupFeature">
        ///         Specifies the backup feature.
        /// </param>
        /// <param name="transferGroupId">
        ///         Specifies the transfer group.
        /// </param>
        public DatabaseBackupUploadTransferTaskRecoveryInfo(IDatabaseBackupUploadTransferTask transferTask, DBBackupOptions backupOptions, SQLServerBackupFeature sqlServerBackupFeature, Guid transferGroupId) :
            base(transferTask)
        {
            _backupInfoIDOnServer = transferTask.BackupInfoIDOnServer;
            _backupComment = transferTask.BackupComment;
            _backupType = transferTask.BackupType;
            _backupFeature = sqlServerBackupFeature;
            _dbBackupOptions = backupOptions;
            _transferGroup = transferGroupId;
        }

        /// <summary>
        ///         Initializes this recovery info with specified parameters.
        /// </summary>
        /// <param name="sourceAccessManager">
        ///         Specifies the source access manager.
        /// </param>
        /// <param name="tasksFactory">
        ///         Specifies the tasks factory.
        /// </param>
        /// <param name="tasksManager">
        ///         Specifies the tasks manager.
        /// </param>
        /// <param name="decisionProvider">
        ///         Specifies the decision provider for overwrite confirmations.
        /// </param>
        /// <param name="transferToken">
        ///         Specifies the transfer token.
        /// </param>
        /// <param name="databaseBackupPerformer">
        ///         Specifies the backup perfomer.
        /// </param>
        /// <param name="backupFeature">
        ///         Specifies the backup feature.
        /// </param>
        /// <param name="statistics">
        ///         Specifies the tasks statistics.
        /// </param>
        public void Initialize(ISourceAccessManager sourceAccessManager, IDatabaseBackupTransferTasksFactory tasksFactory,
            ITransferTasksManager tasksManager, IUploadOverwriteDecisionProvider decisionProvider, ITransferToken transferToken,
            IDatabaseBackupPerformer databaseBackupPerformer, SQLServerBackupFeature backupFeature, IUploadTasksStatistics statistics)
        {
            base.InitializeTask(tasksManager, decisionProvider, transferToken);
            _tasksFactory = tasksFactory;
            _databaseBackupPerformer = databaseBackupPerformer;
            _backupFeature = backupFeature;
            _statistics = statistics;
            _sourceAccessManager = sourceAccessManager;
        }

        /// <summary>
        ///         Recovers task.
        /// </summary>
        /// <param name="crashRecoveryHandle">
        ///         Specifies the crash recovery handle.
        /// </param>
        protected override bool RecoverInternal(ICrashRecoveryInfoHandle crashRecoveryHandle)
        {
            if (_tasksFactory == null || TasksManager == null || DecisionProvider == null || Token == null)
                throw new NullReferenceException("Object is not initialized.");
            if (_dbBackupOptions == null)
                _dbBackupOptions = new DBBackupOptions();
            string path = this.LocalPath.FullPath;
            ISourceConnection connection = _sourceAccessManager.CreateConnection(this.LocalPath);
            ITransferGroup group;
            if (_transferGroup != Guid.Empty)
                group = _statistics.CreateDbTransferGroup(_transferGroup, _backupInfoIDOnServer, connection, GuiContext);
            else
                group = _statistics.CreateDbTransferGroup(_backupInfoIDOnServer, connection, GuiContext);
            Logger.WriteText(_backupFeature.LoggedUserContext, "Method \"RecoverInternal\" was called for upload database backup task '{0}'.", path);
            if (connection.Exists(this.LocalPath))
            {
                Logger.WriteText(_backupFeature.LoggedUserContext, "Backup file '{0}' exists and will be uploaded to destination.", path);
                IDatabaseBackupUploadTransferTask task = _tasksFactory.CreateUploadDatabaseBackupTask(this.LocalPath, connection.GetInfo(this.LocalPath), this.RemotePath.GetParent(),
                    this.DecisionProvider, _backupFeature, new RemoteFileDescription(this.EncryptionType, this.CompressPackages, this.Index),
                        this.Token, this.TrialNumber, this.RemotePath.GetFileName(), _backupInfoIDOnServer, _backupComment, _backupType, group);
                if (this.TasksManager.AddToQueue(task, this, crashRecoveryHandle))
                {
                    Logger.WriteText(_backupFeature.LoggedUserContext, "Upload database backup task '{0}' was added to queue.", path);
                    _databaseBackupPerformer.RegisterPendingTask(task);
                }
                else
                    Logger.WriteText(_backupFeature.LoggedUserContext, "Upload database backup task '{0}' was not added to queue!", path);
                return true;
            }
            else
            {
                Logger.WriteText(_backupFeature.LoggedUserContext, "Backup file '{0}' does not exist and will be deleted from server.", path);
                _backupFeature.RemoveVisualRemotePath(this.RemotePath);
                crashRecoveryHandle.Remove();
                _databaseBackupPerformer.SynchronizeNow(_backupInfoIDOnServer, _dbBackupOptions, group, base.GuiContext);
                return false;
            }
        }
    }
}
