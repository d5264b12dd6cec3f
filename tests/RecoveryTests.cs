using System.IO;
using System.Linq;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVel.StorageServerStandIn;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Crash recovery: an info left in the profile stands for a program stopped before the operation's end.
    /// </summary>
    public class RecoveryTests : StartedProgramTests
    {
        private string[] Infos
        {
            get { return Directory.GetFiles(Path.Combine(Folder, "profile", "CrashRecovery"), "*.cri"); }
        }

        private IDatabaseBackupTask Task
        {
            get { return Program.Feature.BackupConfiguration.GetTaskFromServer("SRV1", "sales"); }
        }

        private void Restart()
        {
            Program.Dispose();
            Program = StartProgram();
            Program.WaitForUploads();
        }

        [Fact]
        public void InterruptedAddIsCompletedAtTheNextStart()
        {
            IDatabaseBackupTask task = DatabaseBackupTask.CreateNewBackupTask("SRV1", "sales", AuthenticationType.WindowsIntegrated, null, null,
                CymeVelVisualRemotePath.Wrap("/Backups"), "t1", 2, false, false, null, 0);
            task.ScheduleId = 0;
            Program.CrashRecoveryManager.Register(task.CreateAddBackupRecoveryInfo(3, GuiProviderContext.InteractiveGui));
            Restart();

            BackupRecord record = Storage.State.Records.Single();
            Assert.Equal(3u, record.Kept);
            Assert.Equal(record.Id, Task.BackupInfoIdOnServer);
            Assert.Empty(Infos);
        }

        [Fact]
        public void InterruptedEditAndRemoveAreCompletedAtTheNextStart()
        {
            Run("add SRV1 sales /Backups 3 2 0 0");
            IDatabaseBackupTask task = Task;
            task.ForceFullBackup = false;
            Program.CrashRecoveryManager.Register(task.CreateEditBackupRecoveryInfo(5));
            Restart();

            Assert.Equal(5u, Storage.State.Records.Single().Kept);
            Assert.False(Task.ForceFullBackup);
            Assert.Empty(Infos);

            Program.CrashRecoveryManager.Register(Task.CreateRemoveBackupRecoveryInfo());
            Restart();

            Assert.Null(Task);
            Assert.Empty(Storage.State.Records);
            Assert.Empty(Infos);
        }

        [Fact]
        public void UploadLeftWhileTheStorageWasDownIsUploadedOnceItIsBack()
        {
            Run("add SRV1 sales /Backups 3 2 0 0");
            Storage.Stop();
            Run("backup SRV1 sales");
            Assert.Single(Infos);

            StartStorage();
            Program.RetryManager.Serve();
            Program.WaitForUploads();

            Assert.Equal(Sales, File.ReadAllBytes(Directory.GetFiles(StoredFolder).Single()));
            Assert.Empty(Infos);
        }

        [Fact]
        public void UploadInfoWhoseFileIsGoneRemovesTheRemoteFileAndBacksUpAgain()
        {
            Run("add SRV1 sales /Backups 3 2 0 0");
            Storage.Stop();
            Run("backup SRV1 sales");
            string info = Infos.Single();
            byte[] kept = File.ReadAllBytes(info);
            StartStorage();
            Restart();
            Assert.Empty(Infos);
            string uploaded = Directory.GetFiles(StoredFolder).Single();
            // The info put back stands for a stop after the upload, which deleted the local file, and before the info's removal.
            File.WriteAllBytes(info, kept);
            Restart();

            string stored = Directory.GetFiles(StoredFolder).Single();
            Assert.NotEqual(uploaded, stored);
            Assert.Equal(Sales, File.ReadAllBytes(stored));
            Assert.Empty(Infos);
        }
    }
}
