using System.IO;

namespace RSyncLib.DataPackages.InitTaskPackages.SQLBackupPackages
{
    /// <summary>
    /// Changes the number of backups a database backup record keeps.
    /// </summary>
    public sealed class UpdateDatabaseBackupPackage : DataPackage
    {
        private readonly ulong databaseBackupId;
        private readonly uint maxBackupsAmount;

        public UpdateDatabaseBackupPackage(ulong databaseBackupId, uint maxBackupsAmount) : base(PackageType.UpdateDatabaseBackup)
        {
            this.databaseBackupId = databaseBackupId;
            this.maxBackupsAmount = maxBackupsAmount;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(databaseBackupId);
            writer.Write(maxBackupsAmount);
        }
    }
}
