namespace CymeVelCoreStructure.CrashRecovery
{
    /// <summary>
    /// Keeps the crash-recovery records and finishes their operations.
    /// </summary>
    public interface ICrashRecoveryManager
    {
        /// <summary>
        /// Persists the record of an operation that begins.
        /// </summary>
        ICrashRecoveryInfoHandle Register(ICrashRecoveryInfo info);

        /// <summary>
        /// Recovers every record whose <see cref="CrashRecoveryCycleAttribute"/> names one of the given cycles.
        /// </summary>
        void RunRecoveryCycle(CrashRecoveryCycleType cycleTypes);
    }
}
