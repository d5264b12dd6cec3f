/*
 * Stores and reads backup tasks for individual databases and for whole servers, plus their backup
 * schedules. It does this through an SQLite connection provider passed to the base helper. Each
 * public call builds one SQLiteCommand, lets a static helper prepare its SQL, and then has a
 * paired call execute it. Reads run inside a transaction and are gathered by two shared loops: one
 * maps rows to database tasks, the other to server tasks. Writes run as single actions without a
 * transaction. Schedule reads and removals go to a ScheduleActionPerformer that shares the same
 * connection provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseCommonTools;
using DatabaseCommonTools.CommandBuilders;
using CymeVel.DatabaseCommon.Schedule;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVelCoreStructure.DataElements;
using System.Data.SQLite;

/// <summary>
/// Each method opens its own command, so calls carry no state from one to the next; the schedule
/// performer is the only field.
/// </summary>
internal sealed class DatabaseBackupDBHelper : SQLiteActionPerformerHelper
{
    private ScheduleActionPerformer<DBBackupScheduleData> _scheduleActionPerformer;
    private ScheduleActionPerformer<DBBackupScheduleData> ScheduleActionPerformer
    {
        get { return _scheduleActionPerformer; }
        set { _scheduleActionPerformer = value; }
    }

    public DatabaseBackupDBHelper(ISQLiteConnectionProvider connectionProvider)
        : base(connectionProvider)
    {
        // The performer gets the same connection provider as the base class, so schedules and
        // tasks are read from the same database; DatabaseBackupScheduleDBHelper maps its schedule
        // rows.
        ScheduleActionPerformer = new ScheduleActionPerformer<DBBackupScheduleData>(connectionProvider, new DatabaseBackupScheduleDBHelper());
    }



    /// <summary>
    /// Performs action inside of the transaction. Retrieves all database backup tasks registered in database.
    /// </summary>
    /// <returns>Collection of database backup tasks currently registered in the database</returns>
    public ICollection<DatabaseBackupTask> GetAllDatabaseBackupTasks()
    {
        // The prepare step is passed as a method group, while the execute step is wrapped in a
        // lambda to match the Func signature.
        return RetrieveDatabaseBackupTasks(WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareSelectAllCommand, cmd => WelvoDor.DBHelpers.DatabaseBackupDBH.PerformSelectAllCommand(cmd));
    }

    /// <summary>
    /// Retrieves database backup tasks from all servers
    /// </summary>
    public ICollection<DatabaseBackupTask> GetAllDatabaseBackupTasksTransactional()
    {
        // Unlike the shared loop in RetrieveDatabaseBackupTasks, this one maps rows with
        // ReadBackupTaskBasic instead of ReadSingleBackupTask. Callers therefore get tasks built
        // by a different reader from the same select-all query.
        return PerformTrasactionDatabaseAction(
            (con, trans) =>
            {
                IList<DatabaseBackupTask> backupTasks = new List<DatabaseBackupTask>();

                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    // The command is bound to the transaction the base action passes in, so the
                    // read happens inside that transaction.
                    cmd.Transaction = trans;

                    WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareSelectAllCommand(cmd);
                    using (SQLiteDataReader reader = WelvoDor.DBHelpers.DatabaseBackupDBH.PerformSelectAllCommand(cmd))
                    {
                        while (reader.Read())
                        {
                            DatabaseBackupTask task = WelvoDor.DBHelpers.DatabaseBackupDBH.ReadBackupTaskBasic(reader);
                            backupTasks.Add(task);
                        }
                    }
                }
                return backupTasks;
            });
    }

    /// <summary>
    /// Performs action inside of the transaction. Retrieves database backup tasks from a database server.
    /// </summary>
    /// <param name="server">Server name</param>
    /// <returns>Collection of database backup tasks for a give database server</returns>
    public ICollection<DatabaseBackupTask> GetDatabaseBackupTasksByServer(string server)
    {
        // The server name reaches only the execute step, so the prepare step stays free of
        // parameters and the value is supplied when the command runs.
        return RetrieveDatabaseBackupTasks((cmd) => WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareSelectByServerNameCommand(cmd), cmd => WelvoDor.DBHelpers.DatabaseBackupDBH.PerformSelectByServerNameCommand(cmd, server));
    }

    /// <summary>
    /// Performs action inside of the transaction. Retrieves backup servers registered in database for a server name.
    /// </summary>
    /// <param name="server">Server name</param>
    /// <returns>Collection of backup servers with the given name</returns>
    public ICollection<ServerBackupTask> GetServerBackupTasksByServer(string server)
    {
        return RetrieveServerBackupTasks((cmd) => BackupTaskRepository.BuildSelectByServerCommand(cmd), cmd => BackupTaskRepository.SelectByServer(cmd, server));
    }

    /// <summary>
    /// Performs action inside of the transaction. Retrieves a database backup task form a database server.
    /// </summary>
    /// <param name="server">Server name</param>
    /// <param name="dbName">Database name</param>
    /// <returns>database backup task for database and server</returns>
    public DatabaseBackupTask GetDatabaseBackupTask(string server, string dbName)
    {
        // The cast succeeds because RetrieveDatabaseBackupTasks always builds a List. Only the
        // first row is used, so if the query returns several tasks for one server and database
        // pair, the rest are dropped.
        IList<DatabaseBackupTask> tasks = (IList<DatabaseBackupTask>)RetrieveDatabaseBackupTasks((cmd) => WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareSelectByServerNameAndDBNameCommand(cmd), cmd => WelvoDor.DBHelpers.DatabaseBackupDBH.PerformSelectByServerNameAndDBNameCommand(cmd, server, dbName));
        // When no row matches, the method returns null rather than throwing, unlike
        // GetDatabaseBackupTaskById.
        if (tasks.Count == 0)
            return null;
        return tasks[0];
    }

    /// <summary>
    /// All database-task reads share this loop: the caller supplies how to prepare the SQL and how
    /// to run it, and each row is mapped by ReadSingleBackupTask. With no rows it returns an empty
    /// list, not null.
    /// </summary>
    private ICollection<DatabaseBackupTask> RetrieveDatabaseBackupTasks(Action<SQLiteCommand> prepareCommand, Func<SQLiteCommand, SQLiteDataReader> performCommand)
    {
        return PerformTrasactionDatabaseAction(
            (con, trans) =>
            {
                IList<DatabaseBackupTask> backupTasks = new List<DatabaseBackupTask>();

                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.Transaction = trans;

                    prepareCommand(cmd);
                    using (SQLiteDataReader reader = performCommand(cmd))
                    {
                        while (reader.Read())
                        {
                            DatabaseBackupTask task = WelvoDor.DBHelpers.DatabaseBackupDBH.ReadSingleBackupTask(reader);
                            backupTasks.Add(task);
                        }
                    }
                }
                return backupTasks;
            });
    }

    /// <summary>
    /// This mirrors RetrieveDatabaseBackupTasks for server-level tasks, mapping each row with
    /// BackupTaskRepository.ReadBackupTask.
    /// </summary>
    private ICollection<ServerBackupTask> RetrieveServerBackupTasks(Action<SQLiteCommand> prepareCommand, Func<SQLiteCommand, SQLiteDataReader> performCommand)
    {
        return PerformTrasactionDatabaseAction(
            (con, trans) =>
            {
                IList<ServerBackupTask> backupTasks = new List<ServerBackupTask>();

                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.Transaction = trans;

                    prepareCommand(cmd);
                    using (SQLiteDataReader reader = performCommand(cmd))
                    {
                        while (reader.Read())
                        {
                            ServerBackupTask task = BackupTaskRepository.ReadBackupTask(reader);
                            backupTasks.Add(task);
                        }
                    }
                }
                return backupTasks;
            });
    }
    /// <summary>
    /// Performs action outside transaction
    /// </summary>
    /// <param name="task">Task to save</param>
    /// <returns>The saved task</returns>
    public DatabaseBackupTask InsertDatabaseBackupTask(DatabaseBackupTask task)
    {
        return PerformSimpleDatabaseAction((con) =>
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareInsertCommand(cmd);
                            WelvoDor.DBHelpers.DatabaseBackupDBH.PerformInsertCommand(cmd, task);
                        }
                        // The same task object that came in is returned; nothing from the insert,
                        // such as a generated id, is read back here.
                        return task;
                    });

    }

    /// <summary>
    /// Performs action outside transaction
    /// </summary>
    /// <param name="task">Task to save</param>
    /// <returns>Returns what returns an action <see cref="WelvoDor.DBHelpers.DatabaseBackupDBH.PerformUpdateCommand"/>(represents number of updated rows)</returns>
    public int UpdateDatabaseBackupTask(DatabaseBackupTask task)
    {
        return PerformSimpleDatabaseAction((con) =>
        {
            using (SQLiteCommand cmd = con.CreateCommand())
            {
                WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareUpdateCommand(cmd);
                return WelvoDor.DBHelpers.DatabaseBackupDBH.PerformUpdateCommand(cmd, task);
            }
        });
    }
    
    /// <summary>
    /// Performs action outside transaction
    /// </summary>
    /// <param name="task">Task whose last backup info is saved</param>
    /// <returns>Returns what returns an action <see cref="WelvoDor.DBHelpers.DatabaseBackupDBH.PerformUpdateStatusCommand"/>(represents number of updated rows)</returns>
    internal int UpdateDatabaseBackupTaskStatus(DatabaseBackupTask task)
    {
        return PerformSimpleDatabaseAction((con) =>
        {
            using (SQLiteCommand cmd = con.CreateCommand())
            {
                WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareUpdateStatusCommand(cmd);
                return WelvoDor.DBHelpers.DatabaseBackupDBH.PerformUpdateStatusCommand(cmd, task);
            }
        });
    }

    /// <summary>
    /// Removes one database task by its BackupTaskId, then removes the server-level entry if that
    /// server has no database tasks left. The returned count covers only the first delete.
    /// </summary>
    internal int DeleteDatabaseBackupTaskWithServer(DatabaseBackupTask task)
    {
        int result = PerformSimpleDatabaseAction((con) =>
        {
            using (SQLiteCommand cmd = con.CreateCommand())
            {
                WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareDeleteByIdCommand(cmd);
                return WelvoDor.DBHelpers.DatabaseBackupDBH.PerformDeleteByIdCommand(cmd, task.BackupTaskId);
            }
        });

        // This check runs after the delete, so the task just removed does not count. For example,
        // if a server had one task, the list is now empty and the server entry is removed. The
        // check and the second delete are separate database actions.
        if (GetDatabaseBackupTasksByServer(task.Server).Any() == false)
        {

            SimpleDatabaseAction action = (con) =>
                {
                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        BackupTaskRepository.BuildDeleteCommand(cmd);
                        BackupTaskRepository.DeleteByServer(cmd, task.Server);
                    }
                };

            PerfromSimpleVoidDatabaseAction(action);
        }
        return result;
    }

    /// <inheritdoc cref="ScheduleActionPerformer.GetAllSchedules"/>
    public ProfiledItemsCollection<DBBackupScheduleData> GetAllBackupSchedules()
    {
        return ScheduleActionPerformer.GetAllSchedules();
    }


    /// <summary>
    /// Every task whose schedule id equals oldScheduleId is moved to newScheduleId in one update.
    /// The method returns nothing, so the caller cannot see how many rows changed.
    /// </summary>
    internal void UpdateScheduleProfile(long oldScheduleId, long newScheduleId)
    {
        SimpleDatabaseAction action = (con) =>
            {
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareUpdateScheduleIDForScheduleCommand(cmd);
                    WelvoDor.DBHelpers.DatabaseBackupDBH.PerformUpdateScheduleIDCommand(cmd, oldScheduleId, newScheduleId);
                }
            };

        PerfromSimpleVoidDatabaseAction(action);
    }

    /// <summary>
    /// Remove schedule from database.
    /// Method also removes the schedule id from all the database backup tasks which use it.
    /// </summary>
    /// <param name="data">schedule to remove</param>
    internal void DeleteSchedule(DBBackupScheduleData data)
    {

        // Tasks are moved to the default schedule before the schedule row is removed. Otherwise,
        // tasks would briefly point to a schedule id that no longer exists.
        UpdateScheduleProfile(data.ProfileId, DBBackupScheduleData.DefaultId);
        ScheduleActionPerformer.RemoveSchedule(data.ProfileId);

    }

    /// <summary>
    /// The task is found by target remote path, database name and server, not by its id. Every row
    /// matching all three gets the new compression flag.
    /// </summary>
    internal void SetDatabaseBackupTaskCompression(CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.IDatabaseBackupTask task, bool compression)
    {
        SimpleDatabaseAction action = (con) =>
            {
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareUpdateCompressionCommand(cmd);
                    WelvoDor.DBHelpers.DatabaseBackupDBH.PerformUpdateCompressionCommand(cmd, task.TargetRemotePath, task.DatabaseName, task.Server, compression);
                }
            };

        PerfromSimpleVoidDatabaseAction(action);
    }




    /// <exception cref="CymeVel.SQLServerDatabaseBackup.Exceptions.ElementNotFoundException"></exception>
    internal CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.IDatabaseBackupTask GetDatabaseBackupTaskById(long backupTaskId)
    {
        IList<DatabaseBackupTask> tasks = (IList<DatabaseBackupTask>)RetrieveDatabaseBackupTasks((cmd) => WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareSelectByIdOnServerCommand(cmd), cmd => WelvoDor.DBHelpers.DatabaseBackupDBH.PerformSelectByIdOnServerCommand(cmd, backupTaskId));
        if (tasks.Count == 0)
        {
            // The message is built from the resource string, the requested id and an empty second
            // argument.
            throw new CymeVel.SQLServerDatabaseBackup.Exceptions.ElementNotFoundException(String.Format(Language.Resource.SQL_TaskNotFound, backupTaskId, String.Empty));
        }
        return tasks[0];
    }

    /// <summary>
    /// As with compression, rows are matched on remote path, database name and server rather than
    /// on BackupTaskId.
    /// </summary>
    internal void SetDatabaseBackupTaskEncryption(CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.IDatabaseBackupTask task, bool encryption)
    {
        SimpleDatabaseAction action = (con) =>
            {
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    WelvoDor.DBHelpers.DatabaseBackupDBH.PrepareUpdateEncryptionCommand(cmd);
                    WelvoDor.DBHelpers.DatabaseBackupDBH.PerformUpdateEncryptionCommand(cmd, task.TargetRemotePath, task.DatabaseName, task.Server, encryption);
                }
            };

        PerfromSimpleVoidDatabaseAction(action);
    }

    /// <summary>
    /// If the server already has one or more entries, the first one read is returned and nothing is
    /// written. Otherwise the given task is inserted and returned as is. The lookup and the insert
    /// run as separate actions.
    /// </summary>
    internal CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.IDatabaseServerTask GetOrCreateServerBackupTask(ServerBackupTask task)
    {
        ICollection<ServerBackupTask> tasks = GetServerBackupTasksByServer(task.Server);
        if (tasks.Count > 0)
        {
            return tasks.First();
        }


        return PerformSimpleDatabaseAction((con) =>
        {
            using (SQLiteCommand cmd = con.CreateCommand())
            {
                BackupTaskRepository.BuildInsertCommand(cmd);
                BackupTaskRepository.InsertTask(cmd, task);
            }
            return task;
        });

    }

    internal void UpdateServerBackupTask(ServerBackupTask task)
    {
        SimpleDatabaseAction action = (con) =>
        {
            using (SQLiteCommand cmd = con.CreateCommand())
            {
                BackupTaskRepository.BuildUpdateCommand(cmd);
                BackupTaskRepository.UpdateTask(cmd, task);
            }
        };

        PerfromSimpleVoidDatabaseAction(action);
    }

    /// <summary>
    /// Performs action inside of the transaction. Retrieves all backup servers registered in database.
    /// </summary>
    /// <returns>Collection of backup servers currently registered in the database</returns>
    internal ICollection<ServerBackupTask> GetAllServerBackupTasks()
    {
        // Unlike the by-server query, this one passes no parameter and runs
        // BackupTaskRepository.ExecuteReader directly.
        return RetrieveServerBackupTasks((cmd) => BackupTaskRepository.BuildSelectAllCommand(cmd), cmd => BackupTaskRepository.ExecuteReader(cmd));
    }
}
