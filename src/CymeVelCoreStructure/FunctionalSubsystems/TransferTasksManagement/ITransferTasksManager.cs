using CymeVelCoreStructure.CrashRecovery;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// The transfer queue.
    /// </summary>
    public interface ITransferTasksManager
    {
        /// <summary>
        /// Gives a token for queuing upload tasks.
        /// </summary>
        ITransferToken GetUploadToken();

        /// <summary>
        /// Queues a task and registers its recovery info until it ends; false if its file is already queued.
        /// </summary>
        bool AddToQueue(ITransferTask task);

        /// <summary>
        /// Queues a recovered task whose info is registered under the given handle; false if its file is already queued.
        /// </summary>
        bool AddToQueue(ITransferTask task, ICrashRecoveryInfo info, ICrashRecoveryInfoHandle handle);
    }
}
