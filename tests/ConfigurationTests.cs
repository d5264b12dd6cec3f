using System;
using System.IO;
using System.Linq;
using CymeVel.SQLServerDatabaseBackup;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.Configuration;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using DatabaseCommonTools;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The configuration of a new profile: tasks, server tasks, their flags, and the migration.
    /// </summary>
    public class ConfigurationTests : TempFolderTests
    {
        private readonly CredentialsStore _credentials;
        private readonly SynchronizationDatabase _synchronization;
        private readonly DatabaseBackupConfiguration _configuration;

        public ConfigurationTests()
        {
            string path = Path.Combine(Folder, "configuration.db");
            _credentials = new CredentialsStore(Path.Combine(Folder, "credentials.db"));
            _synchronization = new SynchronizationDatabase(Path.Combine(Folder, "synchronization.db"));
            _configuration = new DatabaseBackupConfiguration(new LocalDatabaseCreationHandle(path, DatabaseBackupSchema.CreationScript),
                new SQLiteConnectionProvider(path), _credentials, _synchronization);
        }

        private void AddTask(string server, string database, long idOnServer, AuthenticationType authentication = AuthenticationType.None, long? credentialsId = null)
        {
            IDatabaseBackupTask task = DatabaseBackupTask.CreateNewBackupTask(server, database, authentication, null, null,
                CymeVelVisualRemotePath.Wrap("/SQL/" + server), "tmp-" + database, 5, false, false, credentialsId, 0);
            task.BackupInfoIdOnServer = idOnServer;
            _configuration.AddNewTask(task, _credentials);
        }

        [Fact]
        public void TasksAndServerTasksAreStoredAndReadBack()
        {
            int credentialsId = _credentials.SaveCredential(new OrdinaryCredentials("sa", "secret"));
            AddTask("SQL1", "Sales", 11, AuthenticationType.SQLAuthentication, credentialsId);
            AddTask("SQL1", "Stock", 12, AuthenticationType.SQLAuthentication, credentialsId);
            AddTask("SQL2", "Hr", 13);

            Assert.Equal(3, _configuration.GetAllTasks().Count);
            Assert.Equal(new[] { "Sales", "Stock" }, _configuration.GetAllTasksFromServer("SQL1").Select(t => t.DatabaseName).OrderBy(n => n));
            Assert.Equal("Stock", _configuration.GetTaskFromServer(12).DatabaseName);
            Assert.Equal(2, _configuration.GetAllServerTasks().Count);
            ServerBackupTask server = (ServerBackupTask)_configuration.GetServerTask("SQL1");
            Assert.NotEqual(credentialsId, server.CredentialsId);
            OrdinaryCredentials copied = (OrdinaryCredentials)new CredentialsStore(Path.Combine(Folder, "credentials.db")).TryFindCredentials((int)server.CredentialsId.Value);
            Assert.Equal(("sa", "secret"), (copied.User, copied.Password));
            Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite, File.GetUnixFileMode(Path.Combine(Folder, "credentials.db")));

            DatabaseBackupTask sales = (DatabaseBackupTask)_configuration.GetTaskFromServer("SQL1", "Sales");
            sales.MaxIncrementalBackupsAmount = 9;
            _configuration.UpdateTaskData(sales);
            sales.LastBackupTime = new DateTime(2024, 5, 6, 7, 8, 9);
            sales.IncrementalBackupsAmountSinceLastFull = 2;
            sales.LastCheckpointLSN = 42m;
            _configuration.UpdateLastBackupInfoOnly(sales);
            _configuration.SetCompression(sales, true);
            _configuration.SetEncryption(sales, true);
            IDatabaseBackupTask read = _configuration.GetTaskFromServer("SQL1", "Sales");
            Assert.Equal((9u, sales.LastBackupTime, 2u, sales.LastCheckpointLSN, true, 1L),
                (read.MaxIncrementalBackupsAmount, read.LastBackupTime, read.IncrementalBackupsAmountSinceLastFull, read.LastCheckpointLSN, read.Compression, read.Encrypted));
            IDatabaseBackupTask stock = _configuration.GetTaskFromServer("SQL1", "Stock");
            Assert.Equal((false, 0L), (stock.Compression, stock.Encrypted));

            server.MaxBackupsOnServer = 7;
            server.AutoAddDBs = true;
            _configuration.UpdateServerBackupTask(server);
            IDatabaseServerTask serverRead = _configuration.GetServerTask("SQL1");
            Assert.Equal((7u, true), (serverRead.MaxBackupsOnServer, serverRead.AutoAddDBs));
        }

        /// <summary>
        /// Each login kind is stored as one flag and read back equal to all its names, on tasks and server tasks.
        /// </summary>
        [Fact]
        public void AuthenticationTypeAliasesSurviveStorage()
        {
            AddTask("SQL1", "Sales", 11, AuthenticationType.SQLAuthentication, _credentials.SaveCredential(new OrdinaryCredentials("sa", "pw")));
            AddTask("SQL2", "Hr", 12, AuthenticationType.None);

            Assert.Equal(AuthenticationType.FullAuthentication, _configuration.GetTaskFromServer(11).AuthenticationType);
            Assert.Equal(AuthenticationType.SQLAuthentication, _configuration.GetServerTask("SQL1").AuthenticationType);
            Assert.Equal(AuthenticationType.WindowsIntegrated, _configuration.GetTaskFromServer(12).AuthenticationType);
            Assert.Equal(AuthenticationType.AuthenticationTypeWindows, _configuration.GetServerTask("SQL2").AuthenticationType);
        }

        [Fact]
        public void ServerTaskGoesWithItsLastTask()
        {
            AddTask("SQL1", "Sales", 11);
            AddTask("SQL1", "Stock", 12);

            _configuration.RemoveTask(_configuration.GetTaskFromServer(11));
            Assert.NotNull(_configuration.GetServerTask("SQL1"));
            _configuration.RemoveTask(_configuration.GetTaskFromServer(12));
            Assert.Null(_configuration.GetServerTask("SQL1"));
            Assert.Empty(_configuration.GetAllTasks());
        }

        [Fact]
        public void MigrateAddsAMissingServerTaskOnce()
        {
            AddTask("SQL1", "Sales", 11);
            AddTask("SQL1", "Stock", 12);
            Scalar(Path.Combine(Folder, "configuration.db"), "DELETE FROM backup_remote_authentication;");
            SQLServerBackupMigration migration = new SQLServerBackupMigration(_configuration, new ProfileConfiguration(Folder, "/Backups"), _synchronization);

            migration.Migrate();
            migration.Migrate();

            IDatabaseServerTask server = Assert.Single(_configuration.GetAllServerTasks());
            Assert.Equal(("SQL1", "/Backups"), (server.Server, server.TargetRemotePath.FullPath));
        }
    }
}
