// Stand-in for SQL Server, which cannot be had here. The back end loads it as its SMO wrapper.
// It plays SQL Server on the folder named by the environment variable CYMEVEL_SQLSERVER_ROOT:
// each subfolder is a server (instance) and each file in it a database. An optional "logins.txt"
// in a server folder (lines "login:password") is checked when a login is given. Beside each
// database, "<database>.lsn" keeps the checkpoint LSN of its last full backup.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CymeVel.SQLServerDatabaseBackup;
using CymeVel.SQLServerDatabaseBackup.Exceptions;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.TaskScheduler;

namespace CymeVel.SqlServerStandIn
{
    /// <summary>
    /// SQL Server played on a folder.
    /// </summary>
    public class FolderSmoWrapper : ISmoWrapper
    {
        public const string RootSetting = "CYMEVEL_SQLSERVER_ROOT";
        private const string LoginsFile = "logins.txt";
        private const string LsnExtension = ".lsn";

        private static string Root
        {
            get { return Environment.GetEnvironmentVariable(RootSetting); }
        }

        public int Version
        {
            get { return 1; }
        }

        public event EventHandler<PercentCompleteEventArgs> PercentComplete
        {
            add { }
            remove { }
        }

        public bool LoadSmo()
        {
            return Directory.Exists(Root);
        }

        public ICollection<string> GetServers()
        {
            return Directory.GetDirectories(Root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        public ICollection<DatabaseEntry> FetchDatabases(string serverName, string userName, string password)
        {
            return Directory.GetFiles(Connect(serverName, userName, password)).Select(Path.GetFileName)
                .Where(n => n != LoginsFile && !n.EndsWith(LsnExtension, StringComparison.Ordinal))
                .OrderBy(n => n, StringComparer.Ordinal).Select(n => new DatabaseEntry(n)).ToList();
        }

        public ICollection<DatabaseEntry> FetchDatabases(string serverName)
        {
            return FetchDatabases(serverName, null, null);
        }

        public BackupInformationData DoBackup(IDatabaseBackupTask taskConfiguration, BackupFileNameFilter backupFilter, DateTime backupTime, DBBackupOptions dbBackupOptions, string temporaryPath,
            DBBackupType backupType, OrdinaryCredentials credentials)
        {
            string serverFolder = credentials != null
                ? Connect(taskConfiguration.Server, credentials.User, credentials.Password)
                : Connect(taskConfiguration.Server, taskConfiguration.Login, taskConfiguration.Password);
            string database = Path.Combine(serverFolder, taskConfiguration.DatabaseName);
            string folder = Path.Combine(temporaryPath, taskConfiguration.TemporaryLocalPath);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, backupFilter.CreateServerFileName(backupTime, backupType));
            File.Copy(database, path, true);
            if (backupType == DBBackupType.FULL)
            {
                File.WriteAllText(database + LsnExtension, DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture));
            }
            return new BackupInformationData
            {
                PathToFile = path,
                Type = backupType,
                BackupStartDate = backupTime,
                BackupComment = (backupType == DBBackupType.DIFF ? "Differential" : "Full") + " backup of " + taskConfiguration.Server + "/" + taskConfiguration.DatabaseName,
                LastCheckpointLsn = ReadLsn(database)
            };
        }

        public bool VerifyDifferentialLSN(decimal? lastCheckopointLSN, string databaseName, string server)
        {
            return lastCheckopointLSN.HasValue && lastCheckopointLSN == ReadLsn(Path.Combine(Root, server, databaseName));
        }

        public void VerifyBackupDevicesAgainstServer(ServerConnectionInfo server, string fullBackupPath, string diffBackupPath)
        {
            throw new NotSupportedException();
        }

        public bool CheckedOverwriteNeeded(ServerConnectionInfo server, string fullBackupPath, string databaseName, bool forceOverwrite)
        {
            throw new NotSupportedException();
        }

        public string GetBackupDBName(ServerConnectionInfo server, string fullBackupPath)
        {
            throw new NotSupportedException();
        }

        public void RestoreDifferentialBackup(ServerConnectionInfo server, string fullBackupPath, string databaseName)
        {
            throw new NotSupportedException();
        }

        public void RestoreFullBackup(ServerConnectionInfo server, string fullBackupPath, string databaseName, bool useDifferential, bool needRelocation)
        {
            throw new NotSupportedException();
        }

        public void FixPermissions(string selectedSqlServer, string serverLogin, string serverPassword)
        {
            throw new NotSupportedException();
        }

        public void FixPermissions(string selectedSqlServer)
        {
            throw new NotSupportedException();
        }

        private static string Connect(string server, string login, string password)
        {
            string folder = Path.Combine(Root, server);
            if (!Directory.Exists(folder))
            {
                throw new ServerConectionFailedException("Cannot connect to SQL server " + server);
            }
            string logins = Path.Combine(folder, LoginsFile);
            if (login != null && File.Exists(logins) && !File.ReadAllLines(logins).Contains(login + ":" + password))
            {
                throw new ServerConectionFailedException("Login failed for " + login + " on SQL server " + server);
            }
            return folder;
        }

        private static decimal? ReadLsn(string database)
        {
            string lsnPath = database + LsnExtension;
            return File.Exists(lsnPath) ? decimal.Parse(File.ReadAllText(lsnPath), CultureInfo.InvariantCulture) : (decimal?)null;
        }
    }
}
