/*
 * Maps server backup tasks to rows of a SQLite table and back, using a static map from each column
 * key to its column name and DbType. Each operation takes two steps: a Build method fills an
 * SQLiteCommand's text and parameters through the shared command builders, then a matching method
 * binds values by column name and executes that command. Select, update and delete all match rows
 * by server name. The task id is never written; it is only read back, and after an insert the
 * returned id is copied onto the task object.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using CymeVel.DatabaseCommon;
using DatabaseCommonTools.CommandBuilders;
using CymeVelCommon.Paths;
using DatabaseCommonTools;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;

internal sealed class BackupTaskRepository
{
    /// <summary>
    /// Keys for every column of the table; their numbers are only enum values, since columns are
    /// always located by name through TableData, never by ordinal.
    /// </summary>
    internal enum BackupTaskColumn
    {
        TaskId = 0,
        ScheduleId = 1,
        Server = 2,
        AuthenticationType = 3,
        Username = 4,
        Password = 5,
        TargetRemotePath = 6,
        MaxIncrementalBackupsAmount = 7,
        Compression = 8,
        Encryption = 9,
        AddDBs = 10,
        UpdateScheduleId = 11,
        UpdateFilterId = 12,
        MaxBackupsOnServer = 13,
        CredentialsId = 14
    }

    /// <summary>
    /// Public and assignable, so a new value changes the table used by every command built after
    /// the assignment.
    /// </summary>
    public static string TableName = "backup_remote_authentication";
    // taskid | scheduleid | server | authenticationType | username | password | targetremotepath | schedulegranularity | comp |encr |ad |sched | filt |maxbackuponserver | credid
    static IDictionary<BackupTaskColumn, TableAttributeData> TableData;

    /// <summary>
    /// Fills the column map once, before first use of the class; Dictionary.Add throws if a key is
    /// added twice.
    /// </summary>
    static BackupTaskRepository()
    {
        TableData = new Dictionary<BackupTaskColumn, TableAttributeData>();
        TableData.Add(BackupTaskColumn.TaskId, new TableAttributeData("taskid", System.Data.DbType.Int64));
        TableData.Add(BackupTaskColumn.ScheduleId, new TableAttributeData("scheduleid", System.Data.DbType.Int64));
        TableData.Add(BackupTaskColumn.Server, new TableAttributeData("server", System.Data.DbType.String));
        TableData.Add(BackupTaskColumn.AuthenticationType, new TableAttributeData("authenticationType", System.Data.DbType.Boolean));
        TableData.Add(BackupTaskColumn.Username, new TableAttributeData("username", System.Data.DbType.String));
        TableData.Add(BackupTaskColumn.Password, new TableAttributeData("password", System.Data.DbType.String));
        TableData.Add(BackupTaskColumn.TargetRemotePath, new TableAttributeData("targetremotepath", System.Data.DbType.String));
        // The MaxIncrementalBackupsAmount key is stored in the column named schedulegranularity,
        // and every read and write here goes through that name.
        TableData.Add(BackupTaskColumn.MaxIncrementalBackupsAmount, new TableAttributeData("schedulegranularity", System.Data.DbType.Int32));
        TableData.Add(BackupTaskColumn.Compression, new TableAttributeData("comp", System.Data.DbType.Int64));
        TableData.Add(BackupTaskColumn.Encryption, new TableAttributeData("encr", System.Data.DbType.Int64));
        TableData.Add(BackupTaskColumn.AddDBs, new TableAttributeData("ad", System.Data.DbType.Boolean));
        TableData.Add(BackupTaskColumn.UpdateScheduleId, new TableAttributeData("sched", System.Data.DbType.Int64));
        TableData.Add(BackupTaskColumn.UpdateFilterId, new TableAttributeData("filt", System.Data.DbType.Int64));
        TableData.Add(BackupTaskColumn.MaxBackupsOnServer, new TableAttributeData("maxbackuponserver", System.Data.DbType.Int32));
        TableData.Add(BackupTaskColumn.CredentialsId, new TableAttributeData("credid", System.Data.DbType.Int64));
    }

    /// <summary>
    /// Finds the already-created parameter by the column's name and sets its value, so the command
    /// must have been prepared by a Build method that added that column.
    /// </summary>
    static void BindField(SQLiteCommand cmd, BackupTaskColumn field, Object val)
    {
        CommandBuilder.GetParameter(cmd, TableData[field].Name).Value = val;
    }

    static void BindTask(SQLiteCommand cmd, ServerBackupTask serverBackupTask)
    {
        // Username and password are written as null here whatever the task holds.
        BindField(cmd, BackupTaskColumn.Username, null);
        BindField(cmd, BackupTaskColumn.Password, null);
        BindField(cmd, BackupTaskColumn.ScheduleId, serverBackupTask.ScheduleId);
        BindField(cmd, BackupTaskColumn.Server, serverBackupTask.Server);
        // Stored as a boolean that is true only for Password authentication; ReadBackupTask turns
        // false back into WindowsIntegrated, so any other type reads back as WindowsIntegrated.
        BindField(cmd, BackupTaskColumn.AuthenticationType, 
            serverBackupTask.AuthenticationType == CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces.AuthenticationType.Password);
        // Only the path's FullPath string is stored; ReadBackupTask rebuilds the path object with
        // CymeVelVisualRemotePath.Wrap.
        BindField(cmd, BackupTaskColumn.TargetRemotePath, serverBackupTask.TargetRemotePath.FullPath);
        BindField(cmd, BackupTaskColumn.MaxIncrementalBackupsAmount, serverBackupTask.MaxIncrementalBackupsAmount);
        BindField(cmd, BackupTaskColumn.Compression, serverBackupTask.Compression);
        BindField(cmd, BackupTaskColumn.Encryption, serverBackupTask.Encrypted);
        BindField(cmd, BackupTaskColumn.AddDBs, serverBackupTask.AutoAddDBs);
        BindField(cmd, BackupTaskColumn.UpdateScheduleId, serverBackupTask.UpdateScheduleId);
        BindField(cmd, BackupTaskColumn.UpdateFilterId, serverBackupTask.UpdateFilterId);
        BindField(cmd, BackupTaskColumn.MaxBackupsOnServer, serverBackupTask.MaxBackupsOnServer);
        BindField(cmd, BackupTaskColumn.CredentialsId, serverBackupTask.CredentialsId);
    }

    public static void BuildInsertCommand(SQLiteCommand cmd)
    {
        InsertCommandBuilder builder = new InsertCommandBuilder(TableName);
        // Adds one parameter per column except TaskId, so an insert never supplies the id.
        foreach (BackupTaskColumn field in TableData.Keys)
        {
            if (field == BackupTaskColumn.TaskId)
            {
                continue;
            }
            TableAttributeData attrData = TableData[field];
            builder.AddParameter(attrData.Name, attrData.DatabaseType);
        }
        builder.BuildCommand(cmd);
    }

    public static void InsertTask(SQLiteCommand cmd, ServerBackupTask serverBackupTask)
    {
        BindTask(cmd, serverBackupTask);
        // Relies on the built insert command yielding the new id as a 64-bit scalar. Only a null
        // scalar reaches the throw below; a non-null value of another type fails at this unboxing
        // cast.
        Int64? id = (Int64?)cmd.ExecuteScalar();
        if (id.HasValue)
        {
            // The id is written onto the caller's task object, so that object now matches its
            // stored row.
            serverBackupTask.TaskId = (Int32)id.Value;
            return;
        }
        throw new SQLiteException("The inserted backup task got no id.");
    }

    public static void BuildSelectByServerCommand(SQLiteCommand cmd)
    {
        TableAttributeData attrData = TableData[BackupTaskColumn.Server];
        SelectCommandBuilder builder = new SelectCommandBuilder(TableName);
        // Single equality condition on the server column; SelectByServer later fills its parameter
        // with the server name.
        builder.AddWhereCondition(new WhereConditionBuilder("=" ,
            new WhereConditionComponent[] { new WhereConditionComponent(attrData.Name, attrData.DatabaseType) }));
        builder.BuildCommand(cmd);
    }

    public static SQLiteDataReader SelectByServer(SQLiteCommand cmd, string name)
    {
        CommandBuilder.GetParameter(cmd, TableData[BackupTaskColumn.Server].Name).Value = name;
        // The reader is returned open; the caller owns it and turns each row into a task with
        // ReadBackupTask.
        return cmd.ExecuteReader();
    }

    public static void BuildUpdateCommand(SQLiteCommand cmd)
    {
        UpdateCommandBuilder builder = new UpdateCommandBuilder(TableName);
        // Sets the same columns as the insert, so TaskId is never changed by an update.
        foreach (BackupTaskColumn field in TableData.Keys)
        {
            if (field == BackupTaskColumn.TaskId)
            {
                continue;
            }
            TableAttributeData attrData = TableData[field];
            builder.AddParameter(attrData.Name, attrData.DatabaseType);
        }

        TableAttributeData serverName = TableData[BackupTaskColumn.Server];
        // Rows are matched on server name, so every row for that server is updated.
        builder.AddWhereCondition(new WhereConditionBuilder("=", 
            new WhereConditionComponent[] { new WhereConditionComponent(serverName.Name, serverName.DatabaseType) }));
        builder.BuildCommand(cmd);
    }

    public static int UpdateTask(SQLiteCommand cmd, ServerBackupTask serverBackupTask)
    {
        BindTask(cmd, serverBackupTask);
        TableAttributeData attrData = TableData[BackupTaskColumn.Server];
        // Sets the server parameter by name again after BindTask, so the condition matches the
        // task's own server.
        CommandBuilder.GetParameter(cmd, attrData.Name).Value = serverBackupTask.Server;
        // Returns the count of changed rows: 0 when no row has this server, and more than 1 if
        // several rows share it.
        return cmd.ExecuteNonQuery();
    }

    public static ServerBackupTask ReadBackupTask(SQLiteDataReader dataReader)
    {
        // Each value is fetched by column name, so the reader must expose every column named in
        // TableData.
        Int64 taskId = CommonDBHelpers.ConvertDBValue<Int64>(dataReader[TableData[BackupTaskColumn.TaskId].Name]);
        Int64 scheduleId = CommonDBHelpers.ConvertDBValue<Int64>(dataReader[TableData[BackupTaskColumn.ScheduleId].Name]);
        bool usePasswordAuth = CommonDBHelpers.ConvertDBValue<bool>(dataReader[TableData[BackupTaskColumn.AuthenticationType].Name]); 
        string serverName = CommonDBHelpers.ConvertDBValue<string>(dataReader[TableData[BackupTaskColumn.Server].Name]);
        string username = CommonDBHelpers.ConvertDBValue<string>(dataReader[TableData[BackupTaskColumn.Username].Name]);
        string password = CommonDBHelpers.ConvertDBValue<string>(dataReader[TableData[BackupTaskColumn.Password].Name]); 
        CymeVelVisualRemotePath remotePath = CymeVelVisualRemotePath.Wrap(CommonDBHelpers.ConvertDBValue<string>(dataReader[TableData[BackupTaskColumn.TargetRemotePath].Name]));
        // Read as Int64 and cast to UInt32; MaxBackupsOnServer below is read the same way.
        UInt32 maxIncrementalBackupsAmount = (UInt32)CommonDBHelpers.ConvertDBValue<Int64>(dataReader[TableData[BackupTaskColumn.MaxIncrementalBackupsAmount].Name]);
        // Compression and encryption are read by parsing the stored value's text as a long, so a
        // stored 1 becomes the text "1" and then 1L before LongToBool; text that is not an integer
        // makes long.Parse throw.
        Boolean compression = ConversionHelper.LongToBool(long.Parse(dataReader[TableData[BackupTaskColumn.Compression].Name].ToString()));
        Boolean encryption = ConversionHelper.LongToBool(long.Parse(dataReader[TableData[BackupTaskColumn.Encryption].Name].ToString()));
        Boolean addDbs = CommonDBHelpers.ConvertDBValue<bool>(dataReader[TableData[BackupTaskColumn.AddDBs].Name]);
        Int64 updateScheduleId = CommonDBHelpers.ConvertDBValue<Int64>(dataReader[TableData[BackupTaskColumn.UpdateScheduleId].Name]);
        Int64 updateFilterId = CommonDBHelpers.ConvertDBValue<Int64>(dataReader[TableData[BackupTaskColumn.UpdateFilterId].Name]);
        UInt32 maxBackupsOnServer = (UInt32)CommonDBHelpers.ConvertDBValue<Int64>(dataReader[TableData[BackupTaskColumn.MaxBackupsOnServer].Name]);
        // A database null becomes a null credentials id; any other value is unboxed straight to
        // Int64 rather than going through ConvertDBValue.
        Int64? credentialsId = dataReader[TableData[BackupTaskColumn.CredentialsId].Name] != DBNull.Value ? (Int64?)(Int64)dataReader[TableData[BackupTaskColumn.CredentialsId].Name]: null;
        // Starts from WindowsIntegrated and switches to Password only when the stored flag is
        // true, the reverse of the mapping in BindTask.
        CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces.AuthenticationType authenticationType = CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces.AuthenticationType.WindowsIntegrated;
        if (usePasswordAuth)
        {
            authenticationType = CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces.AuthenticationType.Password;
        }


        return new ServerBackupTask(taskId, serverName, authenticationType, username, password, scheduleId, remotePath, maxIncrementalBackupsAmount,  compression, encryption, addDbs,
                                                       updateScheduleId, updateFilterId, maxBackupsOnServer, credentialsId);
    }

    public static void BuildSelectAllCommand(SQLiteCommand cmd)
    {
        // No where condition is added, so the command returns every row of the table.
        SelectCommandBuilder builder = new SelectCommandBuilder(TableName);
        builder.BuildCommand(cmd);
    }

    /// <summary>
    /// Runs any command prepared by a Build method; the caller owns and disposes the returned
    /// reader.
    /// </summary>
    public static SQLiteDataReader ExecuteReader(SQLiteCommand cmd)
    {
        return cmd.ExecuteReader();
    }    

    internal static void BuildDeleteCommand(SQLiteCommand cmd)
    {
        TableAttributeData attrData = TableData[BackupTaskColumn.Server];
        DeleteCommandBuilder builder = new DeleteCommandBuilder(TableName);
        // Same server equality condition as the select and update commands, so every row for that
        // server is deleted.
        builder.AddWhereCondition(new WhereConditionBuilder("=",
            new WhereConditionComponent[] { new WhereConditionComponent(attrData.Name, attrData.DatabaseType) }));
        builder.BuildCommand(cmd);
    }

    internal static Int32 DeleteByServer(SQLiteCommand cmd, string serverName)
    {
        TableAttributeData attrData = TableData[BackupTaskColumn.Server];
        CommandBuilder.GetParameter(cmd, attrData.Name).Value = serverName;
        // Returns the number of deleted rows, which is 0 when no task exists for that server.
        return cmd.ExecuteNonQuery();
    }
}
