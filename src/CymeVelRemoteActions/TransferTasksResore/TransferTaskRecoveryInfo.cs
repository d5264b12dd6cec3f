using System;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.CrashRecovery;

namespace CymeVelRemoteActions.TransferTasksResore
{
    /// <summary>
    /// Crash recovery info of a transfer task.
    /// </summary>
    [Serializable]
    public abstract class TransferTaskRecoveryInfo : ICrashRecoveryInfo
    {
        protected TransferTaskRecoveryInfo(CymeVelLocalPath localPath)
        {
            LocalPath = localPath;
        }

        /// <summary>
        /// The local file of the task.
        /// </summary>
        public CymeVelLocalPath LocalPath { get; private set; }

        public abstract BehaviourAfterRecovery Recover(ICrashRecoveryInfoHandle crashRecoveryHandle);
    }
}
