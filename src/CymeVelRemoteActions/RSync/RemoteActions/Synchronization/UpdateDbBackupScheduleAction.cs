using RSyncLib;
using RSyncLib.DataPackages.InitTaskPackages.SQLBackupPackages;

namespace CymeVelRemoteActions.RSync.RemoteActions.Synchronization
{
    /// <summary>
    /// Changes the schedule of a database backup record on the storage server.
    /// </summary>
    internal sealed class UpdateDbBackupScheduleAction : RSyncRemoteAction
    {
        private readonly long databaseBackupId;
        private readonly string scheduleName;

        public UpdateDbBackupScheduleAction(global::Utils.ILoggedUserContext loggedUserContext, long databaseBackupId, string scheduleName)
            : base(loggedUserContext)
        {
            this.databaseBackupId = databaseBackupId;
            this.scheduleName = scheduleName;
        }

        protected override void ProceedRequestInternal(PackageOrientedStream pOS)
        {
            pOS.SendPackage(new UpdateDatabaseBackupSchedulePackage(databaseBackupId, scheduleName));
        }
    }
}
