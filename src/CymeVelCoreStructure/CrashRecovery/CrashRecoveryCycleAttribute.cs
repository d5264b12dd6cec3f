using System;

namespace CymeVelCoreStructure.CrashRecovery
{
    /// <summary>
    /// Names the recovery cycles in which a crash-recovery record is recovered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CrashRecoveryCycleAttribute : Attribute
    {
        /// <summary>
        /// The cycles in which the record is recovered.
        /// </summary>
        public CrashRecoveryCycleType RecoveryCycleTypes { get; set; }
    }
}
