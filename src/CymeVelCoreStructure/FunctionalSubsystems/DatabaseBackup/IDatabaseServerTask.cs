using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// Backup settings of a whole SQL server, applied to its databases.
    /// </summary>
    public interface IDatabaseServerTask
    {
        long TaskId { get; }

        string Server { get; }

        long ScheduleId { get; }

        AuthenticationType AuthenticationType { get; }

        string Login { get; }

        string Password { get; }

        long? CredentialsId { get; }

        CymeVelVisualRemotePath TargetRemotePath { get; }

        uint MaxIncrementalBackupsAmount { get; }

        uint MaxBackupsOnServer { get; }

        bool Compression { get; }

        long Encrypted { get; }

        bool AutoAddDBs { get; }

        long UpdateScheduleId { get; }

        long UpdateFilterId { get; }
    }
}
