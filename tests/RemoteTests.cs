using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using CymeVel.StorageServerStandIn;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.HighLevelLogic;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;
using CymeVelCoreStructure.RemoteCommunication.RSync;
using CymeVelCoreStructure.TaskScheduler;
using CymeVelRemoteActions;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Remote actions through the connector against the storage server stand-in, started in-process.
    /// </summary>
    public sealed class RemoteTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid().ToString("N"));
        private readonly StorageServer server;
        private readonly RSyncConnector connector;
        private readonly Utils.LoggedUserContext user = new Utils.LoggedUserContext("sid");
        private readonly DatabaseBackupActionFactory backupActions;
        private readonly ActionsAbstractFactory actions;
        private readonly UserQueriesFacade queries;
        private readonly Scheduler scheduler;

        public RemoteTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StorageServer(Path.Combine(folder, "server"), port);
            server.Start();
            connector = new RSyncConnector("127.0.0.1", port);
            var decorators = new StreamDecoratorProviderFactory(Path.Combine(folder, "key"));
            backupActions = new DatabaseBackupActionFactory(user, decorators, new PackageCompressionFeature());
            actions = new ActionsAbstractFactory(user, decorators, new PackageCompressionFeature());
            queries = new UserQueriesFacade(connector, user);
            scheduler = new Scheduler(new Schedules(), connector, user);
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RecordIsSetUpUpdatedAndRemoved()
        {
            Assert.Throws<ScheduleNotFoundException>(() => Run(backupActions.CreateSetUpDatabaseBackup("sid", "srv", "db", 3, "schedule-7")));
            scheduler.Persist(scheduler.GetSchedule(7));
            long id = SetUp(3, "schedule-7");
            Assert.Equal(id, queries.GetDatabaseBackupId("srv", "db"));
            Assert.Null(queries.GetDatabaseBackupId("srv", "other"));

            Run(backupActions.CreateUpdateDatabaseBackup((ulong)id, 5));
            Run(backupActions.CreateUpdateDbBackupScheduleAction((ulong)id, "schedule-8"));
            BackupRecord record = server.State.Records.Single();
            Assert.Equal((5u, "schedule-8"), (record.Kept, record.Schedule));

            Run(backupActions.CreateRemoveDatabaseBackup((ulong)id));
            Assert.Null(queries.GetDatabaseBackupId("srv", "db"));
            Assert.Throws<DatabaseBackupInfoNotFoundException>(() => Run(backupActions.CreateRemoveDatabaseBackup((ulong)id)));
            Assert.Throws<DatabaseBackupInfoNotFoundException>(() => Run(backupActions.CreateUpdateDatabaseBackup((ulong)id, 1)));
        }

        [Fact]
        public void BackupFilesAreAddedKeptOverwrittenAndRemoved()
        {
            scheduler.Persist(scheduler.GetSchedule(1));
            long record = SetUp(2, "schedule-1");
            var dbFolder = CymeVelVisualRemotePath.Wrap("/SQL/srv/db");
            Run(actions.CreateMakeFoldersAction(dbFolder));
            long folderId = IdOf(dbFolder).Value;
            byte[] content = Enumerable.Range(0, 100000).Select(i => (byte)(i % 7)).ToArray();
            for (int i = 1; i <= 3; i++)
            {
                Run(backupActions.CreateAddDatabaseBackupAction(folderId, "b" + i + ".bak", content.Length, DateTime.Now, 32, "application/octet-stream",
                    Local(content), new RemoteFileDescription(true, false), record, "comment", DBBackupType.Full));
            }
            Assert.Null(IdOf(dbFolder.Combine("b1.bak")));
            Assert.NotNull(IdOf(dbFolder.Combine("b2.bak")));
            string stored = Path.Combine(folder, "server", "files", "SQL", "srv", "db", "b3.bak");
            Assert.Equal(content, Decrypt(File.ReadAllBytes(stored)));

            byte[] changed = { 1, 2, 3 };
            Run(actions.CreateOverwriteFileRemoteAction(IdOf(dbFolder.Combine("b3.bak")).Value, DateTime.Now, 32, false, "application/octet-stream",
                Local(changed), new RemoteFileDescription(false, true)));
            Assert.Equal(changed, File.ReadAllBytes(stored));

            Run(actions.CreateRemoveAction(new List<long> { folderId }));
            Assert.Null(IdOf(dbFolder.Combine("b3.bak")));
            Assert.False(File.Exists(stored));
        }

        [Fact]
        public void UnreachableServerIsInternalError()
        {
            server.Stop();
            Assert.IsType<SocketException>(Assert.Throws<RSyncServerInternalException>(() => queries.GetDatabaseBackupId("srv", "db")).InnerException);
        }

        private void Run(IRemoteAction action)
        {
            using (action)
            using (IActionSession session = connector.CreateSingleActionSession())
            {
                session.PerformAction(action);
            }
        }

        private long SetUp(uint kept, string schedule)
        {
            var setUp = backupActions.CreateSetUpDatabaseBackup("sid", "srv", "db", kept, schedule);
            Run(setUp);
            return setUp.DatabaseBackupId;
        }

        private long? IdOf(CymeVelVisualRemotePath path)
        {
            return queries.GetFileSystemHandle(path).GetElement().DatabaseId;
        }

        private FileStream Local(byte[] content)
        {
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(path, content);
            return File.OpenRead(path);
        }

        private byte[] Decrypt(byte[] stored)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = File.ReadAllBytes(Path.Combine(folder, "key"));
                return aes.DecryptCbc(stored.AsSpan(16), stored.AsSpan(0, 16));
            }
        }

        /// <summary>
        /// Schedule names made from their ids.
        /// </summary>
        private sealed class Schedules : ISynchronizationDatabase
        {
            public string GetScheduleName(long scheduleId)
            {
                return "schedule-" + scheduleId;
            }

            public IFileFilter GetDefaultFilter()
            {
                return null;
            }
        }
    }
}
