using System;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.RemoteCommunication.RSync;
using CymeVelRemoteActions;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// A task of the transfer queue.
    /// </summary>
    public interface ITransferTask
    {
        /// <summary>
        /// Identifier of the task.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The local file of the task.
        /// </summary>
        CymeVelLocalPath LocalPath { get; }

        /// <summary>
        /// State of the task.
        /// </summary>
        TransferStatus Status { get; }

        /// <summary>
        /// True once the task left the queue without finishing.
        /// </summary>
        bool BecameObsolete { get; }

        /// <summary>
        /// Raised when the status or obsolescence changes.
        /// </summary>
        event EventHandler<TransferTaskUpdatedEventArgs> Updated;

        /// <summary>
        /// Creates the info that recovers the task after a crash.
        /// </summary>
        ICrashRecoveryInfo CreateNewRecoveryInfo();

        /// <summary>
        /// Performs the transfer; returns the recovery info to keep for a later retry, or null.
        /// </summary>
        ICrashRecoveryInfo Run(IRSyncConnector connector, IActionsAbstractFactory actionsFactory);
    }
}
