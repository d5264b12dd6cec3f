using System;
using System.IO;
using System.Linq;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using DatabaseCommonTools;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The legacy configuration and the upgrade of local databases.
    /// </summary>
    public class LegacyConfigurationTests : TempFolderTests
    {
        private DatabaseBackupConfigurationV3 OpenLegacy(string path)
        {
            return new DatabaseBackupConfigurationV3(new LocalDatabaseCreationHandle(path, null), new SQLiteConnectionProvider(path));
        }

        [Fact]
        public void VersionOneDatabaseIsUpgradedReadAndEdited()
        {
            string path = Path.Combine(Folder, "legacy.db");
            new LocalDatabaseCreationHandle(path, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "legacy-v1.sql")));

            DatabaseBackupConfigurationV3 legacy = OpenLegacy(path);

            Assert.Equal(3L, Scalar(path, "PRAGMA user_version;"));
            Assert.Equal("SQL1|Sales.bak|Plain", Scalar(path, "SELECT group_concat(Name, '|') FROM (SELECT Name FROM Segments ORDER BY ID);"));
            Assert.Equal(3, legacy.GetAllTasks().Count);
            Assert.Equal(new[] { "Nightly", "Weekly" }, legacy.GetAllSchedules().Select(s => s.Name));
            legacy.RemoveSchedule(legacy.GetAllSchedules()[0]);
            Assert.Equal("Weekly", Assert.Single(legacy.GetAllSchedules()).Name);
            Assert.Equal(new[] { DBBackupScheduleData.DefaultId, DBBackupScheduleData.DefaultId, 2 }, legacy.GetAllTasks().Select(t => t.ScheduleId));
            legacy.RemoveTask(legacy.GetAllTasks().First());
            Assert.Equal(2, legacy.GetAllTasks().Count);
        }

        [Fact]
        public void MissingLegacyDatabaseStaysMissingAndEmpty()
        {
            string path = Path.Combine(Folder, "legacy.db");

            Assert.Empty(OpenLegacy(path).GetAllTasks());
            Assert.False(File.Exists(path));
        }

        /// <summary>
        /// Only the modules above the file's version and up to the most current one run, in version order, once.
        /// </summary>
        [Fact]
        public void UpgradeRunsNewerModulesInVersionOrder()
        {
            string path = Path.Combine(Folder, "upgraded.db");
            SQLiteScriptDatabaseCreator creator = new SQLiteScriptDatabaseCreator(new SQLiteConnectionProvider(path),
                new LocalDatabaseCreationHandle(path, "CREATE TABLE t (a INTEGER); PRAGMA user_version = 1;")) { MostCurrentDatabaseVersion = 3 };
            creator.AddRawUpgradingModule(3, "ALTER TABLE t ADD COLUMN c INTEGER; INSERT INTO t (b, c) VALUES (2, 3);");
            creator.AddRawUpgradingModule(1, "not SQL");
            creator.AddRawUpgradingModule(4, "not SQL");
            creator.AddRawUpgradingModule(2, "ALTER TABLE t ADD COLUMN b INTEGER;");

            creator.PrepareDatabase();
            creator.PrepareDatabase();

            Assert.Equal(3L, Scalar(path, "PRAGMA user_version;"));
            Assert.Equal(1L, Scalar(path, "SELECT count(*) FROM t;"));
        }
    }
}
