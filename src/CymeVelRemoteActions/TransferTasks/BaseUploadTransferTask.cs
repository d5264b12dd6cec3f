using System;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.FunctionalSubsystems.CachedFileSystem;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelCoreStructure.HighLevelLogic.SynchronizationDatabaseWrapper;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.RemoteCommunication.Actions.Upload;
using CymeVelCoreStructure.RemoteCommunication.RSync;

namespace CymeVelRemoteActions.TransferTasks
{
    /// <summary>
    /// Uploads a local file into a folder of the server: adds it, or overwrites it when it exists and the decision allows.
    /// </summary>
    internal abstract class BaseUploadTransferTask : ITransferTask
    {
        protected readonly global::Utils.ILoggedUserContext _userContext;
        private readonly IFSInfo _fsInfo;
        private readonly IUserQueriesFacade _userQueries;
        private readonly bool _selectedRA;
        private ICrashRecoveryInfo _retryInfo;

        protected BaseUploadTransferTask(IFSInfo fsInfo, CymeVelVisualRemotePath remoteFolder, string fileName, TransferAction action,
            IUploadOverwriteDecisionProvider decisionProvider, InternetConnectionChronServant retryManager,
            IUserQueriesFacade userQueries, ISynchronizationDatabase db, IGuiDispatcher guiDispatcher,
            ISynchronizationDatabaseHandlesManager dbHandlesManager, ITransferToken token, int trialNumber,
            RemoteFileDescription remoteFileDescription, bool selectedRA, ITransferGroup transferGroup,
            IUploadTasksStatistics statistics, global::Utils.ILoggedUserContext userContext)
        {
            _fsInfo = fsInfo;
            _userQueries = userQueries;
            _selectedRA = selectedRA;
            _userContext = userContext;
            Id = Guid.NewGuid();
            RemotePath = remoteFolder.Combine(fileName);
            TrialNumber = trialNumber;
            RemoteFileDescription = remoteFileDescription;
            TransferGroup = transferGroup;
        }

        public event EventHandler<TransferTaskUpdatedEventArgs> Updated;

        public Guid Id { get; private set; }

        public CymeVelLocalPath LocalPath
        {
            get { return _fsInfo.LocalPath; }
        }

        /// <summary>
        /// Path of the file on the server.
        /// </summary>
        public CymeVelVisualRemotePath RemotePath { get; private set; }

        /// <summary>
        /// Size of the local file.
        /// </summary>
        public long Size
        {
            get { return _fsInfo.Size; }
        }

        /// <summary>
        /// Modification time of the uploaded file.
        /// </summary>
        public DateTime LastModificationTime { get; protected set; }

        public RemoteFileDescription RemoteFileDescription { get; private set; }

        public ITransferGroup TransferGroup { get; private set; }

        public TransferStatus Status { get; private set; }

        public bool BecameObsolete { get; private set; }

        /// <summary>
        /// Why the last trial failed; null after a success.
        /// </summary>
        public Exception LastException { get; private set; }

        /// <summary>
        /// Number of trials made, counting those of earlier runs.
        /// </summary>
        public int TrialNumber { get; private set; }

        public abstract ICrashRecoveryInfo CreateNewRecoveryInfo();

        public ICrashRecoveryInfo Run(IRSyncConnector connector, IActionsAbstractFactory actionsFactory)
        {
            TrialNumber++;
            Status = TransferStatus.Running;
            TransferStatus result = TransferStatus.Finished;
            try
            {
                using (IFileSystemHandle handle = _userQueries.GetFileSystemHandle(RemotePath))
                {
                    IFileSystemElement existing = handle.GetElement();
                    if (existing.DatabaseId == null)
                    {
                        Perform(connector, CreateAddNewElementUploadAction(GetFolderId(connector, actionsFactory), _fsInfo, _selectedRA));
                    }
                    else if (UserOverwriteDecision())
                    {
                        Perform(connector, CreateOverwriteUploadAction(existing, _fsInfo, _selectedRA));
                    }
                    else
                    {
                        result = TransferStatus.CANCELED;
                    }
                }
                LastException = null;
            }
            catch (Exception ex)
            {
                LastException = ex;
                TransferGroup.Log.Log(LogEventType.ERROR, ex);
                result = TransferStatus.FailedTransferred;
            }
            Status = result;
            OnUpdated();
            OnRemovedFromQueue(false);
            if (result != TransferStatus.Finished)
            {
                BecameObsolete = true;
                OnUpdated();
            }
            return _retryInfo;
        }

        /// <summary>
        /// Called when the task leaves the queue.
        /// </summary>
        public virtual void OnRemovedFromQueue(bool transferOmitted)
        {
        }

        protected abstract IUploadRemoteAction CreateAddNewElementUploadAction(long fileSystemParentId, IFSInfo fsInfo, bool selectedRA);

        protected abstract IUploadRemoteAction CreateOverwriteUploadAction(IFileSystemElement existing, IFSInfo fsInfo, bool selectedRA);

        /// <summary>
        /// Tells whether an existing file may be overwritten.
        /// </summary>
        protected abstract bool UserOverwriteDecision();

        /// <summary>
        /// Keeps a recovery info after the task ends, so the upload is tried again later.
        /// </summary>
        protected void ReplaceRecoveryInfo(ICrashRecoveryInfo recoveryInfo)
        {
            _retryInfo = recoveryInfo;
        }

        private long GetFolderId(IRSyncConnector connector, IActionsAbstractFactory actionsFactory)
        {
            CymeVelVisualRemotePath folder = RemotePath.GetParent();
            long? id = FindElementId(folder);
            if (id == null)
            {
                Perform(connector, actionsFactory.CreateMakeFoldersAction(folder));
                id = FindElementId(folder);
            }
            return id.Value;
        }

        private long? FindElementId(CymeVelVisualRemotePath path)
        {
            using (IFileSystemHandle handle = _userQueries.GetFileSystemHandle(path))
            {
                return handle.GetElement().DatabaseId;
            }
        }

        private static void Perform(IRSyncConnector connector, IRemoteAction action)
        {
            using (action as IDisposable)
            using (var session = connector.CreateSingleActionSession())
            {
                session.PerformAction(action);
            }
        }

        private void OnUpdated()
        {
            EventHandler<TransferTaskUpdatedEventArgs> updated = Updated;
            if (updated != null)
            {
                updated(this, new TransferTaskUpdatedEventArgs(this));
            }
        }
    }
}
