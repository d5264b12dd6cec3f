using System;

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// What a database backup produced.
    /// </summary>
    public class BackupInformationData
    {
        public string PathToFile { get; set; }

        public bool Compressed { get; set; }

        public DBBackupType Type { get; set; }

        public DateTime? BackupStartDate { get; set; }

        public string BackupComment { get; set; }

        public decimal? LastCheckpointLsn { get; set; }
    }
}
