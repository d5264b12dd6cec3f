namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// Keeps a transfer group alive while its tasks are being prepared.
    /// </summary>
    public interface ITransferGroupPreparingHandle
    {
        /// <summary>
        /// Releases the group.
        /// </summary>
        void ReleaseHandle();
    }
}
