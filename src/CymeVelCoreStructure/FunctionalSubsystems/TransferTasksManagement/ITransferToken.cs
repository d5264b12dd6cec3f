using System;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// A token of the transfer tasks manager, held while tasks are being queued.
    /// </summary>
    public interface ITransferToken : IDisposable
    {
    }
}
