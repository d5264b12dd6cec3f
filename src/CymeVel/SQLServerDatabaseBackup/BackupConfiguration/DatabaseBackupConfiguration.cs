/*
 * Stores SQL Server backup task settings in a local lockable database and links each database task
 * to a server-level task kept for its server name. The constructor requires the database file to
 * exist, then builds one DatabaseBackupDBHelper that every read and write below goes through.
 * Writes run inside backupDatabase.PerformDBWriteOperation, while reads call the helper directly.
 * AddNewTask first makes sure a server task exists, copying credentials into this instance's own
 * credential store, and only then inserts the database task. Listing and removing schedules throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseCommonTools;
using CymeVel.DatabaseCommon;
using CymeVelCommon;
using CymeVelCoreStructure.DataElements;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;
using System.IO;

namespace CymeVel.SQLServerDatabaseBackup.BackupConfiguration
{
    /// <summary>
    /// A default implementation of <see cref="IDatabaseBackupConfiguration"/>.
    /// </summary>
    public class DatabaseBackupConfiguration : MarshalByRefObject, IDatabaseBackupConfiguration
    {
        public DatabaseBackupConfiguration(LocalDatabaseCreationHandle creationHandle,
            ISQLiteConnectionProvider connectionProvider, ICredentialsStore credentialsStore,
            ISynchronizationDatabase synchronizationDatabase)
        {
            var backupDatabase = creationHandle.LockableDatabase;

            // Construction fails with a plain Exception when the database file is absent, so no
            // helper is ever built for a missing file.
            if (!File.Exists(creationHandle.PathToDatabase))
                throw new Exception("Backup database not exist");

            SetDBContext(new DatabaseBackupDBHelper(connectionProvider));
            this.credentialsStore = credentialsStore;

            this.synchronizationDatabase = synchronizationDatabase;

            this.backupDatabase = backupDatabase;
        }

        #region IDatabaseBackupConfiguration

        /// <summary>
        /// Lockable database through which every write in this class is run; GetDatabaseWriteLock
        /// also hands out its locks.
        /// </summary>
        private readonly LockableDatabase backupDatabase;
        /// <summary>
        /// Store owned by this configuration; AddNewTask saves copied credentials here, not in the
        /// store passed to that method.
        /// </summary>
        private readonly ICredentialsStore credentialsStore;

        private readonly ISynchronizationDatabase synchronizationDatabase;


        /// <summary>
        /// Disposes only the helper; the lockable database and the stores passed to the constructor
        /// are left untouched.
        /// </summary>
        public void Dispose()
        {
            GetDBContext.Dispose();
        }

        public IDatabaseBackupTask AddNewTask(IDatabaseBackupTask backupTask, ICredentialsStore credentialsStore)
        {
            // A null result means this server has no server task yet, which triggers its creation
            // below.
            var currentDatabaseServerTask = GetServerTask(backupTask.Server);

            if (currentDatabaseServerTask == null)
            {
                long? credentialId = null;

                if (backupTask.AuthenticationType == AuthenticationType.FullAuthentication)
                {
                    // CredentialsId.Value throws InvalidOperationException when the id is null,
                    // and the explicit cast throws InvalidCastException when the found credentials
                    // are not OrdinaryCredentials.
                    var credentials = (OrdinaryCredentials)credentialsStore.TryFindCredentials((int)backupTask.CredentialsId.Value);
                    // The user and password are copied into a new object, so the server task
                    // refers to an id in this configuration's store rather than the caller's.
                    var newCredentials = new OrdinaryCredentials(credentials.User, credentials.Password);
                    credentialId = this.credentialsStore.SaveCredential(newCredentials);
                }
                // The server task takes id 0, the constants false, false and 1, the default
                // schedule id and the synchronization database's default filter id; their meaning
                // is fixed by the ServerBackupTask constructor.
                var databaseServerTask = new ServerBackupTask(0, backupTask.Server, backupTask.AuthenticationType, backupTask.Login,
                                                        backupTask.Password, backupTask.ScheduleId, backupTask.TargetRemotePath,
                                                        backupTask.MaxIncrementalBackupsAmount, backupTask.Compression,
                                                        false, false, DBBackupScheduleData.DefaultId, synchronizationDatabase.GetDefaultFilter().Id, 1, credentialId);
                
                AddServerBackup(databaseServerTask);

                // The caller's task object is changed: after a server task is created, the
                // database task is inserted with ScheduleId 0 instead of its original value.
                backupTask.ScheduleId = 0;
            }

            // Inserts a DatabaseBackupTask copy and returns what the helper reports inserted, not
            // the argument itself.
            var task = backupDatabase.PerformDBWriteOperation(null,
                delegate { return GetDBContext.InsertDatabaseBackupTask(new DatabaseBackupTask(backupTask)); });

            return task;
        }

        private DatabaseBackupDBHelper GetDBContext
        {
            get { return dbContext; }
        }

        private void SetDBContext(DatabaseBackupDBHelper value)
        {
            dbContext = value;
        }


        /// <summary>
        /// Because the helper gets-or-creates, a matching stored server task may be returned
        /// instead of a new one.
        /// </summary>
        public IDatabaseServerTask AddServerBackup(IDatabaseServerTask backupTask)
        {
            return backupDatabase.PerformDBWriteOperation<IDatabaseServerTask>(null,
                                                          delegate { return GetDBContext.GetOrCreateServerBackupTask(new ServerBackupTask(backupTask)); });
        }

        public ICollection<IDatabaseBackupTask> GetAllTasks()
        {
            var tasks = GetDBContext.GetAllDatabaseBackupTasks();

            // Materialized as an array so callers don't hold a lazy query over the helper.
            return tasks.Select(n => (IDatabaseBackupTask)n).ToArray();
        }

        public IDatabaseBackupTask GetTaskFromServer(string servName, string dbName)
        {
            return GetDBContext.GetDatabaseBackupTask(servName, dbName);
        }

        public IDatabaseBackupTask GetTaskFromServer(long idOnServer)
        {
            return GetDBContext.GetDatabaseBackupTaskById(idOnServer);
        }

        public ICollection<IDatabaseBackupTask> GetAllTasksFromServer(string serverName)
        {
            return GetDBContext.GetDatabaseBackupTasksByServer(serverName).TransformCollection<IDatabaseBackupTask, DatabaseBackupTask>();
        }

        public void UpdateTaskData(IDatabaseBackupTask task)
        {
            backupDatabase.PerformDBWriteOperation(null, () => { GetDBContext.UpdateDatabaseBackupTask(new DatabaseBackupTask(task)); });
        }

        public void RemoveTask(IDatabaseBackupTask task)
        {
            try
            {
                // The helper's delete also takes the server record into account, as its name
                // WithServer shows; it runs under the write operation.
                backupDatabase.PerformDBWriteOperation(null, () =>
                                                                                          {
                                                                                              GetDBContext.DeleteDatabaseBackupTaskWithServer(new DatabaseBackupTask(task));
                                                                                          });
            }
            catch (ElementNotFoundException elementNotFoundException)
            {
                // A missing record reaches callers as DatabaseBackupInfoNotFoundException wrapping
                // the original exception.
                throw new DatabaseBackupInfoNotFoundException(elementNotFoundException);
            }
        }

        public void UpdateLastBackupInfoOnly(IDatabaseBackupTask task)
        {
            // Unlike UpdateTaskData, this calls the helper's status-only update.
            backupDatabase.PerformDBWriteOperation(null,
                                                   delegate { GetDBContext.UpdateDatabaseBackupTaskStatus(new DatabaseBackupTask(task)); });
        }

        public ProfiledItemsCollection<DBBackupScheduleData> GetAllSchedules()
        {
            throw new NotSupportedException();
        }

        public void RemoveSchedule(DBBackupScheduleData schedule)
        {
            throw new NotSupportedException();
        }

        public IDatabaseLock GetDatabaseWriteLock(bool lockImmediately)
        {
            return backupDatabase.GetDatabaseWriteLock(lockImmediately);
        }

        public void SetCompression(IDatabaseBackupTask task, bool compression)
        {
            backupDatabase.PerformDBWriteOperation(null, () => { GetDBContext.SetDatabaseBackupTaskCompression(task, compression); });
        }

        public void SetEncryption(IDatabaseBackupTask task, bool encryption)
        {
            backupDatabase.PerformDBWriteOperation(null, () => { GetDBContext.SetDatabaseBackupTaskEncryption(task, encryption); });
        }

        public void UpdateServerBackupTask(IDatabaseServerTask task)
        {
            // The as-cast gives null for any IDatabaseServerTask that is not a ServerBackupTask,
            // and that null is what the helper receives.
            backupDatabase.PerformDBWriteOperation(null, () => { GetDBContext.UpdateServerBackupTask(task as ServerBackupTask); });
        }

        public IDatabaseServerTask GetServerTask(string serverName)
        {
            var allServerTasks = GetDBContext.GetServerBackupTasksByServer(serverName);
            // Returns the first stored server task for the name, or null when the list is empty.
            return allServerTasks.Count > 0? allServerTasks.First() : null;
        }

        public ICollection<IDatabaseServerTask> GetAllServerTasks()
        {
            var allServerTasks = GetDBContext.GetAllServerBackupTasks();
            return allServerTasks.Select(n => (IDatabaseServerTask)n).ToList();
        }
        #endregion //IDatabaseBackupConfiguration

        /// <summary>
        /// Set once by the constructor through SetDBContext and read through GetDBContext.
        /// </summary>
        private DatabaseBackupDBHelper dbContext;
    }
}
