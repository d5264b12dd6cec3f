using System;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using CymeVelCoreStructure.HighLevelLogic.GUI;

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// A backup task of one database of a SQL server.
    /// </summary>
    public interface IDatabaseBackupTask
    {
        long BackupTaskId { get; }

        long ScheduleId { get; set; }

        string Server { get; }

        string DatabaseName { get; }

        AuthenticationType AuthenticationType { get; }

        string Login { get; }

        string Password { get; }

        long? CredentialsId { get; }

        CymeVelVisualRemotePath TargetRemotePath { get; }

        string TemporaryLocalPath { get; }

        bool ForceFullBackup { get; set; }

        DateTime? LastBackupTime { get; set; }

        DateTime? LastBackupStartTime { get; set; }

        uint IncrementalBackupsAmountSinceLastFull { get; set; }

        uint MaxIncrementalBackupsAmount { get; }

        long? BackupInfoIdOnServer { get; set; }

        bool Compression { get; }

        long Encrypted { get; }

        decimal? LastCheckpointLSN { get; set; }

        ICrashRecoveryInfo CreateAddBackupRecoveryInfo(uint maxBackups, GuiProviderContext guiCtx);

        ICrashRecoveryInfo CreateEditBackupRecoveryInfo(uint maxBackups);

        ICrashRecoveryInfo CreateRemoveBackupRecoveryInfo();
    }
}
