using System;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The names of backup files.
    /// </summary>
    public class BackupFileNameFilterTests
    {
        [Fact]
        public void NamesItMakesAreBackupFilesOfItsServerAndDatabaseOnly()
        {
            var filter = new BackupFileNameFilter(@"SRV1\INST", "sales");
            var time = new DateTime(2026, 12, 10, 14, 0, 0, 123);
            string[] names = { filter.CreateServerFileName(time, DBBackupType.FULL), filter.CreateServerFileName(time, DBBackupType.DIFF, true), filter.CreateTemporaryCompressedFile(time) };

            Assert.EndsWith("_FULL.bak", names[0]);
            Assert.EndsWith("_DIFF.zip", names[1]);
            Assert.All(names, name => Assert.True(filter.IsBackupFile(name)));
            Assert.All(names, name => Assert.False(new BackupFileNameFilter(@"SRV1\INST", "sales2").IsBackupFile(name)));
            Assert.All(names, name => Assert.False(new BackupFileNameFilter("SRV2", "sales").IsBackupFile(name)));
            Assert.False(filter.IsBackupFile("notes.txt"));
        }
    }
}
