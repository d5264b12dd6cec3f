/*
 * Turns the servers named by existing backup tasks into one new backup task per server. Migrate
 * first reads every task from the backup configuration and reduces them to distinct server names.
 * For each name it then builds a task that uses Windows authentication, the profile's default
 * backup folder and the synchronization database's default filter. Each new task is added back to
 * the same configuration it was read from.
 */
using System.Collections.Generic;
using CymeVelCoreStructure.Configuration;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;

namespace CymeVel.SQLServerDatabaseBackup
{
    public class SQLServerBackupMigration
    {
        public IDatabaseBackupConfiguration BackupConfiguration { get; private set; }
        public ProfileConfiguration ProfileConfiguration { get; private set; }
        public ISynchronizationDatabase SynchronizationDatabase { get; private set; }

        public SQLServerBackupMigration(IDatabaseBackupConfiguration backupConfiguration, ProfileConfiguration profileConfiguration, ISynchronizationDatabase synchronizationDatabase)
        {
            BackupConfiguration = backupConfiguration;
            ProfileConfiguration = profileConfiguration;
            SynchronizationDatabase = synchronizationDatabase;
        }

        /// <summary>
        /// The server list is fully built before any task is added, so tasks added by this loop are
        /// not part of the enumeration done in GetServerList.
        /// </summary>
        public void Migrate()
        {
            List<string> serverList = GetServerList();
            foreach (string serverName in serverList)
            {
                // User name and password are passed as null because Windows authentication is
                // chosen, and the folder is wrapped as a remote path. GetDefaultFilter is called
                // once per server, and its Id is read directly, so a null default filter throws
                // here.
                IDatabaseServerTask task = CymeVel.SQLServerDatabaseBackup.BackupConfiguration.ServerBackupTask.CreateNewBackupTask(serverName,AuthenticationType.AuthenticationTypeWindows,null,null,
                                                                                        CymeVelVisualRemotePath.Wrap(ProfileConfiguration.DefaultBackupFolder), 0, false, false,
                                                                                        false, 1, null, SynchronizationDatabase.GetDefaultFilter().Id);

                BackupConfiguration.AddServerBackup(task);
            }
        }
        /// <summary>
        /// Gets the server list.
        /// </summary>
        private List<string> GetServerList()
        {
            List<string> serverNames = new List<string>();
            // Names keep the order of their first appearance, so tasks on A, B, A give [A, B].
            // List.Contains uses default string equality, which is case-sensitive, so "srv" and
            // "SRV" are kept as two entries.
            foreach (IDatabaseBackupTask task in BackupConfiguration.GetAllTasks())
            {
                if (serverNames.Contains(task.Server))
                {
                    continue;
                }
                serverNames.Add(task.Server);
            }
            return serverNames;
        }
    }
}
