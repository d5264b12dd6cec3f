/*
 * Manages SQL Server database backup tasks. A single Initialize call wires up several parts: the
 * local backup configuration stores, the remote-action factories, a backup performer and a
 * periodic background servant. After that, tasks are added, updated and removed in two places: the
 * local configuration, and records on the remote side sent through single-action RSync sessions.
 * Adding, editing and removing a task are each wrapped in a crash-recovery registration, which is
 * removed only after the last step succeeds. Changes to shared state go through runExclusive,
 * which serializes on one monitor and skips the main work while the feature is disabled. A
 * non-blocking gate keyed by server and database makes a second overlapping operation on the same
 * database give up instead of wait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVel.SQLServerDatabaseBackup.DatabaseBackup;
using CymeVel.SQLServerDatabaseBackup.Remote;
using CymeVel.SQLServerDatabaseBackup.Remote.Actions;
using CymeVel.SQLServerDatabaseBackup.UI;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems;
using CymeVelCoreStructure.FunctionalSubsystems.CachedFileSystem;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.RemoteCommunication.RSync;
using CymeVel.SQLServerDatabaseBackup.Exceptions;
using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;
using CymeVelCoreStructure.Configuration;
using CymeVelRemoteActions;
using CymeVelCoreStructure.HighLevelLogic;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelCoreStructure.HighLevelLogic.SynchronizationDatabaseWrapper;
using Utils;
using CymeVelCoreStructure.TaskScheduler;
using DatabaseCommonTools;
using CymeVel.SQLServerDatabaseBackup.DatabaseBackup.Interfaces;

namespace CymeVel.SQLServerDatabaseBackup
{
    public class SQLServerBackupFeature : MarshalByRefObject, ISQLServerBackupFeature, IDisposable
    {
        /// <summary>
        /// Profile identifier given to Initialize; it is sent with every remote set-up-backup
        /// action.
        /// </summary>
        private string sid;
        /// <summary>
        /// Set to true only at the end of Initialize's enabled branch, so it stays false while the
        /// feature is disabled.
        /// </summary>
        private bool initialized;
        private DatabaseBackupChronServant backgroundTask;
        private IDatabaseBackupConfiguration backupConfiguration;
        /// <summary>
        /// Configuration read from the older V3 database, opened with its own SQLite connection
        /// provider during Initialize.
        /// </summary>
        private IDatabaseBackupConfiguration oldBackupConfiguration;
        private ISQLServerInfo sqlServerInfo;
        private IDatabaseBackupTransferTasksFactory tasksFactory;
        private IUserQueriesFacade userQueriesFacade;
        private IActionsAbstractFactory actionsFactory;
        private ProfileConfiguration profileConfiguration;
        private bool enabled;
        private ILoggedUserContext loggedUserContext;
        private IDBBackupRemoteActionsFactory dbBackupRemoteActionsFactory;
        private IRSyncConnector connector;
        private SmoWrapperFactory smoWrapperFactory;
        private DatabaseBackupPerformer backupPerformer;
        private ICrashRecoveryManager crashRecoveryManager;
        private ISynchronizationDatabase synchronizationDatabase;
        private IScheduler scheduler;
        private ICredentialsStore credentialsStoreHandle;
        /// <summary>
        /// Monitor that runExclusive serializes on; it guards configuration changes and remote
        /// record updates.
        /// </summary>
        private readonly object mutableStateLock = new object();
        /// <summary>
        /// Guards only the databaseOperationsGates dictionary, separately from mutableStateLock, so
        /// taking a gate never waits on long-running configuration or remote work.
        /// </summary>
        private readonly object databaseOperationsGateLock = new object();
        /// <summary>
        /// Maps a "server : database" key to the ReleaseNotifier currently holding that gate; an
        /// entry exists only while the gate is held.
        /// </summary>
        private readonly Dictionary<string, object> databaseOperationsGates = new Dictionary<string, object>();
        /// <summary>
        /// Passed to DatabaseBackupChronServant in Initialize as the period between its backup
        /// checks, 90 minutes.
        /// </summary>
        public readonly TimeSpan IntervalBetweenBackupChecks = TimeSpan.FromMinutes(90);
        /// <summary>
        /// Only stores the enabled flag; every collaborator stays null until Initialize runs, so
        /// members that use them need Initialize first.
        /// </summary>
        public SQLServerBackupFeature(bool enabled)
        {
            SetEnabled(enabled);
            SetBackupConfiguration(null);
            SetBackgroundTask(null);
            SetTasksFactory(null);
        }
        public DatabaseBackupChronServant BackgroundTask
        {
            get
            {
                return backgroundTask;
            }
        }
        private void SetBackgroundTask(DatabaseBackupChronServant value)
        {
            backgroundTask = value;
        }
        public IDatabaseBackupConfiguration BackupConfiguration
        {
            get
            {
                return backupConfiguration;
            }
        }
        private void SetBackupConfiguration(IDatabaseBackupConfiguration value)
        {
            backupConfiguration = value;
        }
        public IDatabaseBackupConfiguration OldBackupConfiguration
        {
            get
            {
                return oldBackupConfiguration;
            }
        }
        private void SetOldBackupConfiguration(IDatabaseBackupConfiguration value)
        {
            oldBackupConfiguration = value;
        }
        public ISQLServerInfo SQLServerInfo
        {
            get
            {
                return sqlServerInfo;
            }
        }
        private void SetSQLServerInfo(ISQLServerInfo value)
        {
            sqlServerInfo = value;
        }
        public IDatabaseBackupTransferTasksFactory TasksFactory
        {
            get
            {
                return tasksFactory;
            }
        }
        private void SetTasksFactory(IDatabaseBackupTransferTasksFactory value)
        {
            tasksFactory = value;
        }
        public IUserQueriesFacade UserQueriesFacade
        {
            get
            {
                return userQueriesFacade;
            }
        }
        private void SetUserQueriesFacade(IUserQueriesFacade value)
        {
            userQueriesFacade = value;
        }
        public IActionsAbstractFactory ActionsFactory
        {
            get
            {
                return actionsFactory;
            }
        }
        private void SetActionsFactory(IActionsAbstractFactory value)
        {
            actionsFactory = value;
        }
        public ProfileConfiguration ProfileConfiguration
        {
            get
            {
                return profileConfiguration;
            }
        }
        private void SetProfileConfiguration(ProfileConfiguration value)
        {
            profileConfiguration = value;
        }
        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }
        private void SetEnabled(bool value)
        {
            enabled = value;
        }
        public ILoggedUserContext LoggedUserContext
        {
            get
            {
                return loggedUserContext;
            }
        }
        private void SetLoggedUserContext(ILoggedUserContext value)
        {
            loggedUserContext = value;
        }
        private IDBBackupRemoteActionsFactory DbBackupRemoteActionsFactory
        {
            get
            {
                return dbBackupRemoteActionsFactory;
            }
        }
        private void SetDbBackupRemoteActionsFactory(IDBBackupRemoteActionsFactory value)
        {
            dbBackupRemoteActionsFactory = value;
        }
        private IRSyncConnector Connector
        {
            get
            {
                return connector;
            }
        }
        private void SetConnector(IRSyncConnector value)
        {
            connector = value;
        }
        private SmoWrapperFactory SmoWrapperFactory
        {
            get
            {
                return smoWrapperFactory;
            }
        }
        private void SetSmoWrapperFactory(SmoWrapperFactory value)
        {
            smoWrapperFactory = value;
        }
        public DatabaseBackupPerformer BackupPerformer
        {
            get
            {
                return backupPerformer;
            }
            set
            {
                backupPerformer = value;
            }
        }
        private ICrashRecoveryManager CrashRecoveryManager
        {
            get
            {
                return crashRecoveryManager;
            }
        }
        private void SetCrashRecoveryManager(ICrashRecoveryManager value)
        {
            crashRecoveryManager = value;
        }
        private ISynchronizationDatabase SynchronizationDatabase
        {
            get
            {
                return synchronizationDatabase;
            }
        }
        private void SetSynchronizationDatabase(ISynchronizationDatabase value)
        {
            synchronizationDatabase = value;
        }
        private IScheduler Scheduler
        {
            get
            {
                return scheduler;
            }
        }
        private void SetScheduler(IScheduler value)
        {
            scheduler = value;
        }
        private ICredentialsStore CredentialsStoreHandle
        {
            get
            {
                return credentialsStoreHandle;
            }
        }
        private void SetCredentialsStoreHandle(ICredentialsStore value)
        {
            credentialsStoreHandle = value;
        }
        /// <summary>
        /// Runs once per instance. A second call throws InvalidOperationException from the check
        /// step, which runs whether or not the feature is enabled. The wiring step runs only when
        /// Enabled is true, so on a disabled feature nothing is built and initialized stays false.
        /// </summary>
        public void Initialize(LocalDatabaseCreationHandle databaseCreationHandle, ISQLiteConnectionProvider connectionProvider,
            LocalDatabaseCreationHandle oldDatabaseCreationHandle,
            ITransferTasksManager tasksManager, IActionsAbstractFactory actionsFactory, InternetConnectionChronServant retryManager,
            IUserQueriesFacade userQueriesFacade, ISynchronizationDatabase synchronizationDatabase, IStreamDecoratorProviderFactory streamDecoratorFactory,
            ISynchronizationDatabaseHandlesManager synchronizationHandlesManager, IGuiDispatcher guiProvider, IRSyncConnector connector,
            ICrashRecoveryManager crashRecoveryManager,
            AbstractPackageCompressionFeature compressionFeature,
            IScheduler scheduler,
            ProfileConfiguration profileConfiguration, string sid,
            IUploadTasksStatistics statistics, ISourceAccessManager accessManager, ICredentialsStore credentialsStore, SmoWrapperFactory smoWrapperFactory, ILoggedUserContext loggedUserContext)
        {
            // Set before the lock and before the repeat check, so the logged user context is
            // replaced even when a second Initialize call then throws.
            SetLoggedUserContext(loggedUserContext);
            runExclusive(delegate
            {
                if (initialized)
                {
                    throw new InvalidOperationException();
                }
            }, delegate
            {
                this.sid = sid;
                SetUserQueriesFacade(userQueriesFacade);
                SetCrashRecoveryManager(crashRecoveryManager);
                SetSynchronizationDatabase(synchronizationDatabase);
                SetScheduler(scheduler);
                SetConnector(connector);
                // The construction order matters. The remote-actions factory must exist before the
                // tasks factory reads it. The tasks factory and configuration must exist before
                // the performer, and the performer before the background servant, which receives
                // it.
                SetBackupConfiguration(new DatabaseBackupConfiguration(databaseCreationHandle, connectionProvider, credentialsStore, synchronizationDatabase));
                // The older V3 configuration needs oldDatabaseCreationHandle to be non-null,
                // because its database path is read here.
                SetOldBackupConfiguration(new DatabaseBackupConfigurationV3(oldDatabaseCreationHandle, new SQLiteConnectionProvider(oldDatabaseCreationHandle.PathToDatabase)));
                SetActionsFactory(actionsFactory);
                SetProfileConfiguration(profileConfiguration);
                SetSmoWrapperFactory(smoWrapperFactory);
                SetSQLServerInfo(new SQLServerInfo(smoWrapperFactory));
                SetDbBackupRemoteActionsFactory(new DatabaseBackupActionFactory(LoggedUserContext, streamDecoratorFactory, compressionFeature));
                SetTasksFactory(new DatabaseBackupTransferTasksFactory(retryManager, userQueriesFacade, synchronizationDatabase, DbBackupRemoteActionsFactory, actionsFactory, synchronizationHandlesManager, guiProvider, this, statistics, LoggedUserContext));
                // The `as` cast gives the performer null when the crash recovery manager is not
                // that concrete CrashRecoveryManager type.
                BackupPerformer = new DatabaseBackupPerformer(this, SmoWrapperFactory, tasksManager, statistics, accessManager, TasksFactory, BackupConfiguration, guiProvider, profileConfiguration, credentialsStore, CrashRecoveryManager as global::CrashRecovery.CrashRecoveryManager);
                SetBackgroundTask(new DatabaseBackupChronServant(ProfileConfiguration, BackupConfiguration, tasksManager, TasksFactory, guiProvider, IntervalBetweenBackupChecks, BackupPerformer));
                SetCredentialsStoreHandle(credentialsStore);
                initialized = true;
            }, null);
        }
        /// <summary>
        /// Adds a backup task for every database on the server that passes the filter and has no
        /// task yet. The new tasks copy the settings of the server-level task, which must already
        /// exist for this server. ScheduleId is passed as 0, so EnsureBackupRecord later falls back
        /// to that server task's schedule.
        /// </summary>
        public void AddNewDatabasesBackups(string server, IFileFilter filter, GuiProviderContext guiCtx)
        {
            IDatabaseServerTask serverTask = BackupConfiguration.GetServerTask(server);
            // The server task stores encryption as a number; only the value 1 turns encryption on
            // for the new tasks.
            NewDBBackupParams backupParams = new NewDBBackupParams(server, serverTask.MaxBackupsOnServer, serverTask.AuthenticationType, serverTask.Login, serverTask.Password, serverTask.TargetRemotePath, 0, serverTask.MaxIncrementalBackupsAmount, serverTask.Compression, serverTask.Encrypted == 1, serverTask.CredentialsId);
            ICollection<DatabaseEntry> databases;
            try
            {
                // For SQL authentication, credentials are chosen in this order: stored credentials
                // found by CredentialsId, then the login and password kept on the server task,
                // then a connection without explicit credentials. Other authentication types
                // always connect without them.
                if (serverTask.AuthenticationType == AuthenticationType.SQLAuthentication)
                {
                    OrdinaryCredentials cred = null;
                    long? credId = serverTask.CredentialsId;
                    if (credId != null)
                        cred = (OrdinaryCredentials)CredentialsStoreHandle.TryFindCredentials((int)credId.Value);
                    if (cred != null)
                        databases = SQLServerInfo.GetDatabases(server, cred.User, cred.Password);
                    else if (serverTask.Login != null)
                        databases = SQLServerInfo.GetDatabases(server, serverTask.Login, serverTask.Password);
                    else
                        databases = SQLServerInfo.GetDatabases(server);
                }
                else
                    databases = SQLServerInfo.GetDatabases(server);
            }
            catch (ServerConectionFailedException ex)
            {
                // A connection failure is logged and ends the call quietly, so no tasks are added
                // and the caller gets no exception.
                Logger.WriteException(LoggedUserContext, ex);
                return;
            }
            // Removes from the listing every database that already has a task on this server. Only
            // new databases are left, which keeps repeated calls from duplicating tasks.
            foreach (IDatabaseBackupTask backupTask in BackupConfiguration.GetAllTasksFromServer(server))
                if (databases.Any(t => t.DatabaseName == backupTask.DatabaseName))
                {
                    var databaseEntry = databases.Single(_ => _.DatabaseName == backupTask.DatabaseName);
                    databases.Remove(databaseEntry);
                }
            foreach (DatabaseEntry databaseEntry in databases)
                if (filter.Allow(databaseEntry.DatabaseName))
                    try
                    {
                        // Each database is added on its own, and its exception is logged. One
                        // failing database therefore does not stop the rest from being added.
                        AddNewDatabaseBackupTask(databaseEntry.DatabaseName, backupParams, guiCtx);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteException(LoggedUserContext, ex);
                    }
        }
        /// <summary>
        /// Returns the configured task for the same server and database when one exists, otherwise
        /// adds taskParams as a new task. The lock makes lookup and insert one step. When the
        /// feature is disabled, the delegate does not run and the result is null.
        /// </summary>
        internal IDatabaseBackupTask EnsureTask(IDatabaseBackupTask taskParams)
        {
            IDatabaseBackupTask newTask = null;
            runExclusive(delegate
            {
                if (!initialized)
                {
                    throw new InvalidOperationException();
                }
                newTask = BackupConfiguration.GetTaskFromServer(taskParams.Server, taskParams.DatabaseName);
                if (newTask == null)
                    try
                    {
                        newTask = BackupConfiguration.AddNewTask(taskParams, CredentialsStoreHandle);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while adding is rethrown as SQLServerBackupException, with
                        // the original exception kept as the inner exception.
                        throw new SQLServerBackupException(ex.Message, ex);
                    }
            });
            return newTask;
        }
        /// <summary>
        /// Creates or updates the remote backup record for a database and returns its server-side
        /// id. This overload of runExclusive runs even when the feature is disabled. A scheduleId
        /// of 0 means the schedule of the server's server-level task is used.
        /// </summary>
        internal long EnsureBackupRecord(string server, string databaseName, uint maxBackupsOnServer, long scheduleId)
        {
            return runExclusive(
                delegate
                {
                    if (!initialized)
                    {
                        throw new InvalidOperationException();
                    }
                    string scheduleName;
                    if (scheduleId == 0)
                    {
                        scheduleName = SynchronizationDatabase.GetScheduleName(BackupConfiguration.GetServerTask(server).ScheduleId);
                    }
                    else
                        scheduleName = SynchronizationDatabase.GetScheduleName(scheduleId);
                    // The locally known remote id decides the path. If there is no id, the record
                    // is set up and the server assigns an id. If there is one, the record's backup
                    // limit and schedule are updated in place.
                    long? backupInfoId = UserQueriesFacade.GetDatabaseBackupId(server, databaseName);
                    if (backupInfoId == null)
                    {
                        ISetUpDatabaseBackupRemoteAction action = DbBackupRemoteActionsFactory.CreateSetUpDatabaseBackup(sid, server, databaseName, maxBackupsOnServer, scheduleName);
                        try
                        {
                            using (var session = Connector.CreateSingleActionSession())
                            {
                                session.PerformAction(action);
                            }
                        }
                        catch (ScheduleNotFoundException)
                        {
                            var localSchedule = Scheduler.GetSchedule(scheduleId == 0 ? BackupConfiguration.GetServerTask(server).ScheduleId : scheduleId);
                            ((ISchedulesStore)Scheduler).Persist(localSchedule);
                            using (var session = Connector.CreateSingleActionSession())
                            {
                                session.PerformAction(action);
                            }
                        }

                        // Read only after PerformAction has returned, because the server-assigned
                        // id is filled in by that action.
                        backupInfoId = action.DatabaseBackupId;
                    }
                    else
                    {
                        // The limit update and the schedule update go out as two separate actions
                        // in two sessions. If the second one fails, the first has already been
                        // applied on the remote side.
                        IUpdateDatabaseBackupRemoteAction action = DbBackupRemoteActionsFactory.CreateUpdateDatabaseBackup((ulong)backupInfoId.Value, maxBackupsOnServer);
                        using (var session = Connector.CreateSingleActionSession())
                        {
                            session.PerformAction(action);
                        }
                        {
                            var action2 = DbBackupRemoteActionsFactory.CreateUpdateDbBackupScheduleAction((ulong)backupInfoId.Value, scheduleName);
                            using (var session = Connector.CreateSingleActionSession())
                            {
                                session.PerformAction(action2);
                            }
                        }
                    }
                    return backupInfoId.Value;
                });
        }

        /// <summary>
        /// Requires Initialize to have run first. It saves credentials when needed, registers
        /// crash-recovery info, and takes the per-database gate. It then ensures the local task and
        /// the remote record, and finally stores the remote id on the task. Recovery info is
        /// removed only on success or when the gate is busy, so a failure midway leaves it
        /// registered.
        /// </summary>
        public void AddNewDatabaseBackupTask(string databaseName, NewDBBackupParams parameters, GuiProviderContext guiCtx)
        {
            if (!initialized)
            {
                throw new InvalidOperationException();
            }
            // Path.GetRandomFileName returns a random name of the form eight characters, a dot,
            // three characters; dropping the extension keeps an eight-character id.
            var uniqueStorageId = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            long? credentialsId;
            // Existing credentials are reused by id. A login and password pair is saved as new
            // credentials. With neither, or with a non-SQL authentication type, the task gets no
            // credentials id.
            if (parameters.AuthenticationType == AuthenticationType.SQLAuthentication)
            {
                if (parameters.CredentialsId != null)
                    credentialsId = parameters.CredentialsId;
                else if (parameters.Login != null && parameters.Password != null)
                    credentialsId = CredentialsStoreHandle.SaveCredential(new OrdinaryCredentials(parameters.Login, parameters.Password));
                else
                    credentialsId = null;
            }
            else
                credentialsId = null;
            // Login and password are passed as null, so the task reaches SQL Server only through
            // credentialsId.
            IDatabaseBackupTask newTask = CymeVel.SQLServerDatabaseBackup.BackupConfiguration.DatabaseBackupTask.CreateNewBackupTask(parameters.ServerName, databaseName,
                parameters.AuthenticationType, null, null, parameters.RemotePath, uniqueStorageId, parameters.MaxIncrementalBackups, parameters.PackagesCompression, parameters.Encryption, credentialsId, 0);
            newTask.ScheduleId = parameters.ScheduleId;
            // Set to -1 here; inside the gate it is replaced by the id that EnsureBackupRecord
            // returns.
            newTask.BackupInfoIdOnServer = -1;
            ICrashRecoveryInfoHandle handle = CrashRecoveryManager.Register(newTask.CreateAddBackupRecoveryInfo(parameters.MaxBackupsOnServer, guiCtx));
            // The gate does not block. A null result means another operation holds this server and
            // database, and the using block still works with null.
            using (var gate = AccuireDatabaseOperationLock(parameters.ServerName, databaseName))
            {
                if (gate == null)
                {
                    Utils.Logger.WriteText(LoggedUserContext, string.Format(Resources.Messages.DatabaseOperationInProgress, parameters.ServerName, databaseName));
                    // Only credentials saved by this call are deleted on the busy path.
                    // Credentials the caller passed in by id are left in place.
                    if (credentialsId != null && parameters.CredentialsId == null)
                        CredentialsStoreHandle.DeleteCredentials((int)credentialsId.Value);
                    handle.Remove();
                    return;
                }
                // EnsureTask may return an existing task, and the remote id is then written onto
                // that returned instance rather than the one built above.
                newTask = EnsureTask(newTask);
                newTask.BackupInfoIdOnServer = EnsureBackupRecord(newTask.Server, newTask.DatabaseName, parameters.MaxBackupsOnServer, parameters.ScheduleId);
                UpdateTaskLocally(newTask);
                handle.Remove();
            }
        }
        /// <summary>
        /// Removes the task from the local configuration only; the remote record is left alone.
        /// Does nothing while the feature is disabled.
        /// </summary>
        internal void RemoveTaskLocally(IDatabaseBackupTask taskParams)
        {
            runExclusive(delegate
            {
                if (!initialized)
                {
                    throw new InvalidOperationException();
                }
                BackupConfiguration.RemoveTask(taskParams);
            });
        }
        /// <summary>
        /// Sends a remote remove action for the database id recorded on the visual path's
        /// file-system element, if that element has one. Every exception is logged and swallowed,
        /// so callers never see a failure here.
        /// </summary>
        internal void RemoveVisualRemotePath(CymeVelVisualRemotePath visualPath)
        {
            runExclusive(delegate
            {
                if (!initialized)
                {
                    throw new InvalidOperationException();
                }
                try
                {
                    IFileSystemHandle databaseUploadInfo = UserQueriesFacade.GetFileSystemHandle(visualPath);
                    try
                    {
                        long? databaseBackupInfoId = databaseUploadInfo.GetElement().DatabaseId;
                        if (databaseBackupInfoId != null)
                        {
                            var ids = new List<long>();
                            ids.Add(databaseUploadInfo.GetElement().DatabaseId.Value);
                            var action = ActionsFactory.CreateRemoveAction(ids);
                            using (var session = Connector.CreateSingleActionSession())
                            {
                                session.PerformAction(action);
                            }
                        }
                    }
                    finally
                    {
                        // The handle is disposed even when the remote action throws, and before
                        // the outer catch logs the error.
                        if (databaseUploadInfo != null)
                            databaseUploadInfo.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteException(LoggedUserContext, ex);
                }
            });
        }

        /// <summary>
        /// Deletes the remote backup record. The task must carry a server-side id, because reading
        /// Value on a null BackupInfoIdOnServer throws InvalidOperationException.
        /// </summary>
        internal void RemoveTaskRecord(IDatabaseBackupTask task)
        {
            runExclusive(delegate
            {
                if (!initialized)
                {
                    throw new InvalidOperationException();
                }

                IRemoveDatabaseBackupRemoteAction action = DbBackupRemoteActionsFactory.CreateRemoveDatabaseBackup((ulong)task.BackupInfoIdOnServer.Value);
                using (var session = Connector.CreateSingleActionSession())
                {
                    session.PerformAction(action);
                }
            });
        }
        /// <summary>
        /// The order of steps matters. The server-level credentials id is read before the task is
        /// removed, because the server task can disappear once its last database task goes. Those
        /// credentials are then deleted only if the server task lookup returns null. The remote
        /// record is deleted last, and crash-recovery info is removed only if every step succeeds.
        /// </summary>
        public void RemoveDatabaseBackupTask(IDatabaseBackupTask task)
        {
            ICrashRecoveryInfoHandle handle = CrashRecoveryManager.Register(task.CreateRemoveBackupRecoveryInfo());
            long? serverCredentialsId = BackupConfiguration.GetServerTask(task.Server).CredentialsId;
            if (task.CredentialsId != null)
                CredentialsStoreHandle.DeleteCredentials((int)task.CredentialsId.Value);
            RemoveTaskLocally(task);
            if (serverCredentialsId != null && BackupConfiguration.GetServerTask(task.Server) == null)
                CredentialsStoreHandle.DeleteCredentials((int)serverCredentialsId.Value);
            RemoveTaskRecord(task);
            handle.Remove();
        }
        /// <summary>
        /// Writes the task's current data to the local configuration. Does nothing while the
        /// feature is disabled.
        /// </summary>
        internal void UpdateTaskLocally(IDatabaseBackupTask task)
        {
            runExclusive(delegate
            {
                if (!initialized)
                {
                    throw new InvalidOperationException();
                }
                BackupConfiguration.UpdateTaskData(task);
            });
        }
        /// <summary>
        /// Sends the new backup limit to the remote record. Like RemoveTaskRecord, it needs
        /// BackupInfoIdOnServer to be set.
        /// </summary>
        internal void UpdateTaskBackupLimit(IDatabaseBackupTask task, uint maxBackupsLimit)
        {
            runExclusive(delegate
            {
                if (!initialized)
                {
                    throw new InvalidOperationException();
                }
                IUpdateDatabaseBackupRemoteAction action = DbBackupRemoteActionsFactory.CreateUpdateDatabaseBackup((ulong)task.BackupInfoIdOnServer.Value, maxBackupsLimit);
                using (var session = Connector.CreateSingleActionSession())
                {
                    session.PerformAction(action);
                }
            });
        }

        /// <summary>
        /// Saves changed server-level settings to the local configuration. Does nothing while the
        /// feature is disabled.
        /// </summary>
        public void UpdateServerBackupLocally(IDatabaseServerTask task)
        {
            runExclusive(delegate
            {
                if (!initialized)
                {
                    throw new InvalidOperationException();
                }
                BackupConfiguration.UpdateServerBackupTask(task);
            });
        }

        /// <summary>
        /// The remote limit is updated before the local task. If the remote call throws, the local
        /// data stays unchanged and the edit recovery info stays registered.
        /// </summary>
        public void UpdateDatabaseBackupTask(IDatabaseBackupTask task, uint maxBackupsLimit)
        {
            ICrashRecoveryInfoHandle handle = CrashRecoveryManager.Register(task.CreateEditBackupRecoveryInfo(maxBackupsLimit));
            UpdateTaskBackupLimit(task, maxBackupsLimit);
            UpdateTaskLocally(task);
            handle.Remove();
        }
        public void SynchronizeNow(string serverName, string databaseName, DBBackupOptions backupOptions, ITransferGroup transferGroup, GuiProviderContext guiCtx)
        {
            BackupPerformer.SynchronizeNow(serverName, databaseName, backupOptions, transferGroup, guiCtx);
        }

        /// <summary>
        /// Same as the overload above, using default DBBackupOptions.
        /// </summary>
        public void SynchronizeNow(string serverName, string databaseName, ITransferGroup transferGroup, GuiProviderContext guiCtx)
        {
            SynchronizeNow(serverName, databaseName, new DBBackupOptions(), transferGroup, guiCtx);
        }

        /// <summary>
        /// Runs func under mutableStateLock whether or not the feature is enabled, and returns its
        /// result. Monitor is reentrant, so a delegate may call another runExclusive member on the
        /// same thread without deadlocking.
        /// </summary>
        private T runExclusive<T>(Func<T> func)
        {
            T result = default(T);
            object locked = null;
            try
            {
                // locked is set just before Enter, so the finally block exits only the monitor
                // that this call entered.
                locked = mutableStateLock;
                System.Threading.Monitor.Enter(mutableStateLock);
                result = func();
            }
            finally
            {
                if (locked != null)
                    System.Threading.Monitor.Exit(locked);
            }
            return result;
        }
        /// <summary>
        /// The single action is passed as the enabled-only step, so the whole delegate, including
        /// its initialized check, is skipped while Enabled is false.
        /// </summary>
        private void runExclusive(Action func)
        {
            runExclusive(null, func, null);
        }
        /// <summary>
        /// Under the lock, the three steps run in a fixed order. useAction always runs,
        /// enabledAction runs only when Enabled is true, and finalAction always runs. An exception
        /// in an earlier step skips the later ones, but the lock is still released.
        /// </summary>
        private void runExclusive(Action useAction, Action enabledAction, Action finalAction)
        {
            object locked = null;
            try
            {
                locked = mutableStateLock;
                System.Threading.Monitor.Enter(mutableStateLock);
                if (useAction != null)
                    useAction();
                if (Enabled)
                    enabledAction();
                if (finalAction != null)
                    finalAction();
            }
            finally
            {
                if (locked != null)
                    System.Threading.Monitor.Exit(locked);
            }
        }

        /// <summary>
        /// Tries to take an exclusive gate for one server and database without waiting. It returns
        /// null if the gate is already held, or a handle whose Dispose releases it. For example,
        /// ("SRV1", "Sales") uses the key "SRV1 : Sales", and a second request for that key returns
        /// null until the first handle is disposed.
        /// </summary>
        public IDisposable AccuireDatabaseOperationLock(string server, string database)
        {
            if (server == null)
                throw new ArgumentNullException("server");
            if (database == null)
                throw new ArgumentNullException("database");
            string gateKey = server + " : " + database;
            object locked = null;
            ReleaseNotifier handle;
            try
            {
                locked = databaseOperationsGateLock;
                System.Threading.Monitor.Enter(databaseOperationsGateLock);
                EventHandler<EventArgs> onDisposed = null;
                // Removes the key under the same dictionary lock. Disposing a handle again only
                // repeats a Remove that finds nothing.
                onDisposed = delegate 
                {
                    lock (databaseOperationsGateLock)
                    {
                        databaseOperationsGates.Remove(gateKey);
                    }
                };
                // The busy check happens inside the dictionary lock, so two threads cannot both
                // find the key absent and both take the gate.
                if (databaseOperationsGates.ContainsKey(gateKey))
                    return null;
                handle = new ReleaseNotifier();
                handle.AddReleaseHandler(onDisposed);
                databaseOperationsGates[gateKey] = handle;
                return handle;
            }
            finally
            {
                if (locked != null)
                    System.Threading.Monitor.Exit(locked);
            }
        }

        /// <summary>
        /// Disposable handle that runs its registered release handlers each time Dispose is called.
        /// The handlers are never cleared, so every Dispose call runs them again.
        /// </summary>
        private sealed class ReleaseNotifier : IDisposable
        {
            private EventHandler<EventArgs> onDisposed;
            /// <summary>
            /// Lock-free add. The loop reads the current delegate, combines it with the handler,
            /// and publishes the result only if no other thread changed the field in between;
            /// otherwise it retries.
            /// </summary>
            public void AddReleaseHandler(EventHandler<EventArgs> handler)
            {
                EventHandler<EventArgs> tmp;
                do
                {
                    tmp = onDisposed;
                }
                while (System.Threading.Interlocked.CompareExchange(ref onDisposed, (EventHandler<EventArgs>)Delegate.Combine(tmp, handler), tmp) != tmp);
            }

            /// <summary>
            /// Removes the handler with the same compare-and-swap retry loop as AddReleaseHandler.
            /// </summary>
            public void RemoveReleaseHandler(EventHandler<EventArgs> handler)
            {
                EventHandler<EventArgs> tmp;
                do
                {
                    tmp = onDisposed;
                }
                while (System.Threading.Interlocked.CompareExchange(ref onDisposed, (EventHandler<EventArgs>)Delegate.Remove(tmp, handler), tmp) != tmp);
            }
            
            private void raiseDisposed()
            {
                if (onDisposed != null)
                    onDisposed(this, EventArgs.Empty);
            }

            public void Dispose()
            {
                raiseDisposed();
            }
        }

        /// <summary>
        /// Disposes only the current backup configuration; it is skipped when Initialize never
        /// built one.
        /// </summary>
        public void Dispose()
        {
            if (BackupConfiguration != null)
                BackupConfiguration.Dispose();
        }
    }
}
