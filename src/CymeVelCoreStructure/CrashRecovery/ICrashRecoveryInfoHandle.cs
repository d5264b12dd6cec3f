namespace CymeVelCoreStructure.CrashRecovery
{
    /// <summary>
    /// Handle of a registered crash-recovery record.
    /// </summary>
    public interface ICrashRecoveryInfoHandle
    {
        /// <summary>
        /// Deletes the record: its operation has ended.
        /// </summary>
        void Remove();
    }
}
