using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// Settings of a database backup task to be added.
    /// </summary>
    public class NewDBBackupParams
    {
        public NewDBBackupParams(string serverName, uint maxBackupsOnServer, AuthenticationType authenticationType, string login, string password,
            CymeVelVisualRemotePath remotePath, long scheduleId, uint maxIncrementalBackups, bool packagesCompression, bool encryption, long? credentialsId)
        {
            ServerName = serverName;
            MaxBackupsOnServer = maxBackupsOnServer;
            AuthenticationType = authenticationType;
            Login = login;
            Password = password;
            RemotePath = remotePath;
            ScheduleId = scheduleId;
            MaxIncrementalBackups = maxIncrementalBackups;
            PackagesCompression = packagesCompression;
            Encryption = encryption;
            CredentialsId = credentialsId;
        }

        public string ServerName { get; private set; }

        public uint MaxBackupsOnServer { get; private set; }

        public AuthenticationType AuthenticationType { get; private set; }

        public string Login { get; private set; }

        public string Password { get; private set; }

        public CymeVelVisualRemotePath RemotePath { get; private set; }

        public long ScheduleId { get; private set; }

        public uint MaxIncrementalBackups { get; private set; }

        public bool PackagesCompression { get; private set; }

        public bool Encryption { get; private set; }

        public long? CredentialsId { get; private set; }
    }
}
