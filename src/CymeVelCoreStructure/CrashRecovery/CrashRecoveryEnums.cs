using System;

namespace CymeVelCoreStructure.CrashRecovery
{
    /// <summary>
    /// Recovery cycles: user actions are finished at the start, database backup uploads also by the retry servant.
    /// </summary>
    [Flags]
    public enum CrashRecoveryCycleType
    {
        KindOfUserAction = 1,
        DatabaseBackups = 2
    }

    /// <summary>
    /// What becomes of a record after its recovery.
    /// </summary>
    public enum BehaviourAfterRecovery
    {
        DestroyRecoveryInfo,
        KeepRecoveryInfo
    }
}
