using System;
using System.Collections.Generic;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVelCoreStructure.DataElements;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// Local configuration of database backup tasks and server tasks.
    /// </summary>
    public interface IDatabaseBackupConfiguration : IDisposable
    {
        ICollection<IDatabaseBackupTask> GetAllTasks();

        ICollection<IDatabaseBackupTask> GetAllTasksFromServer(string serverName);

        IDatabaseBackupTask GetTaskFromServer(string servName, string dbName);

        IDatabaseBackupTask GetTaskFromServer(long idOnServer);

        IDatabaseBackupTask AddNewTask(IDatabaseBackupTask backupTask, ICredentialsStore credentialsStore);

        void UpdateTaskData(IDatabaseBackupTask task);

        void UpdateLastBackupInfoOnly(IDatabaseBackupTask task);

        void RemoveTask(IDatabaseBackupTask task);

        void SetCompression(IDatabaseBackupTask task, bool compression);

        void SetEncryption(IDatabaseBackupTask task, bool encryption);

        ICollection<IDatabaseServerTask> GetAllServerTasks();

        IDatabaseServerTask GetServerTask(string serverName);

        IDatabaseServerTask AddServerBackup(IDatabaseServerTask backupTask);

        void UpdateServerBackupTask(IDatabaseServerTask task);

        ProfiledItemsCollection<DBBackupScheduleData> GetAllSchedules();

        void RemoveSchedule(DBBackupScheduleData schedule);

        IDatabaseLock GetDatabaseWriteLock(bool lockImmediately);
    }
}
