using System;
using System.Linq;
using DatabaseCommonTools;
using CymeVel.DatabaseCommon;
using CymeVel.DatabaseCommon.Schedule;
using CymeVelCommon.Debug;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.DataElements;
using Utils;

namespace CymeVel.SQLServerDatabaseBackup.BackupConfiguration
{
    /// <summary>
    /// Implementation of @IDatabaseBackupConfiguration interface based on SQLite3
    /// database.It provides additional synchronization methods not specified in general interface.
    /// </summary>
    public class DatabaseBackupConfigurationV3 : IDatabaseBackupConfiguration
    {
        private readonly LockableDatabase _lockableDatabase;
        private DatabaseBackupDBHelper _currentDbConfiguration;

        // This method might return null value in case of database can't be prepared.
        private DatabaseBackupDBHelper GetDatabaseBackupConfiguration()
        {
            return _currentDbConfiguration;
        }

        // the method must be called from synchronized context.
        private void SetDatabaseBackupConfiguration(DatabaseBackupDBHelper newConfiguration)
        {
            _currentDbConfiguration = newConfiguration;
        }

        /// <summary>
        /// Constructs instance of the class.
        /// </summary>
        /// <param name="creationHandle">describes the local database and its lock.</param>
        /// <param name="connectionProvider">used to connect to database instance.</param>
        public DatabaseBackupConfigurationV3(LocalDatabaseCreationHandle creationHandle,
            ISQLiteConnectionProvider connectionProvider)
        {
            _lockableDatabase = creationHandle.LockableDatabase;
            // The database is prepared only if its file exists.
            if (System.IO.File.Exists(creationHandle.PathToDatabase))
            {    
                // Currently this is only initialization stage.
                // Therefore we can freely change this.
                var creator = new SQLiteScriptDatabaseCreator(connectionProvider, creationHandle);
                creator.MostCurrentDatabaseVersion = 3;
                creator.AddRawUpgradingModule(2, ResourceMessages.GetVersion2UpgradeScript());
                creator.AddRawUpgradingModule(3, new PathNormalizationUpgradeModule());
                creator.AddRawUpgradingModule(3, ResourceMessages.GetVersion3UpgradeScript());
                // Perform database upgrade if it is required.
                creator.PrepareDatabase();
                SetDatabaseBackupConfiguration(new DatabaseBackupDBHelper(connectionProvider));
            }
        }

        /// <summary>
        /// Performs database syucnhronous access disposal.
        /// </summary>
        public void Dispose()
        {
            if (GetDatabaseBackupConfiguration() != null)
            {
                GetDatabaseBackupConfiguration().Dispose();
            }
        }

        /// <summary>
        /// Gets all server tasks.
        /// </summary>
        /// <returns>the result collection of the requested tasks.</returns>
        public System.Collections.Generic.ICollection<IDatabaseServerTask> GetAllServerTasks()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Gets server task by specified name of the server.
        /// </summary>
        /// <param name="serverName">the name of the server.</param>
        /// <returns>the server backup task or null if it is not found</returns>
        public IDatabaseServerTask GetServerTask(string serverName)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Updates data in the backup server task.
        /// </summary>
        /// <param name="task">the server backup task which should save new data into the
        /// database.
        /// </param>
        public void UpdateServerBackupTask(IDatabaseServerTask task)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Removes database backup task from the database.
        /// </summary>
        /// <param name="task">the task which should be removed.
        /// Data are searched by the task's identifier.</param>
        public void RemoveTask(IDatabaseBackupTask task)
        {
            if (GetDatabaseBackupConfiguration() == null)
            {
                throw new InvalidOperationException();
            }
            try
            {
                _lockableDatabase.PerformDBWriteOperation(null,
                    () => GetDatabaseBackupConfiguration().DeleteDatabaseBackupTaskWithServer(new DatabaseBackupTask(task)));
            }
            catch (ElementNotFoundException exc)
            {
                throw new CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions.DatabaseBackupInfoNotFoundException(exc);
            }
        }
        
        /// <summary>
        /// Gets all schedules which are currently stored in the database.
        /// </summary>
        /// <returns>all backup schedules which are stored in the database or empty collection
        /// if there are no any schedule in the database.</returns>
        public ProfiledItemsCollection<DBBackupScheduleData> GetAllSchedules()
        {
            if (GetDatabaseBackupConfiguration() == null)
            {
                return new ProfiledItemsCollection<DBBackupScheduleData>();
            }
            return GetDatabaseBackupConfiguration().GetAllBackupSchedules();
        }

        /// <summary>
        /// Removes schedule from the database.
        /// </summary>
        /// <param name="schedule">the scheule which should be removed. The receiver can be found by its
        /// identifater.</param>
        public void RemoveSchedule(DBBackupScheduleData schedule)
        {
            if (GetDatabaseBackupConfiguration() == null)
            {
                throw new InvalidOperationException();
            }
            _lockableDatabase.PerformDBWriteOperation(null,
                () => GetDatabaseBackupConfiguration().DeleteSchedule(schedule));
        }

        /// <summary>
        /// Locks database access for editing and returns a lock. The lock is released in case of
        /// method is called IDatabaseLock.Release() method.
        /// </summary>
        /// <param name="lockImmediately">determines whether the Database should be locked immediately
        /// in the method or it is done later when there is first attempt to use the Database.</param>
        /// <returns>the database lock object which encapsulates operation with the lock.</returns>
        public IDatabaseLock GetDatabaseWriteLock(bool lockImmediately)
        {
            return _lockableDatabase.GetDatabaseWriteLock(lockImmediately);
        }

        /// <summary>
        /// Gets all backup tasks stored in the database.
        /// </summary>
        /// <returns>the collection of the backup tasks.</returns>
        public System.Collections.Generic.ICollection<IDatabaseBackupTask> GetAllTasks()
        {
            if (GetDatabaseBackupConfiguration() == null)
            {
                return new System.Collections.Generic.List<IDatabaseBackupTask>();
            }
            var items = GetDatabaseBackupConfiguration().GetAllDatabaseBackupTasksTransactional();
            return items.Select(item => item as IDatabaseBackupTask).ToList();
        }


        #region sync-related methods

        /// <summary>
        /// Updates last backup information in the task only(!).
        /// </summary>
        /// <param name="task">the backup task storing all necessary information.</param>
        public void UpdateLastBackupInfoOnly(IDatabaseBackupTask task)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets flag saying whether the backup should be compressed.
        /// </summary>
        /// <param name="task">the backup task for which the configuration is modified.</param>
        /// <param name="compression">determies whether the backup should be compressed</param>
        public void SetCompression(IDatabaseBackupTask task, bool compression)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets flag saying whether the backup should be encrypted.
        /// </summary>
        /// <param name="task">the backup task for which the configuration is modified.</param>
        /// <param name="encryption">determies whether the backup should be encrypted</param>
        public void SetEncryption(IDatabaseBackupTask task, bool encryption)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds new backup task of the database to the database.
        /// </summary>
        /// <param name="backupTask">the new backup task which should be added to the database.
        /// The template must provide database specific information - sql server name !(but
        /// it is not the name of server where the appliation is working).</param>
        /// <param name="credentialsStore">interface defining credentials storage.
        /// The instance of the interface might be obtainer in GuiActionContext.CredentialsStore property.</param>
        /// <returns>the new complete database task which contains the backup task ID.</returns>
        public IDatabaseBackupTask AddNewTask(IDatabaseBackupTask backupTask, ICredentialsStore credentialsStore)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Adds new servers backup task.
        /// </summary>
        /// <param name="backupTask">the new servers backup to add.</param>
        /// <returns>the same task if it was added. Null in case of error.</returns>
        public IDatabaseServerTask AddServerBackup(IDatabaseServerTask backupTask)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets backup tasks from the server by specified server name and database name.
        /// </summary>
        /// <param name="servName">SQL server name.</param>
        /// <param name="dbName">database name.</param>
        /// <returns>backup task or null if it is not found.</returns>
        public IDatabaseBackupTask GetTaskFromServer(string servName, string dbName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets backup task for specific identifier on the server side.
        /// </summary>
        /// <param name="idOnServer">backup identifier from server side.</param>
        /// <returns>backup task if it is found, null otherwise.</returns>
        public IDatabaseBackupTask GetTaskFromServer(long idOnServer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets all backup tasks for specified server name.
        /// </summary>
        public System.Collections.Generic.ICollection<IDatabaseBackupTask> GetAllTasksFromServer(string serverName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Updates backup task in the database. The task must have non negative identifier which defines
        /// the task in the database.
        /// </summary>
        /// <param name="task">the database backup task that contains new data for the database backup task.</param>
        public void UpdateTaskData(IDatabaseBackupTask task)
        {
            throw new NotSupportedException();
        }
 
        #endregion
    }
}
