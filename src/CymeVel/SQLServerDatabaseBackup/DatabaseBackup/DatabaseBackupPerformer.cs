/*
 * Runs SQL Server backups for locally configured tasks and queues each resulting file for upload.
 * A SynchronizeNow overload finds the task by server and database name or by its server-side id,
 * and refuses to start while an earlier upload from the same temporary folder is still queued or
 * recorded for crash recovery. It then runs SynchronizeNowCore inside a transfer group set up by
 * InSingleGroup. The core takes a per-database lock and calls DoBackup, which chooses full or
 * differential, checks the differential LSN and optionally zips the file. It then stores the new
 * LSN and queues an upload task. Queued uploads stay in a lock-guarded pending list until they
 * finish, are canceled or become obsolete, and a finished upload updates the task's
 * full/differential counters.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Utils;

using CrashRecovery;
using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos;
using CymeVel.SQLServerDatabaseBackup.Exceptions;
using CymeVel.SQLServerDatabaseBackup.Remote;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.Configuration;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.TaskScheduler;
using CymeVelRemoteActions.TransferTasksResore;
using CymeVelRemoteActions.Utils;

namespace CymeVel.SQLServerDatabaseBackup.DatabaseBackup
{
    public class DatabaseBackupPerformer : IDatabaseBackupPerformer
    {
        readonly IGuiDispatcher _guiProvider;
        readonly ProfileConfiguration _profileConfiguration;
        readonly ICredentialsStore _credentialsStore;
        readonly SQLServerBackupFeature _backupFeature;
        readonly IUploadTasksStatistics _systemUploadStatistics;
        readonly ISourceAccessManager _accessManager;
        readonly SmoWrapperFactory _wrapperFactory;

        readonly ITransferTasksManager _tasksManager;
        readonly IDatabaseBackupTransferTasksFactory _actionsFactory;
        readonly IDatabaseBackupConfiguration _localDatabase;

        readonly CrashRecoveryManager _crm;
        /// <summary>
        /// Guards _pendingFiles, which RegisterPendingTask adds to, HandlePendingTaskUpdate removes
        /// from and GetFilesInQueueConnectedToRunningTask reads, possibly from different threads.
        /// </summary>
        readonly object _inQueueCheckingSyncRoot = new object();
        /// <summary>
        /// Upload tasks created by SynchronizeNowCore that have not yet finished, been canceled or
        /// become obsolete; a non-empty match here blocks a new backup for the same task folder.
        /// </summary>
        readonly ICollection<IDatabaseBackupUploadTransferTask> _pendingFiles;

        public DatabaseBackupPerformer(
                SQLServerBackupFeature sqlFeature,
                SmoWrapperFactory smoWrapperFactory,
                ITransferTasksManager transferManager,
                IUploadTasksStatistics statistics,
                ISourceAccessManager accessManager,
                IDatabaseBackupTransferTasksFactory tasksFactory,
                IDatabaseBackupConfiguration localDatabase,
                IGuiDispatcher guiProvider,
                ProfileConfiguration profileConfiguration,
                ICredentialsStore credentialsStore,
                CrashRecoveryManager crashRecoveryManager
            )
        {
            _guiProvider = guiProvider;
            _profileConfiguration = profileConfiguration;
            _credentialsStore = credentialsStore;
            _crm = crashRecoveryManager;
            _tasksManager = transferManager;
            _actionsFactory = tasksFactory;
            _accessManager = accessManager;
            _localDatabase = localDatabase;
            _backupFeature = sqlFeature;
            _systemUploadStatistics = statistics;
            _wrapperFactory = smoWrapperFactory;
            _pendingFiles = new List<IDatabaseBackupUploadTransferTask>();
        }

        public BackupInformationData DoBackup(
                    IDatabaseBackupTask taskConfiguration,
                    BackupFileNameFilter backupFilter,
                    DateTime backupTime,
                    DBBackupOptions dbBackupOptions,
                    ITransferGroup transferGroup,
                    ISmoWrapper smowrapper
                )
        {
            long? credentialsId = taskConfiguration.CredentialsId;
            // With no CredentialsId, cred stays null and is passed on as null; otherwise the
            // stored credentials are cast to OrdinaryCredentials, so a different credential type
            // throws here.
            var cred = credentialsId.HasValue ? (OrdinaryCredentials)_credentialsStore.TryFindCredentials((int)credentialsId.Value) : null;

            // Before writing anything, a differential backup requires the stored LastCheckpointLSN
            // to still be a valid base; the exception is handled by SynchronizeNowCore, which
            // either stops or forces the next backup to be full.
            if (GetTypeBackup(taskConfiguration, dbBackupOptions) == DBBackupType.DIFF && !smowrapper.VerifyDifferentialLSN(
                                                                                    taskConfiguration.LastCheckpointLSN,
                                                                                    taskConfiguration.DatabaseName,
                                                                                    taskConfiguration.Server))
            {
                throw new DifferentialBackupFailedException("Synchronization failed, differential LSN is incorrect. Backup differential is impossible, the backup file(s) might be corrupted.");
            }

            // The backup file is written under the profile's temporary path; the returned data
            // carries the file path, the new checkpoint LSN, the start date and the backup type
            // used later for the server file name.
            BackupInformationData backupInformationData = smowrapper.DoBackup(taskConfiguration, backupFilter, backupTime, dbBackupOptions, _profileConfiguration.TemporaryPath, GetTypeBackup(taskConfiguration, dbBackupOptions), cred);
            
            // The same check is repeated against the LSN of the backup just taken, so a
            // differential that ends up with an unusable base is rejected even though its file
            // exists.
            if (GetTypeBackup(taskConfiguration, dbBackupOptions) == DBBackupType.DIFF && !smowrapper.VerifyDifferentialLSN(backupInformationData.LastCheckpointLsn, taskConfiguration.DatabaseName, taskConfiguration.Server))
            {
                throw new DifferentialBackupFailedException("Synchronization failed, differential LSN is incorrect. Backup differential is impossible, the backup file(s) might be corrupted.");
            }

            // On successful compression the raw .bak file is deleted and the result points at the
            // zip; if both zip attempts fail, CompressFile returns null and the uncompressed file
            // is uploaded instead, with Compressed left unchanged.
            if (taskConfiguration.Compression)
            {
                string compressedFileName = CompressFile(backupInformationData.PathToFile, backupFilter, backupInformationData, backupTime, transferGroup);
                if (compressedFileName != null)
                {
                    File.Delete(backupInformationData.PathToFile);
                    backupInformationData.PathToFile = compressedFileName;
                    backupInformationData.Compressed = true;
                }
            }

            // Reached only when no step above threw, so the interactive GUI is told that
            // DatabaseBackupFailedException was not raised this time.
            _guiProvider.GetGui(GuiProviderContext.InteractiveGui).PostExceptionNotRaised(typeof(DatabaseBackupFailedException));

            return backupInformationData;
        }

        /// <summary>
        /// ForceFullBackup overrides the options. For SMART_BACKUP, with 2 differentials since the
        /// last full and a maximum of 5 the result is DIFF; at 5 of 5 it is FULL. LOG and the
        /// deprecated upload-only type are rejected with ArgumentException.
        /// </summary>
        private DBBackupType GetTypeBackup(IDatabaseBackupTask task, DBBackupOptions options)
        {
            if (task.ForceFullBackup)
                return DBBackupType.FULL;

            switch (options.Type)
            {
                case DBBackupOptions.DBBackupType.SMART_BACKUP:
                    return (task.IncrementalBackupsAmountSinceLastFull < task.MaxIncrementalBackupsAmount) ? DBBackupType.DIFF : DBBackupType.FULL;
                case DBBackupOptions.DBBackupType.DIFFERENTIAL:
                    return DBBackupType.DIFF;
                case DBBackupOptions.DBBackupType.FULL:
                    return DBBackupType.FULL;
                case DBBackupOptions.DBBackupType.LOG:
                case DBBackupOptions.DBBackupType.DEPRECATED_BACKUP_ONLY_UPLOAD:
                default:
                    throw new ArgumentException("Incorrect options");
            }
        }

        /// <summary>
        /// Zips into a temporary file next to the backup, storing it under the server file name for
        /// this backup type. The BH7 engine is tried first; if validation fails, a warning is
        /// logged, the file is deleted and GZIP is tried. A null return means both failed, and no
        /// temporary zip is left behind.
        /// </summary>
        private string CompressFile(string backupFilePath, BackupFileNameFilter backupFilter, BackupInformationData backupInformation, DateTime backupTime, CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement.ITransferGroup transferGroup)
        {
            string tempCompressedFile = Path.Combine(Path.GetDirectoryName(backupFilePath), backupFilter.CreateTemporaryCompressedFile(backupTime));
            FileUtils.CompressSingleZip(FileUtils.ZipEngine.BH7, tempCompressedFile, backupFilePath, backupFilter.CreateServerFileName(backupTime, backupInformation.Type));
            if (FileUtils.ValidateZipFile(tempCompressedFile))
            {
                return tempCompressedFile;
            }
            else
            {
                transferGroup.Log.Log(LogEventType.WARNING, TransferEventIds.EngineHasZIPTroubles, String.Empty);
                File.Delete(tempCompressedFile);
                FileUtils.CompressSingleZip(FileUtils.ZipEngine.GZIP, tempCompressedFile, backupFilePath, backupFilter.CreateServerFileName(backupTime, backupInformation.Type));
                if (FileUtils.ValidateZipFile(tempCompressedFile))
                {
                    return tempCompressedFile;
                }
                else
                {
                    File.Delete(tempCompressedFile);
                    return null;
                }
            }
        }

        /// <summary>
        /// Obtains a transfer group and a preparing handle, runs the action with that group, then
        /// always releases the handle and checks the group for obsolescence, even when the action
        /// throws. A passed-in group only gets a new handle. Without one, a task with a server id
        /// reuses the existing database group, or creates a new one if either the group or its
        /// handle is missing. A task without a server id gets a fresh plain group.
        /// </summary>
        private void InSingleGroup(
            IDatabaseBackupTask taskCofiguration,
            ITransferGroup transferGroup,
            GuiProviderContext guiCtx,
            Action<ITransferGroup> action
        )
        {
            // The connection is rooted at the task's temporary folder under the profile temporary
            // path; it is only used when a new group is created below.
            ISourceConnection sourceConnection = _accessManager.CreateConnection(CymeVelLocalPath.Wrap(_profileConfiguration.TemporaryPath).Combine(taskCofiguration.TemporaryLocalPath));

            ITransferGroupPreparingHandle groupPreparingHandle;
            if (transferGroup == null)
            {
                if (taskCofiguration.BackupInfoIdOnServer.HasValue)
                {
                    transferGroup = _systemUploadStatistics.FindDbTransferGroup(taskCofiguration.BackupInfoIdOnServer.Value, out groupPreparingHandle);
                    if (transferGroup == null || groupPreparingHandle == null)
                    {
                        transferGroup = _systemUploadStatistics.CreateDbTransferGroup(taskCofiguration.BackupInfoIdOnServer.Value, sourceConnection, guiCtx);
                        groupPreparingHandle = transferGroup.CreatePreparingHandle();
                    }
                }
                else
                {
                    transferGroup = _systemUploadStatistics.CreateTransferGroup(sourceConnection, guiCtx);
                    groupPreparingHandle = transferGroup.CreatePreparingHandle();
                }
            }
            else
            {
                groupPreparingHandle = transferGroup.CreatePreparingHandle();
            }
            
            // Called on the group however it was obtained, before the action runs.
            transferGroup.OnReportSSNActConfirmed();

            try
            {
                action(transferGroup);
            }
            finally
            {
                groupPreparingHandle.ReleaseHandle();

                transferGroup.CheckGroupObsoletion();
            }
        }

        /// <summary>
        /// Picks the first task whose server and database names match exactly (ordinal string
        /// equality). If no task matches or earlier uploads are unfinished, the method only logs
        /// and returns, without throwing.
        /// </summary>
        public void SynchronizeNow(string serverName, string databaseName, DBBackupOptions dbBackupOptions, ITransferGroup transferGroup, GuiProviderContext guiCtx)
        {
            Logger.WriteText("Backup synchronizing <{0}:{1}> started", serverName, databaseName);

            var tasks = _localDatabase.GetAllTasks();
            IDatabaseBackupTask taskCofiguration = null;
            foreach (var t in tasks)
            {
                if (t.Server == serverName && t.DatabaseName == databaseName)
                {
                    taskCofiguration = t;
                    break;
                }
            }

            if (taskCofiguration == null)
            {
                Logger.WriteText("Synchronization of database backup isn't performed. A task is not set for specified database <{0}:{1}>", serverName, databaseName);
                return;
            }

            BackupFileNameFilter backupFilter = new BackupFileNameFilter(serverName, databaseName);
            // A new backup is refused while any backup file from this task's temporary folder is
            // still pending upload in this instance, or while crash recovery holds an upload
            // record for that folder. This keeps a new file from being produced before the
            // previous one has reached the server.
            if (GetFilesInQueueConnectedToRunningTask(taskCofiguration, backupFilter).Count > 0 || GetDBBackupFilesFromCrashRecovery(taskCofiguration).Count > 0)
            {
                Logger.WriteText("Task for database <{0}:{1}> can't be started because transfer task is uncompleted", taskCofiguration.Server, taskCofiguration.DatabaseName);
                return;
            }

            InSingleGroup(taskCofiguration, transferGroup, guiCtx, tg => SynchronizeNowCore(taskCofiguration, backupFilter, dbBackupOptions, tg));
        }

        /// <summary>
        /// Used by SynchronizeNowCore for its retry after a recoverable differential failure.
        /// Comparing a nullable id with a long is already false for tasks without a server id, so
        /// only tasks known on the server can match.
        /// </summary>
        public void SynchronizeNow(long idOnServer, DBBackupOptions dbBackupOptions, ITransferGroup transferGroup, GuiProviderContext guiCtx)
        {
            Logger.WriteText("Backup synchronizing by identifier on server <{0}> started", idOnServer);

            var tasks = _localDatabase.GetAllTasks();
            IDatabaseBackupTask taskCofiguration = null;
            foreach (var t in tasks)
            {
                if (t.BackupInfoIdOnServer == idOnServer && t.BackupInfoIdOnServer != null)
                {
                    taskCofiguration = t;
                    break;
                }
            }

            if (taskCofiguration == null)
            {
                Logger.WriteText("Synchronization of database backup isn't performed. A task is not set for specified identifier on server <{0}>", idOnServer);
                return;
            }

            BackupFileNameFilter backupFilter = new BackupFileNameFilter(taskCofiguration.Server, taskCofiguration.DatabaseName);
            if (GetFilesInQueueConnectedToRunningTask(taskCofiguration, backupFilter).Count > 0 || GetDBBackupFilesFromCrashRecovery(taskCofiguration).Count > 0)
            {
                Logger.WriteText("Task for database <{0}:{1}> can't be started because transfer task is uncompleted", taskCofiguration.Server, taskCofiguration.DatabaseName);
                return;
            }

            InSingleGroup(taskCofiguration, transferGroup, guiCtx, tg => SynchronizeNowCore(taskCofiguration, backupFilter, dbBackupOptions, tg));
        }

        /// <summary>
        /// Runs one backup under the per-database lock and queues its upload. If the differential
        /// turns out to be impossible and the options allow it, the task is switched to full and
        /// the whole synchronization is started again by server id.
        /// </summary>
        private void SynchronizeNowCore(IDatabaseBackupTask taskCofiguration, BackupFileNameFilter backupFilter, DBBackupOptions dbBackupOptions, ITransferGroup tg)
        {
            if (taskCofiguration == null)
                throw new ArgumentNullException("taskCofiguration");
            if (backupFilter == null)
                throw new ArgumentNullException("backupFilter");
            if (dbBackupOptions == null)
                throw new ArgumentNullException("dbBackupOptions");
            if (tg == null)
                throw new ArgumentNullException("tg");

            // A null lock means another backup or database operation for this server and database
            // is running, so this call is cancelled with only a log line.
            IDisposable databaseLock = _backupFeature.AccuireDatabaseOperationLock(taskCofiguration.Server, taskCofiguration.DatabaseName);
            if (databaseLock == null)
            {
                Logger.WriteText("Backup with options of corresponded task <{0}:{1}> is cancelled. There is another performing backup process for service database", taskCofiguration.Server, taskCofiguration.DatabaseName);
                return;
            }

            // Set to true only when a failed differential may be replaced by a full backup; the
            // finally block then starts that retry.
            var clearErrorState = false;
            try
            {
                // The same local time is used for the backup and for the server file name, so both
                // refer to one moment.
                var localNow = DateTime.Now;
                var backupInformation = DoBackup(taskCofiguration, backupFilter, localNow, dbBackupOptions, tg, _wrapperFactory.Wrapper);

                // The new start time and LSN are saved before the upload is queued; the next
                // differential's pre-check compares against this LSN.
                taskCofiguration.LastBackupStartTime = backupInformation.BackupStartDate;
                taskCofiguration.LastCheckpointLSN = backupInformation.LastCheckpointLsn;
                
                _localDatabase.UpdateTaskData(taskCofiguration);

                CymeVelLocalPath localBackupFile = CymeVelLocalPath.Wrap(backupInformation.PathToFile);
                // The upload token is disposed in the finally block once the task is queued, or if
                // creating or queuing the task throws.
                ITransferToken token = _tasksManager.GetUploadToken();

                try
                {
                    // The remote description marks the file as encrypted only when Encrypted
                    // equals 1. The server name is built with the actual Compressed flag, so an
                    // uncompressed fallback is named accordingly.
                    var uploadTask = _actionsFactory.CreateUploadDatabaseBackupTask(localBackupFile, tg.SourceConnection.GetInfo(localBackupFile), taskCofiguration.TargetRemotePath, new UploadOverwriteDecisionProvider(_guiProvider), _backupFeature, new RemoteFileDescription((taskCofiguration.Encrypted == 1), taskCofiguration.Compression), token, backupFilter.CreateServerFileName(localNow, backupInformation.Type, backupInformation.Compressed), taskCofiguration, backupInformation, tg);
                    // Registering before queuing attaches the update handler before the transfer
                    // manager can start the task, so a quick completion is not missed.
                    RegisterPendingTask(uploadTask);
                    _tasksManager.AddToQueue(uploadTask);
                }
                finally
                {
                    if (token != null)
                    {
                        token.Dispose();
                    }
                }
            }
            catch (DifferentialBackupFailedException differentialbackupFailedException)
            {
                // With TERMINATE the task is left unchanged. Every later differential attempt
                // fails the same way until a full backup is run by hand, so the error is logged to
                // the group and rethrown.
                if (dbBackupOptions.DifferentialBackupNotPossibleAction == DBBackupOptions.DBBackupDifferentialBackupNotPossibleAction.TERMINATE)
                {
                    Logger.WriteText("Differential backup no longer possible. Full backup of database {0} will require manual synchronization.", taskCofiguration.DatabaseName);
                    tg.Log.Log(LogEventType.ERROR, differentialbackupFailedException);
                    clearErrorState = false;
                    throw;
                }

                // Otherwise the next backup is forced to be full and the differential counter is
                // reset and persisted. The exception still reaches the caller, but the finally
                // block first starts the full backup.
                taskCofiguration.ForceFullBackup = true;
                taskCofiguration.IncrementalBackupsAmountSinceLastFull = 0;
                _localDatabase.UpdateTaskData(taskCofiguration);
                clearErrorState = true;
                throw;
            }
            catch (Exception exc)
            {
                if (!clearErrorState)
                {
                    tg.Log.Log(LogEventType.ERROR, exc);
                }
                throw;
            }
            finally
            {
                // The lock must be released before the retry below, because the retry takes the
                // same per-database lock and would otherwise be cancelled.
                databaseLock.Dispose();

                if (clearErrorState)
                {
                    // The retry goes through SynchronizeNow by server id, so it repeats the
                    // pending-upload and crash-recovery checks and reuses this group. Tasks
                    // without a server id are not retried. If the retry throws, that exception
                    // replaces the one being rethrown.
                    if (taskCofiguration.BackupInfoIdOnServer.HasValue)
                    {
                        SynchronizeNow((long)taskCofiguration.BackupInfoIdOnServer, dbBackupOptions, tg, tg.GuiContext);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the file names of crash-recovery upload records whose file sits directly in this
        /// task's temporary folder. Only records of exactly the database upload recovery type
        /// count, not subclasses, and no file-name filter is applied.
        /// </summary>
        public List<string> GetDBBackupFilesFromCrashRecovery(IDatabaseBackupTask backupTask)
        {
            List<string> lstRet = new List<string>();
            CymeVelLocalPath localFolder = CymeVelLocalPath.Wrap(Path.Combine(_profileConfiguration.TemporaryPath, backupTask.TemporaryLocalPath));
            foreach(Pair<ICrashRecoveryInfo, long> obj in _crm.GetInfoCollection())
            {
                if (obj.Key.GetType() == typeof(DatabaseBackupUploadTransferTaskRecoveryInfo))
                {
                    TransferTaskRecoveryInfo backupInfo = obj.Key as TransferTaskRecoveryInfo;
                    if (backupInfo.LocalPath.GetParent() == localFolder)
                    {
                        lstRet.Add(backupInfo.LocalPath.GetFileName());
                    }
                }
            }
            return lstRet;
        }
        /// <summary>
        /// Returns the names of pending uploads that sit directly in the task's temporary folder
        /// and that the filter recognises as this database's backup files. The list is built under
        /// the lock, so it is a snapshot and later changes to the pending set do not affect it.
        /// </summary>
        public ICollection<string> GetFilesInQueueConnectedToRunningTask(IDatabaseBackupTask taskInfo, BackupFileNameFilter filter)
        {
            List<string> retLst = new List<string>();
            CymeVelLocalPath localFolder = CymeVelLocalPath.Wrap(Path.Combine(_profileConfiguration.TemporaryPath, taskInfo.TemporaryLocalPath));
            lock (_inQueueCheckingSyncRoot)
            {
                foreach (IDatabaseBackupUploadTransferTask pendingTask in _pendingFiles)
                {
                    CymeVelLocalPath path = pendingTask.LocalPath;
                    CymeVelLocalPath folder = path.GetParent();
                    if (folder.Equals(localFolder) && filter.IsBackupFile(path.GetFileName()))
                    {
                        retLst.Add(path.GetFileName());
                    }
                }
            }
            return retLst;
        }

        /// <summary>
        /// Adding and subscribing happen under the same lock, so a concurrent queue check sees the
        /// task only once it is tracked for removal.
        /// </summary>
        public void RegisterPendingTask(IDatabaseBackupUploadTransferTask uploadTT)
        {
            lock (_inQueueCheckingSyncRoot)
            {
                _pendingFiles.Add(uploadTT);
                uploadTT.Updated += HandlePendingTaskUpdate;
            }
        }

        /// <summary>
        /// A task leaves the pending set once it becomes obsolete, finishes or is canceled, and is
        /// unsubscribed so no further updates arrive. Only a finished upload changes the local task
        /// record, which is looked up by the upload's server id.
        /// </summary>
        void HandlePendingTaskUpdate(object sender, TransferTaskUpdatedEventArgs e)
        {
            if (e.Task.BecameObsolete || e.Task.Status == TransferStatus.FINISHED || e.Task.Status == TransferStatus.CANCELED)
            {
                lock (_inQueueCheckingSyncRoot)
                {
                    _pendingFiles.Remove(e.Task as IDatabaseBackupUploadTransferTask);
                }
                e.Task.Updated -= HandlePendingTaskUpdate;
                if (e.Task.Status == TransferStatus.FINISHED)
                {
                    IDatabaseBackupUploadTransferTask backupTask = e.Task as IDatabaseBackupUploadTransferTask;

                    IDatabaseBackupTask localTaskInfo = _localDatabase.GetTaskFromServer(backupTask.BackupInfoIDOnServer);
                    localTaskInfo.ForceFullBackup = false;
                    localTaskInfo.LastBackupTime = DateTime.Now;

                    // A finished differential raises the counter but caps it at the maximum. With
                    // a maximum of 5 and a counter of 5 it stays 5, so GetTypeBackup's 5 < 5 test
                    // fails and the next smart backup is full. A finished full backup resets the
                    // counter to 0.
                    if (backupTask.BackupType == DBBackupType.DIFF)
                    {
                        localTaskInfo.IncrementalBackupsAmountSinceLastFull += 1;
                        if (localTaskInfo.IncrementalBackupsAmountSinceLastFull > localTaskInfo.MaxIncrementalBackupsAmount)
                        {
                            localTaskInfo.IncrementalBackupsAmountSinceLastFull = localTaskInfo.MaxIncrementalBackupsAmount;
                        }
                    }
                    else
                    {
                        localTaskInfo.IncrementalBackupsAmountSinceLastFull = 0;
                    }

                    _localDatabase.UpdateTaskData(localTaskInfo);
                }
            }
        }
    }
}
