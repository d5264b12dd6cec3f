using System.IO;

namespace RSyncLib.DataPackages.InitTaskPackages.SQLBackupPackages
{
    /// <summary>
    /// Removes a database backup record.
    /// </summary>
    public sealed class RemoveDatabaseBackupPackage : DataPackage
    {
        private readonly ulong databaseBackupId;

        public RemoveDatabaseBackupPackage(ulong databaseBackupId) : base(PackageType.RemoveDatabaseBackup)
        {
            this.databaseBackupId = databaseBackupId;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(databaseBackupId);
        }
    }
}
