namespace CymeVelCoreStructure.CrashRecovery
{
    /// <summary>
    /// A [Serializable] record of an operation that must be finished if the program stops in its middle.
    /// </summary>
    public interface ICrashRecoveryInfo
    {
        /// <summary>
        /// Finishes the recorded operation; the result says whether the record is deleted.
        /// </summary>
        BehaviourAfterRecovery Recover(ICrashRecoveryInfoHandle crashRecoveryHandle);
    }
}
