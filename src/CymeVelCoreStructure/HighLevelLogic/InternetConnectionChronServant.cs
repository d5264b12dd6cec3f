using System;
using CymeVelCoreStructure.CrashRecovery;
using Utils.Chronic;

namespace CymeVelCoreStructure.HighLevelLogic
{
    /// <summary>
    /// The retry manager: every interval it runs the recovery cycle of the database backup uploads left for later.
    /// </summary>
    public class InternetConnectionChronServant : ChronServant
    {
        private readonly ICrashRecoveryManager crashRecoveryManager;

        public InternetConnectionChronServant(ICrashRecoveryManager crashRecoveryManager, TimeSpan retryInterval)
            : base(DateTime.UtcNow + retryInterval, retryInterval, ChronType.Periodical, ServantRestDelayStrategy.Always, "Retry of uploads left for later")
        {
            this.crashRecoveryManager = crashRecoveryManager;
        }

        public override void Serve()
        {
            crashRecoveryManager.RunRecoveryCycle(CrashRecoveryCycleType.DatabaseBackups);
        }
    }
}
