using System;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelRemoteActions.TransferTasks;

namespace CymeVelRemoteActions.TransferTasksResore
{
    /// <summary>
    /// Crash recovery info of an upload task: what queues the upload again.
    /// </summary>
    [Serializable]
    internal abstract class BaseUploadTransferTaskRecoveryInfo : TransferTaskRecoveryInfo
    {
        protected BaseUploadTransferTaskRecoveryInfo(ITransferTask transferTask)
            : base(transferTask.LocalPath)
        {
            BaseUploadTransferTask task = (BaseUploadTransferTask)transferTask;
            RemotePath = task.RemotePath;
            EncryptionType = task.RemoteFileDescription.Encryption;
            CompressPackages = task.RemoteFileDescription.CompressPackages;
            Index = task.RemoteFileDescription.Index;
            TrialNumber = task.TrialNumber;
            GuiContext = task.TransferGroup.GuiContext;
        }

        [field: NonSerialized]
        protected ITransferTasksManager TasksManager { get; private set; }

        [field: NonSerialized]
        protected IUploadOverwriteDecisionProvider DecisionProvider { get; private set; }

        [field: NonSerialized]
        protected ITransferToken Token { get; private set; }

        protected CymeVelVisualRemotePath RemotePath { get; private set; }

        protected EncryptionType EncryptionType { get; private set; }

        protected bool CompressPackages { get; private set; }

        protected int Index { get; private set; }

        protected int TrialNumber { get; private set; }

        protected GuiProviderContext GuiContext { get; private set; }

        /// <summary>
        /// Gives the parts that queue the upload again.
        /// </summary>
        public void InitializeTask(ITransferTasksManager tasksManager, IUploadOverwriteDecisionProvider decisionProvider, ITransferToken token)
        {
            TasksManager = tasksManager;
            DecisionProvider = decisionProvider;
            Token = token;
        }

        /// <summary>
        /// Queues the upload again; the record stays while the file exists (the transfer manager removes it when the task ends).
        /// </summary>
        public override BehaviourAfterRecovery Recover(ICrashRecoveryInfoHandle crashRecoveryHandle)
        {
            return RecoverInternal(crashRecoveryHandle) ? BehaviourAfterRecovery.KeepRecoveryInfo : BehaviourAfterRecovery.DestroyRecoveryInfo;
        }

        protected abstract bool RecoverInternal(ICrashRecoveryInfoHandle crashRecoveryHandle);
    }
}
