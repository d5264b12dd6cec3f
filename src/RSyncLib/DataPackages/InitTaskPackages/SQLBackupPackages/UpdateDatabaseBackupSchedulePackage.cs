using System.IO;

namespace RSyncLib.DataPackages.InitTaskPackages.SQLBackupPackages
{
    /// <summary>
    /// Changes the schedule of a database backup record.
    /// </summary>
    public sealed class UpdateDatabaseBackupSchedulePackage : DataPackage
    {
        private readonly long databaseBackupId;
        private readonly string scheduleName;

        public UpdateDatabaseBackupSchedulePackage(long databaseBackupId, string scheduleName) : base(PackageType.UpdateDatabaseBackupSchedule)
        {
            this.databaseBackupId = databaseBackupId;
            this.scheduleName = scheduleName;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(databaseBackupId);
            writer.Write(scheduleName);
        }
    }
}
