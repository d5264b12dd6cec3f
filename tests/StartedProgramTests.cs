using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CymeVel.SQLServerDatabaseBackup;
using CymeVel.StorageServerStandIn;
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
        /// Runs a typed command and waits for the uploads it queued.
        /// </summary>
        protected void Run(string command)
        {
            Program.Execute(command.Split(' '), TextWriter.Null);
            Program.WaitForUploads();
        }

        public override void Dispose()
        {
            Program.Dispose();
            Storage.Stop();
            base.Dispose();
        }
    }

    /// <summary>
    /// The started program backs a database up.
    /// </summary>
    public class ProgramTests : StartedProgramTests
    {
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
