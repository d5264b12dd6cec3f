using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CymeVel.SQLServerDatabaseBackup;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVel.SQLServerDatabaseBackup.Exceptions;
using CymeVel.StorageServerStandIn;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Base of tests that start the program as its start does, with both stand-ins: SQL Server on a folder holding
    /// server SRV1 with database sales, and the storage server in-process on a free loopback port.
    /// </summary>
    public abstract class StartedProgramTests : TempFolderTests
    {
        protected readonly byte[] Sales = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
        protected readonly int Port;
        protected StorageServer Storage;
        protected Program Program;

        protected StartedProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "sql", "SRV1"));
            File.WriteAllBytes(Path.Combine(Folder, "sql", "SRV1", "sales"), Sales);
            Environment.SetEnvironmentVariable("CYMEVEL_SQLSERVER_ROOT", Path.Combine(Folder, "sql"));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            StartStorage();
            Program = StartProgram();
        }

        protected string StoredFolder
        {
            get { return Path.Combine(Folder, "storage", "files", "Backups"); }
        }

        protected void StartStorage()
        {
            Storage = new StorageServer(Path.Combine(Folder, "storage"), Port);
            Storage.Start();
        }

        protected Program StartProgram()
        {
            return new Program(Path.Combine(Folder, "profile"), "127.0.0.1", Port, "S-1-5-21-7");
        }

        /// <summary>
        /// Runs a typed command, waits for the uploads it queued and returns what it printed.
        /// </summary>
        protected string Run(string command)
        {
            var output = new StringWriter();
            Program.Execute(command.Split(' '), output);
            Program.WaitForUploads();
            return output.ToString();
        }

        public override void Dispose()
        {
            Program.Dispose();
            Storage.Stop();
            base.Dispose();
        }
    }

    /// <summary>
    /// The jobs of the started program, typed as commands.
    /// </summary>
    public class ProgramTests : StartedProgramTests
    {
        private IDatabaseBackupConfiguration Configuration
        {
            get { return Program.Feature.BackupConfiguration; }
        }

        private void AddDatabases(string server, params string[] databases)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "sql", server));
            foreach (string database in databases)
                File.WriteAllBytes(Path.Combine(Folder, "sql", server, database), Sales);
        }

        [Fact]
        public void ServersAndTheirDatabasesAreListedWithALoginCheck()
        {
            AddDatabases("SRV1", "crm");
            AddDatabases("SRV2");
            File.WriteAllText(Path.Combine(Folder, "sql", "SRV1", "logins.txt"), "sa:secret");

            Assert.Equal("SRV1\nSRV2\nok\n", Run("servers"));
            Assert.Equal("crm\nsales\nok\n", Run("databases SRV1 sa secret"));
            Assert.Throws<ServerConectionFailedException>(() => Run("databases SRV1 sa wrong"));
        }

        /// <summary>
        /// New databases that the mask allows take the server task's settings; a database with a task keeps its own.
        /// </summary>
        [Fact]
        public void AddAllTakesTheServerSettingsForNewDatabasesTheMaskAllows()
        {
            AddDatabases("SRV1", "stock", "staff", "crm");
            Run("add SRV1 sales /Backups 3 2 0 0");
            Run("server SRV1 4 3 1 0");
            Run("add-all SRV1 s*");

            Assert.Equal(new[] { "sales", "staff", "stock" }, Configuration.GetAllTasks().Select(t => t.DatabaseName).OrderBy(n => n));
            Assert.All(new[] { "staff", "stock" }, name =>
            {
                IDatabaseBackupTask task = Configuration.GetTaskFromServer("SRV1", name);
                Assert.Equal((3u, true, 4u), (task.MaxIncrementalBackupsAmount, task.Compression, Storage.State.Records.Single(r => r.Database == name).Kept));
            });
            IDatabaseBackupTask sales = Configuration.GetTaskFromServer("SRV1", "sales");
            Assert.Equal((2u, false, 3u), (sales.MaxIncrementalBackupsAmount, sales.Compression, Storage.State.Records.Single(r => r.Database == "sales").Kept));
        }

        /// <summary>
        /// A task on its server task's schedule sends that schedule when the storage server lacks it.
        /// </summary>
        [Fact]
        public void AddSendsTheServerTaskScheduleTheStorageServerLacks()
        {
            AddDatabases("SRV1", "crm");
            Run("add SRV1 sales /Backups 3 2 0 0");
            Scalar(Path.Combine(Folder, "profile", "synchronization.db"), "INSERT INTO schedules VALUES (5, 'Nightly');");
            var server = (ServerBackupTask)Configuration.GetServerTask("SRV1");
            server.ScheduleId = 5;
            Configuration.UpdateServerBackupTask(server);

            Run("add SRV1 crm /Backups 3 2 0 0");

            Assert.Equal("Nightly", Storage.State.Records.Single(r => r.Database == "crm").Schedule);
        }

        [Fact]
        public void EditChangesTheBackupsKeptAndRemoveTakesTaskServerTaskAndRecord()
        {
            Run("add SRV1 sales /Backups 3 2 0 0");
            Run("edit SRV1 sales 5");

            Assert.Equal(5u, Storage.State.Records.Single().Kept);
            Assert.NotNull(Configuration.GetTaskFromServer("SRV1", "sales"));

            Run("remove SRV1 sales");

            Assert.Null(Configuration.GetTaskFromServer("SRV1", "sales"));
            Assert.Null(Configuration.GetServerTask("SRV1"));
            Assert.Empty(Storage.State.Records);
        }

        [Fact]
        public void BackgroundServantDeletesStrayBackupFilesOfTheTaskOnly()
        {
            Run("add SRV1 sales /Backups 3 2 0 0");
            string folder = Path.Combine(Folder, "profile", "Temp", Configuration.GetTaskFromServer("SRV1", "sales").TemporaryLocalPath);
            Directory.CreateDirectory(folder);
            string stray = Path.Combine(folder, new BackupFileNameFilter("SRV1", "sales").CreateServerFileName(DateTime.Now, DBBackupType.FULL));
            string other = Path.Combine(folder, new BackupFileNameFilter("SRV1", "crm").CreateServerFileName(DateTime.Now, DBBackupType.FULL));
            File.WriteAllBytes(stray, Sales);
            File.WriteAllBytes(other, Sales);

            Program.Feature.BackgroundTask.Serve();

            Assert.False(File.Exists(stray));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void StartedProgramBacksUpADatabaseToTheStorageServer()
        {
            Run("add SRV1 sales /Backups 3 2 0 0");
            Run("backup SRV1 sales");

            string stored = Directory.GetFiles(StoredFolder).Single();
            Assert.EndsWith("_FULL.bak", stored);
            Assert.Equal(Sales, File.ReadAllBytes(stored));
            Assert.False(Program.Feature.BackupConfiguration.GetTaskFromServer("SRV1", "sales").ForceFullBackup);
        }
    }
}
