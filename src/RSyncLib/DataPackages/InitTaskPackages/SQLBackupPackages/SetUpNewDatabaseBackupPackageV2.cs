using System.IO;

namespace RSyncLib.DataPackages.InitTaskPackages.SQLBackupPackages
{
    /// <summary>
    /// Asks for a new database backup record; the answer is its id.
    /// </summary>
    public sealed class SetUpNewDatabaseBackupPackageV2 : DataPackage
    {
        private readonly string userSid;
        private readonly string serverName;
        private readonly string databaseName;
        private readonly uint maxBackupsAmount;
        private readonly string scheduleName;

        public SetUpNewDatabaseBackupPackageV2(string userSid, string serverName, string databaseName, uint maxBackupsAmount, string scheduleName)
            : base(PackageType.SetUpDatabaseBackup)
        {
            this.userSid = userSid;
            this.serverName = serverName;
            this.databaseName = databaseName;
            this.maxBackupsAmount = maxBackupsAmount;
            this.scheduleName = scheduleName;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(userSid);
            writer.Write(serverName);
            writer.Write(databaseName);
            writer.Write(maxBackupsAmount);
            writer.Write(scheduleName);
        }
    }
}
