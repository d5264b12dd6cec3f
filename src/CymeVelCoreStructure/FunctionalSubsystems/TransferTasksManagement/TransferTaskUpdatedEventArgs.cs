using System;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// Data of a transfer task's Updated event.
    /// </summary>
    public class TransferTaskUpdatedEventArgs : EventArgs
    {
        public TransferTaskUpdatedEventArgs(ITransferTask task)
        {
            Task = task;
        }

        /// <summary>
        /// The updated task.
        /// </summary>
        public ITransferTask Task { get; private set; }
    }
}
