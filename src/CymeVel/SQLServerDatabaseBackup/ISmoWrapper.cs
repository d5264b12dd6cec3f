using System;
using System.Collections.Generic;
using System.Linq;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.TaskScheduler;

namespace CymeVel.SQLServerDatabaseBackup
{
    /// <summary>
    /// Convenience wrappers for SMO.
    /// </summary>
    public interface ISmoWrapper
    {
        /// <summary>
        /// This is the SMO version that LoadSmo loads and checks.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Loads all of SMO from GAC and checks its version.
        /// 
        /// Warning! Before calling this method we must add
        /// the following event handlers:
        ///     AppDomain.CurrentDomain.AssemblyResolve += this.AssemblyResolveHandler;
        ///     AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += this.AssemblyResolveHandler;
        /// </summary>
        bool LoadSmo();

        /// <summary>
        /// Enumerate all servers in the network
        /// </summary>
        ICollection<string> GetServers();

        /// <summary>
        /// Enumerate database with given credentials
        /// </summary>
        ICollection<DatabaseEntry> FetchDatabases(string serverName, string userName, string password);

        /// <summary>
        /// Enumerate database with default credentials
        /// </summary>
        ICollection<DatabaseEntry> FetchDatabases(string serverName);

        /// <summary>
        /// Backs up a database selected by start settings to the temporary path.
        /// </summary>
        BackupInformationData DoBackup(IDatabaseBackupTask taskConfiguration, BackupFileNameFilter backupFilter, DateTime backupTime, DBBackupOptions dbBackupOptions, string temporaryPath,
            DBBackupType backupType, OrdinaryCredentials credentials);

        void VerifyBackupDevicesAgainstServer(ServerConnectionInfo server, string fullBackupPath, string diffBackupPath);
        
        /// <summary>
        /// The LSN is a nullable decimal because SQL Server reports LSNs as numeric(25,0), which
        /// exceeds the range of a long.
        /// </summary>
        bool VerifyDifferentialLSN(decimal? lastCheckopointLSN, string databaseName, string server);
        
        bool CheckedOverwriteNeeded(ServerConnectionInfo server, string fullBackupPath, string databaseName, bool forceOverwrite);

        string GetBackupDBName(ServerConnectionInfo server, string fullBackupPath);

        void RestoreDifferentialBackup(ServerConnectionInfo server, string fullBackupPath, string databaseName);

        /// <summary>
        /// SQL Server applies a differential only on top of a full restore that is left
        /// unrecovered. RestoreDifferentialBackup therefore follows this call.
        /// </summary>
        void RestoreFullBackup(ServerConnectionInfo server, string fullBackupPath, string databaseName, bool useDifferential, bool needRelocation);

        /// <summary>
        /// Raised with progress while a backup or restore runs.
        /// </summary>
        event EventHandler<PercentCompleteEventArgs> PercentComplete;
        
        /// <summary>
        /// This overload takes an explicit login and password, unlike the overload below.
        /// </summary>
        void FixPermissions(string selectedSqlServer, string serverLogin, string serverPassword);
        /// <summary>
        /// Fixes access rights by checking denied databases
        /// </summary>
        /// <param name="selectedSqlServer">The selected sql server.</param>
        void FixPermissions(string selectedSqlServer);
    }
}
