using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using CymeVel.SQLServerDatabaseBackup;
using CymeVel.SQLServerDatabaseBackup.Exceptions;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Backing up now through the started program: the choice of backup type, what a finished upload records,
    /// the refusal while an upload is pending, the LSN fallback and the upload kept for later.
    /// </summary>
    public class BackupTests : StartedProgramTests
    {
        private static readonly string[] Backup = { "backup", "SRV1", "sales" };

        private IDatabaseBackupTask Task
        {
            get { return Program.Feature.BackupConfiguration.GetTaskFromServer("SRV1", "sales"); }
        }

        private string[] LocalFiles
        {
            get { return Directory.GetFiles(Path.Combine(Folder, "profile", "Temp"), "*", SearchOption.AllDirectories); }
        }

        private string[] Stored
        {
            get { return Directory.GetFiles(StoredFolder).OrderBy(f => f, StringComparer.Ordinal).ToArray(); }
        }

        [Fact]
        public void SmartAndNamedBackupsUploadCompressedEncryptedFilesAndCountIncrementals()
        {
            Run("add SRV1 sales /Backups 9 2 1 1");
            var counts = new uint[8];
            string[] types = { "", "", "", "", " full", " diff", " diff", " diff" };
            for (int i = 0; i < types.Length; i++)
            {
                Run("backup SRV1 sales" + types[i]);
                counts[i] = Task.IncrementalBackupsAmountSinceLastFull;
            }

            Assert.Equal(new[] { "FULL", "DIFF", "DIFF", "FULL", "FULL", "DIFF", "DIFF", "DIFF" }, Stored.Select(f => f.Substring(f.Length - 8, 4)));
            Assert.Equal(new uint[] { 0, 1, 2, 0, 0, 1, 2, 2 }, counts);
            Assert.False(Task.ForceFullBackup);
            Assert.Empty(LocalFiles);
            byte[] key = File.ReadAllBytes(Path.Combine(Folder, "profile", "profile.key"));
            foreach (string stored in Stored)
            {
                Assert.EndsWith(".zip", stored);
                byte[] bytes = File.ReadAllBytes(stored);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    byte[] plain = aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16));
                    using (var zip = new ZipArchive(new MemoryStream(plain)))
                    using (var entry = new MemoryStream())
                    {
                        Assert.Equal(Path.GetFileNameWithoutExtension(stored) + ".bak", zip.Entries.Single().FullName);
                        zip.Entries[0].Open().CopyTo(entry);
                        Assert.Equal(Sales, entry.ToArray());
                    }
                }
            }
        }

        [Fact]
        public void BackupIsRefusedWhileAnUploadOfTheDatabaseIsPending()
        {
            Run("add SRV1 sales /Backups 3 2 0 0");
            Storage.Stop();
            var silent = new TcpListener(IPAddress.Loopback, Port);
            silent.Start();
            Program.Execute(Backup, TextWriter.Null);
            Program.Execute(Backup, TextWriter.Null);
            silent.Stop();
            Program.WaitForUploads();

            Assert.Single(LocalFiles);
            Assert.Contains("<SRV1:sales> can't be started because transfer task is uncompleted", File.ReadAllText(Path.Combine(Folder, "profile", "backend.log")));
        }

        [Fact]
        public void DifferentialAfterAnotherProfilesFullBackupFallsBackToFull()
        {
            Run("add SRV1 sales /Backups 5 2 0 0");
            Run("backup SRV1 sales");
            using (var other = new Program(Path.Combine(Folder, "other"), "127.0.0.1", Port, "S-1-5-21-8"))
            {
                other.Execute("add SRV1 sales /Backups 5 2 0 0".Split(' '), TextWriter.Null);
                other.Execute("backup SRV1 sales full".Split(' '), TextWriter.Null);
                other.WaitForUploads();
            }

            Assert.Throws<DifferentialBackupFailedException>(() => Program.Execute("backup SRV1 sales diff".Split(' '), TextWriter.Null));
            Program.WaitForUploads();

            Assert.Equal(3, Stored.Count(f => f.EndsWith("_FULL.bak")));
            Assert.Equal(3, Stored.Length);
            Assert.False(Task.ForceFullBackup);
            Run("backup SRV1 sales diff");
            Assert.EndsWith("_DIFF.bak", Stored.Last());
        }

        [Fact]
        public void UploadWithTheStorageStoppedIsKeptForLaterWithItsFile()
        {
            Run("add SRV1 sales /Backups 3 2 0 0");
            Storage.Stop();
            Run("backup SRV1 sales");

            Assert.Single(Directory.GetFiles(Path.Combine(Folder, "profile", "CrashRecovery")));
            Assert.Equal(Sales, File.ReadAllBytes(Assert.Single(LocalFiles)));
            Assert.True(Task.ForceFullBackup);
            Assert.Null(Task.LastBackupTime);
            Run("backup SRV1 sales");
            Assert.Single(LocalFiles);
        }
    }
}
