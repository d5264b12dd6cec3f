/*
 * Maps DatabaseBackupTask objects to and from rows of the local SQLite databasebackup table. Every
 * column's name and DbType come from the s_attributes table. The command builders, the parameter
 * setters and the readers all look columns up there by enum key, so each name is defined in one
 * place. Each operation is a Prepare/Perform pair: Prepare builds the SQL text and declares
 * parameters on a SQLiteCommand, and Perform, called later on that same command, binds values and
 * executes it, so one prepared command can be reused for many tasks. Readers returned by the
 * select methods are turned into tasks with ReadSingleBackupTask or ReadBackupTaskBasic.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using DatabaseCommonTools;
using DatabaseCommonTools.CommandBuilders;
using CymeVel.DatabaseCommon;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;

namespace WelvoDor.DBHelpers
{
    public static class DatabaseBackupDBH
    {
        /// <summary>
        /// Table name
        /// </summary>
        public static string TableName = @"databasebackup";

        /// <summary>
        /// Table columns
        /// </summary>
        public enum DatabaseBackupAttribute
        {
            /// <summary>
            /// Each member is looked up in s_attributes to get its column name and DbType. A member
            /// with no entry there makes every lookup of it throw KeyNotFoundException before any
            /// SQL runs.
            /// </summary>
            ID,
            ScheduleID,
            Server,
            UserLoginAuthorization,
            Login,
            Password,
            DatabaseName,
            TargetPathOnCymeVel,
            TemporaryLocalPath,
            ForceFullBackup,
            LastBackupTime,
            IncrementalBackupsAmountSinceLastFull,
            MaxIncrementalBackupsAmount,
            BackupInfoIdOnServer,
            Compression,
            LastBackupStartTime,
            Encryption,
            CredentialsId,
            /// <summary>
            /// Stored as text and converted to a decimal when a row is read by
            /// ReadSingleBackupTask.
            /// </summary>
            LastCheckpointLSN
        }

        /// <summary>
        /// Table construction
        /// </summary>
        private static readonly IDictionary<DatabaseBackupAttribute, TableAttributeData> s_attributes = new Dictionary<DatabaseBackupAttribute, TableAttributeData>
        {
            {DatabaseBackupAttribute.ID, new TableAttributeData(@"id", DbType.Int64)},
            {DatabaseBackupAttribute.ScheduleID, new TableAttributeData(@"scheduleid", DbType.Int64)},
            {DatabaseBackupAttribute.Server, new TableAttributeData(@"server", DbType.String)},
            {DatabaseBackupAttribute.UserLoginAuthorization, new TableAttributeData(@"userloginauthorization", DbType.Boolean)},
            {DatabaseBackupAttribute.Login, new TableAttributeData(@"login", DbType.String)},
            {DatabaseBackupAttribute.Password, new TableAttributeData(@"password", DbType.String)},
            {DatabaseBackupAttribute.DatabaseName, new TableAttributeData(@"databasename", DbType.String)},
            {DatabaseBackupAttribute.TargetPathOnCymeVel, new TableAttributeData(@"targetpathonCymevel", DbType.String)},
            {DatabaseBackupAttribute.TemporaryLocalPath, new TableAttributeData(@"temporarylocalpath", DbType.String)},
            {DatabaseBackupAttribute.ForceFullBackup, new TableAttributeData(@"forcefullbackup", DbType.Boolean)},
            {DatabaseBackupAttribute.LastBackupTime, new TableAttributeData(@"lastbackuptime", DbType.DateTime)},
            {DatabaseBackupAttribute.IncrementalBackupsAmountSinceLastFull, new TableAttributeData(@"incrementalbackupsamountsincelastfull", DbType.Int32)},
            {DatabaseBackupAttribute.MaxIncrementalBackupsAmount, new TableAttributeData(@"maxincrementalbackupsamount", DbType.Int32)},
            {DatabaseBackupAttribute.BackupInfoIdOnServer, new TableAttributeData(@"idonserver", DbType.Int64)},
            {DatabaseBackupAttribute.Compression, new TableAttributeData(@"compression", DbType.Int64)},
            {DatabaseBackupAttribute.LastBackupStartTime, new TableAttributeData(@"lastbackupstarttime", DbType.DateTime)},
            {DatabaseBackupAttribute.Encryption, new TableAttributeData(@"encryption", DbType.Int64)},
            {DatabaseBackupAttribute.CredentialsId, new TableAttributeData(@"credentialsid", DbType.Int64)},
            {DatabaseBackupAttribute.LastCheckpointLSN, new TableAttributeData(@"lastcheckpointlsn", DbType.String)}
        };

        /// <summary>
        /// Set parameter in specific table column by attribute
        /// </summary>
        private static void SetDatabaseBackupParameterValue(SQLiteCommand command, DatabaseBackupAttribute databaseBackupAttribute, object parameterValue)
        {
            // GetParameter finds the parameter by column name, so this works only on a command
            // whose Prepare method declared that column. Calling it on an unprepared command finds
            // nothing to set.
            CommandBuilder.GetParameter(command, s_attributes[databaseBackupAttribute].Name).Value = parameterValue;
        }

        /// <summary>
        /// Set parameter in specific table column by attribute from database backup task
        /// </summary>
        private static void SetDatabaseBackupParameterValue(SQLiteCommand command, DatabaseBackupTask databaseBackupTask)
        {
            // Binds every non-id column, so it serves both the insert and the full update, which
            // declare the same non-id set. PerformUpdateCommand binds id separately after this
            // call.
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.DatabaseName, databaseBackupTask.DatabaseName);
            // Login and password are always written as null here, whatever values the task holds.
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.Login, null);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.Password, null);

            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.ScheduleID, databaseBackupTask.ScheduleId);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.Server, databaseBackupTask.Server);
            // The remote path is stored as its FullPath text, and the readers rebuild it with
            // CymeVelVisualRemotePath.Wrap.
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.TargetPathOnCymeVel, databaseBackupTask.TargetRemotePath.FullPath);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.TemporaryLocalPath, databaseBackupTask.TemporaryLocalPath);
            // Only a boolean is stored: User becomes true and any other type becomes false. The
            // readers turn true into User and false into None, so no other authentication type is
            // restored from a saved row.
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.UserLoginAuthorization, databaseBackupTask.AuthenticationType == AuthenticationType.User);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.LastBackupTime, databaseBackupTask.LastBackupTime);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.ForceFullBackup, databaseBackupTask.ForceFullBackup);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.IncrementalBackupsAmountSinceLastFull, databaseBackupTask.IncrementalBackupsAmountSinceLastFull);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.MaxIncrementalBackupsAmount, databaseBackupTask.MaxIncrementalBackupsAmount);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.BackupInfoIdOnServer, databaseBackupTask.BackupInfoIdOnServer);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.Compression, databaseBackupTask.Compression);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.LastBackupStartTime, databaseBackupTask.LastBackupStartTime);
            // The Encrypted flag goes into the column declared as DbType.Int64. The readers parse
            // it back with long.Parse and LongToBool.
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.Encryption, databaseBackupTask.Encrypted);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.CredentialsId, databaseBackupTask.CredentialsId);
            SetDatabaseBackupParameterValue(command, DatabaseBackupAttribute.LastCheckpointLSN, databaseBackupTask.LastCheckpointLSN);

        }

        /// <summary>
        /// Extract Database Backup from the reader
        /// </summary>
        public static DatabaseBackupTask ReadSingleBackupTask(SQLiteDataReader reader)
        {
            // Every value is read by its mapped column name, so the reader's result set must
            // include each column used in this method, or the indexer fails for the missing one.
            long id = CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.ID].Name]);
            long scheduleId = CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.ScheduleID].Name]);
            bool userLoginEnabled = CommonDBHelpers.ConvertDBValue<bool>(reader[s_attributes[DatabaseBackupAttribute.UserLoginAuthorization].Name]);
            string server = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.Server].Name]);
            string login = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.Login].Name]);
            string password = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.Password].Name]);
            string databaseName = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.DatabaseName].Name]);
            string temporaryLocalPath = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.TemporaryLocalPath].Name]);
            CymeVelVisualRemotePath targetRemotePath =
                CymeVelVisualRemotePath.Wrap(
                    CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.TargetPathOnCymeVel].Name]));
            bool forceFullBackup = CommonDBHelpers.ConvertDBValue<bool>(reader[s_attributes[DatabaseBackupAttribute.ForceFullBackup].Name]);
            DateTime? lastBackupTime = CommonDBHelpers.ConvertDBValue<DateTime?>(reader[s_attributes[DatabaseBackupAttribute.LastBackupTime].Name]);
            DateTime? lastBackupStartTime = CommonDBHelpers.ConvertDBValue<DateTime?>(reader[s_attributes[DatabaseBackupAttribute.LastBackupStartTime].Name]);
            // Both counters are read as long and narrowed to uint by a cast. In an unchecked
            // context a stored -1 would come back as 4294967295.
            uint maxIncrementalBackupsAmount = (uint)CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.MaxIncrementalBackupsAmount].Name]);
            uint incrementalBackupsAmountSinceLastFull = (uint)CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.IncrementalBackupsAmountSinceLastFull].Name]);
            long backupInfoIdOnServer = CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.BackupInfoIdOnServer].Name]);
            // Convert.ToDecimal returns a plain decimal, so this nullable is never null here: a
            // null string converts to 0. The text is parsed using the current culture's number
            // format.
            decimal? lastCheckpointLSN  =  Convert.ToDecimal(CommonDBHelpers.ConvertDBValue<string>((reader[s_attributes[DatabaseBackupAttribute.LastCheckpointLSN].Name])));
            // The raw value is turned into text and parsed as long, which accepts either an
            // integer or a numeric string in the column. A NULL gives DBNull's empty string, which
            // long.Parse rejects with a FormatException.
            bool compression = ConversionHelper.LongToBool(long.Parse(reader[s_attributes[DatabaseBackupAttribute.Compression].Name].ToString()));
            bool encryption = ConversionHelper.LongToBool(long.Parse(reader[s_attributes[DatabaseBackupAttribute.Encryption].Name].ToString()));
            AuthenticationType authenticationType = AuthenticationType.None;

            // The table keeps only the user-login boolean, so the type is rebuilt as either User
            // or None.
            if (userLoginEnabled)
            {
                authenticationType = AuthenticationType.User;
            }

            // Read raw, so DBNull can be told apart and mapped to a null id. A non-null value must
            // be boxed as Int64, or the unboxing cast below throws InvalidCastException.
            object credentialsIdTemp = reader[s_attributes[DatabaseBackupAttribute.CredentialsId].Name];
            long? credentialsId = null;

            if (credentialsIdTemp != DBNull.Value)
            {
                credentialsId = (long)credentialsIdTemp;
            }

            // Argument order matters here: lastBackupStartTime comes before lastBackupTime, and
            // the checkpoint LSN is passed last.
            DatabaseBackupTask databaseBackupTask = new DatabaseBackupTask(id, server, databaseName, authenticationType, login,
                password, scheduleId, targetRemotePath, temporaryLocalPath, lastBackupStartTime, lastBackupTime,
                forceFullBackup, maxIncrementalBackupsAmount, backupInfoIdOnServer, compression, encryption, credentialsId, lastCheckpointLSN);

            // The constructor takes no since-last-full counter, so it is assigned after
            // construction.
            databaseBackupTask.IncrementalBackupsAmountSinceLastFull = incrementalBackupsAmountSinceLastFull;

            return databaseBackupTask;
        }

        /// <summary>
        /// Extract Database Backup from the reader
        /// </summary>
        internal static DatabaseBackupTask ReadBackupTaskBasic(SQLiteDataReader reader)
        {
            // Maps the shared columns the same way as ReadSingleBackupTask. The encryption,
            // credentials and checkpoint columns are never indexed here, so the reader need not
            // contain them.
            long id = CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.ID].Name]);
            long scheduleId = CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.ScheduleID].Name]);
            bool userLoginEnabled = CommonDBHelpers.ConvertDBValue<bool>(reader[s_attributes[DatabaseBackupAttribute.UserLoginAuthorization].Name]);
            string server = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.Server].Name]);
            string login = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.Login].Name]);
            string password = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.Password].Name]);
            string databaseName = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.DatabaseName].Name]);
            string temporaryLocalPath = CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.TemporaryLocalPath].Name]);
            CymeVelVisualRemotePath targetRemotePath =
                CymeVelVisualRemotePath.Wrap(
                    CommonDBHelpers.ConvertDBValue<string>(reader[s_attributes[DatabaseBackupAttribute.TargetPathOnCymeVel].Name]));
            bool forceFullBackup = CommonDBHelpers.ConvertDBValue<bool>(reader[s_attributes[DatabaseBackupAttribute.ForceFullBackup].Name]);
            DateTime? lastBackupTime = CommonDBHelpers.ConvertDBValue<DateTime?>(reader[s_attributes[DatabaseBackupAttribute.LastBackupTime].Name]);
            DateTime? lastBackupStartTime = CommonDBHelpers.ConvertDBValue<DateTime?>(reader[s_attributes[DatabaseBackupAttribute.LastBackupStartTime].Name]);
            uint maxIncrementalBackupsAmount = (uint)CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.MaxIncrementalBackupsAmount].Name]);
            uint incrementalBackupsAmountSinceLastFull = (uint)CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.IncrementalBackupsAmountSinceLastFull].Name]);
            long backupInfoIdOnServer = CommonDBHelpers.ConvertDBValue<long>(reader[s_attributes[DatabaseBackupAttribute.BackupInfoIdOnServer].Name]);
            // Compression is parsed from text the same way as in ReadSingleBackupTask, with the
            // same FormatException on NULL.
            bool compression = ConversionHelper.LongToBool(long.Parse(reader[s_attributes[DatabaseBackupAttribute.Compression].Name].ToString()));
            AuthenticationType authenticationType = AuthenticationType.None;

            if (userLoginEnabled)
            {
                authenticationType = AuthenticationType.User;
            }

            // The fields that are not read get fixed values: encryption false, no credentials id,
            // and checkpoint 0.
            DatabaseBackupTask databaseBackupTask = new DatabaseBackupTask(id, server, databaseName, authenticationType, login,
                password, scheduleId, targetRemotePath, temporaryLocalPath, lastBackupStartTime, lastBackupTime,
                forceFullBackup, maxIncrementalBackupsAmount, backupInfoIdOnServer, compression, false, null, 0m);

            databaseBackupTask.IncrementalBackupsAmountSinceLastFull = incrementalBackupsAmountSinceLastFull;

            return databaseBackupTask;
        }

        #region INSERT

        /// <summary>
        /// Prepare insert command, that will get a maximum of appropriate compatibility
        /// </summary>
        public static void PrepareInsertCommand(SQLiteCommand command)
        {
            // The id column is left out of the insert. PerformInsertCommand picks up the new row's
            // id from the command's scalar result.
            InsertCommandBuilder commandBuilder = new InsertCommandBuilder(TableName);

            foreach (DatabaseBackupAttribute key in s_attributes.Keys)
            {
                if (key == DatabaseBackupAttribute.ID)
                {
                    continue;
                }

                TableAttributeData attributeData = s_attributes[key];
                commandBuilder.AddParameter(attributeData.Name, attributeData.DatabaseType);
            }

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Perform insert command, that will get a maximum of appropriate compatibility
        /// </summary>
        public static void PerformInsertCommand(SQLiteCommand command, DatabaseBackupTask task)
        {
            // Must run on a command already passed through PrepareInsertCommand, since values are
            // bound to the parameter names it declared.
            SetDatabaseBackupParameterValue(command, task);

            // A null scalar is treated as a failed save and raises SQLiteException. A scalar that
            // is not a long makes this cast throw InvalidCastException instead.
            long? insertedId = (long?)command.ExecuteScalar();

            if (insertedId != null)
            {
                // The returned id is narrowed to int before being stored on the task.
                task.SetBackupTaskId((int)insertedId.Value);
            }
            else
            {
                throw new SQLiteException("Error occurred while saving DatabaseBackupTask");
            }
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// Prepare update command, that will get a maximum of appropriate compatibility
        /// </summary>
        public static void PrepareUpdateCommand(SQLiteCommand command)
        {
            // Declares the same non-id columns as the insert, plus a WHERE on id, so a single task
            // row is rewritten in full.
            UpdateCommandBuilder commandBuilder = new UpdateCommandBuilder(TableName);

            foreach (DatabaseBackupAttribute key in s_attributes.Keys)
            {
                if (key == DatabaseBackupAttribute.ID)
                {
                    continue;
                }

                TableAttributeData attributeData = s_attributes[key];
                commandBuilder.AddParameter(attributeData.Name, attributeData.DatabaseType);
            }

            TableAttributeData idData = s_attributes[DatabaseBackupAttribute.ID];

            // The id condition uses the column name as its parameter name, which is how
            // PerformUpdateCommand finds it.
            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(idData.Name, idData.DatabaseType) }));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Perform update command, that will get a maximum of appropriate compatibility
        /// </summary>
        public static int PerformUpdateCommand(SQLiteCommand command, DatabaseBackupTask task)
        {
            // Returns the affected row count, which is 0 when no row has the task's id.
            SetDatabaseBackupParameterValue(command, task);
            TableAttributeData idData = s_attributes[DatabaseBackupAttribute.ID];
            CommandBuilder.GetParameter(command, idData.Name).Value = task.BackupTaskId;

            return command.ExecuteNonQuery();

        }

        /// <summary>
        /// Prepare the command that sets the compression flag of a task
        /// </summary>
        internal static void PrepareUpdateCompressionCommand(SQLiteCommand command)
        {
            // Rows are matched by databasename and server together, so every task for that
            // database on that server gets the new flag, not one task by id.
            const string statmentText = @"
               UPDATE 
                   databasebackup
               SET
                   compression = @compression
               WHERE
                   databasename = @databasename
                   AND server = @server
               ;";

            command.CommandText = statmentText;

            command.Parameters.Add(@"@compression", DbType.Boolean);
            command.Parameters.Add(@"@targetremotepath", DbType.String);
            command.Parameters.Add(@"@databasename", DbType.String);
            command.Parameters.Add(@"@server", DbType.String);
        }

        /// <summary>
        /// Perform the command that sets the compression flag of a task
        /// </summary>
        internal static int PerformUpdateCompressionCommand(SQLiteCommand command, CymeVelVisualRemotePath targetRemotePath, string databaseName,
            string server, bool compression)
        {
            // Values are bound to the names declared in PrepareUpdateCompressionCommand; the flag
            // is bound as a long produced by BoolToLong.
            command.Parameters[@"@compression"].Value = ConversionHelper.BoolToLong(compression);
            command.Parameters[@"@targetremotepath"].Value = targetRemotePath.FullPath;
            command.Parameters[@"@databasename"].Value = databaseName;
            command.Parameters[@"@server"].Value = server;

            return command.ExecuteNonQuery();
        }

        #endregion

        /// <summary>
        /// Update info about backup that is used for incremental backup, should be run after backup is successfully finished
        /// </summary>
        internal static void PrepareUpdateStatusCommand(SQLiteCommand command)
        {
            // Declares only the fields that change after a finished backup: last backup time, the
            // force-full flag, the since-last-full counter and the checkpoint LSN. Server, paths,
            // schedule and other settings are left untouched, and the row is matched by id.
            UpdateCommandBuilder commandBuilder = new UpdateCommandBuilder(TableName);
            TableAttributeData lastBackupTimeData = s_attributes[DatabaseBackupAttribute.LastBackupTime];
            TableAttributeData forceFullBackupData = s_attributes[DatabaseBackupAttribute.ForceFullBackup];
            TableAttributeData incrementalBackupsAmountSinceLastFullData = s_attributes[DatabaseBackupAttribute.IncrementalBackupsAmountSinceLastFull];
            TableAttributeData idData = s_attributes[DatabaseBackupAttribute.ID];
            TableAttributeData lastCheckpointLSN = s_attributes[DatabaseBackupAttribute.LastCheckpointLSN];
            commandBuilder.AddParameter(lastBackupTimeData.Name, lastBackupTimeData.DatabaseType);
            commandBuilder.AddParameter(forceFullBackupData.Name, forceFullBackupData.DatabaseType);
            commandBuilder.AddParameter(incrementalBackupsAmountSinceLastFullData.Name, incrementalBackupsAmountSinceLastFullData.DatabaseType);
            commandBuilder.AddParameter(lastCheckpointLSN.Name, lastCheckpointLSN.DatabaseType);

            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(idData.Name, idData.DatabaseType) }));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Update info about backup that is used for incremental backup, should be run after backup is successfully finished
        /// </summary>
        internal static int PerformUpdateStatusCommand(SQLiteCommand command, DatabaseBackupTask task)
        {
            // Run only on a command prepared by PrepareUpdateStatusCommand, because each of these
            // column names must exist as a declared parameter.
            TableAttributeData lastBackupTimeData = s_attributes[DatabaseBackupAttribute.LastBackupTime];
            TableAttributeData forceFullBackupData = s_attributes[DatabaseBackupAttribute.ForceFullBackup];
            TableAttributeData incrementalBackupsAmountSinceLastFullData = s_attributes[DatabaseBackupAttribute.IncrementalBackupsAmountSinceLastFull];
            TableAttributeData idData = s_attributes[DatabaseBackupAttribute.ID];
            TableAttributeData lastCheckpointLSN = s_attributes[DatabaseBackupAttribute.LastCheckpointLSN];

            CommandBuilder.GetParameter(command, lastBackupTimeData.Name).Value = task.LastBackupTime;
            CommandBuilder.GetParameter(command, forceFullBackupData.Name).Value = task.ForceFullBackup;
            CommandBuilder.GetParameter(command, incrementalBackupsAmountSinceLastFullData.Name).Value = task.IncrementalBackupsAmountSinceLastFull;
            // Id is bound only as the WHERE value; it is not among the updated columns.
            CommandBuilder.GetParameter(command, idData.Name).Value = task.BackupTaskId;
            CommandBuilder.GetParameter(command, lastCheckpointLSN.Name).Value = task.LastCheckpointLSN;

            return command.ExecuteNonQuery();
        }

        #region UPDATE SCHEDULE ID

        /// <summary>
        /// update all backup tasks with old schedule id to new
        /// </summary>
        internal static void PrepareUpdateScheduleIDForScheduleCommand(SQLiteCommand command)
        {
            // The schedule id column appears twice: as the SET value under its default parameter
            // name, and in the WHERE clause under the explicit name @OldScheduleId, so the two
            // values stay separate.
            UpdateCommandBuilder commandBuilder = new UpdateCommandBuilder(TableName);

            TableAttributeData scheduleIdData = s_attributes[DatabaseBackupAttribute.ScheduleID];

            commandBuilder.AddParameter(scheduleIdData.Name, scheduleIdData.DatabaseType);

            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(scheduleIdData.Name, scheduleIdData.DatabaseType, WhereConditionComponent.ComparsionType.Equal, "@OldScheduleId") }));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// update all backup tasks with old schedule id to new
        /// </summary>
        internal static int PerformUpdateScheduleIDCommand(SQLiteCommand command, long scheduleIDOld, long scheduleID)
        {
            TableAttributeData scheduleIdData = s_attributes[DatabaseBackupAttribute.ScheduleID];
            CommandBuilder.GetParameter(command, scheduleIdData.Name).Value = scheduleID;
            // This overload selects the WHERE parameter by its explicit name. With scheduleIDOld 5
            // and scheduleID 9, every row with schedule id 5 moves to 9, and the count of such
            // rows is returned.
            CommandBuilder.GetParameter(command, scheduleIdData.Name, "@OldScheduleId").Value = scheduleIDOld;

            return command.ExecuteNonQuery();
        }

        #endregion

        #region SELECT ALL

        /// <summary>
        /// Prepare sqlite select command for all records
        /// </summary>
        public static void PrepareSelectAllCommand(SQLiteCommand command)
        {
            SelectCommandBuilder commandBuilder = new SelectCommandBuilder(TableName);

            // The only condition is idonserver IS NOT NULL, so rows that have no server-side id
            // are left out.
            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { BuildWhereConditionWithoutParameters() }));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Perform sqlite select command for all records
        /// </summary>
        public static SQLiteDataReader PerformSelectAllCommand(SQLiteCommand command)
        {
            // The caller owns the returned reader and should dispose it. Each row can be turned
            // into a task with ReadSingleBackupTask or ReadBackupTaskBasic.
            return command.ExecuteReader();
        }

        #endregion

        #region SELECT BY SERVER AND DB NAME

        /// <summary>
        /// Prepare sqlite select command by server name
        /// </summary>
        public static void PrepareSelectByServerNameCommand(SQLiteCommand command)
        {
            SelectCommandBuilder commandBuilder = new SelectCommandBuilder(TableName);

            TableAttributeData serverData = s_attributes[DatabaseBackupAttribute.Server];

            // Combines the server equality with the same IS NOT NULL filter used by the select-all
            // command, joined by AND.
            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(serverData.Name, serverData.DatabaseType), BuildWhereConditionWithoutParameters()}));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Prepare sqlite select command by server name and database name
        /// </summary>
        public static void PrepareSelectByServerNameAndDBNameCommand(SQLiteCommand command)
        {
            SelectCommandBuilder commandBuilder = new SelectCommandBuilder(TableName);

            TableAttributeData serverData = s_attributes[DatabaseBackupAttribute.Server];
            TableAttributeData dbNameData = s_attributes[DatabaseBackupAttribute.DatabaseName];

            // This query has no idonserver filter, unlike the server-only query, so rows without a
            // server id are returned too.
            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(serverData.Name, serverData.DatabaseType), new WhereConditionComponent(dbNameData.Name, dbNameData.DatabaseType) }));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Prepare sqlite select command by idOnServer
        /// </summary>
        public static void PrepareSelectByIdOnServerCommand(SQLiteCommand command)
        {
            SelectCommandBuilder commandBuilder = new SelectCommandBuilder(TableName);

            TableAttributeData idData = s_attributes[DatabaseBackupAttribute.BackupInfoIdOnServer];

            // SQL equality never matches NULL, so rows without a server id are already excluded
            // without an extra condition.
            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(idData.Name, idData.DatabaseType) }));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Builds the condition from plain SQL text with no parameter, so the Perform methods bind
        /// nothing for it.
        /// </summary>
        private static WhereConditionComponent BuildWhereConditionWithoutParameters()
        {
            TableAttributeData idData = s_attributes[DatabaseBackupAttribute.BackupInfoIdOnServer];
            return new WhereConditionComponent(string.Format(@"{0} IS NOT NULL", idData.Name));
        }

        /// <summary>
        /// Perform sqlite select command by server name
        /// </summary>
        public static SQLiteDataReader PerformSelectByServerNameCommand(SQLiteCommand command, string serverName)
        {
            // Only the server value needs binding; the IS NOT NULL part of the prepared condition
            // takes no value.
            CommandBuilder.GetParameter(command, s_attributes[DatabaseBackupAttribute.Server].Name).Value = serverName;

            return command.ExecuteReader();
        }

        /// <summary>
        /// Perform sqlite select command by server name and database name
        /// </summary>
        public static SQLiteDataReader PerformSelectByServerNameAndDBNameCommand(SQLiteCommand command, string serverName, string dbName)
        {
            // Both parameters are found by column name, matching the two conditions declared in
            // PrepareSelectByServerNameAndDBNameCommand.
            CommandBuilder.GetParameter(command, s_attributes[DatabaseBackupAttribute.Server].Name).Value = serverName;
            CommandBuilder.GetParameter(command, s_attributes[DatabaseBackupAttribute.DatabaseName].Name).Value = dbName;

            return command.ExecuteReader();
        }

        /// <summary>
        /// Perform sqlite select command by idOnServer
        /// </summary>
        public static SQLiteDataReader PerformSelectByIdOnServerCommand(SQLiteCommand command, long idOnServer)
        {
            // The reader yields no rows when no task has that server-side id.
            CommandBuilder.GetParameter(command, s_attributes[DatabaseBackupAttribute.BackupInfoIdOnServer].Name).Value = idOnServer;

            return command.ExecuteReader();
        }

        #endregion

        #region SELECT BY ID

        /// <summary>
        /// Prepare sqlite select command by id
        /// </summary>
        public static void PrepareSelectByIdCommand(SQLiteCommand command)
        {
            SelectCommandBuilder commandBuilder = new SelectCommandBuilder(TableName);

            TableAttributeData idData = s_attributes[DatabaseBackupAttribute.ID];

            // Keyed on the local id, unlike the idonserver lookup above.
            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(idData.Name, idData.DatabaseType) }));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Perform sqlite select command by id
        /// </summary>
        public static SQLiteDataReader PerformSelectByIdCommand(SQLiteCommand command, long id)
        {
            // The reader yields no rows when no task has that id.
            CommandBuilder.GetParameter(command, s_attributes[DatabaseBackupAttribute.ID].Name).Value = id;

            return command.ExecuteReader();
        }

        #endregion

        #region DELETE

        /// <summary>
        /// Prepare sqlite delete command by id
        /// </summary>
        internal static void PrepareDeleteByIdCommand(SQLiteCommand command)
        {
            TableAttributeData idData = s_attributes[DatabaseBackupAttribute.ID];

            DeleteCommandBuilder commandBuilder = new DeleteCommandBuilder(TableName);

            // With only the id condition, each execution deletes at most the rows sharing that one
            // id value.
            commandBuilder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(idData.Name, idData.DatabaseType) }));

            commandBuilder.BuildCommand(command);
        }

        /// <summary>
        /// Perform sqlite delete command by id
        /// </summary>
        internal static int PerformDeleteByIdCommand(SQLiteCommand command, long id)
        {
            CommandBuilder.GetParameter(command, s_attributes[DatabaseBackupAttribute.ID].Name).Value = id;

            // Returns the number of rows deleted, which is 0 when no row has that id.
            return command.ExecuteNonQuery();
        }

        #endregion

        #region UPDATE ROOT NODE SCHEDULE ID

        /// <summary>
        /// Prepare update command for update root node schedule ID
        /// </summary>
        public static void PrepareUpdateRootNodesScheduleIDCommand(SQLiteCommand command)
        {
            // A hand-written statement with the same effect as the schedule-id update above, using
            // the fixed parameter names @ScheduleID and @OldScheduleId that the Perform method
            // binds.
            command.CommandText = @"UPDATE " + TableName + @" SET scheduleid = @ScheduleID WHERE scheduleid = @OldScheduleId;";

            command.Parameters.Add(@"@ScheduleID", DbType.Int64);
            command.Parameters.Add(@"@OldScheduleId", DbType.Int64);
        }

        /// <summary>
        /// Perform update command for update root node schedule ID
        /// </summary>
        public static void PerformUpdateRootNodesScheduleIDCommand(SQLiteCommand command, long scheduleIDOld, long scheduleID)
        {
            // With scheduleIDOld 3 and scheduleID 7, every row whose schedule id is 3 is set to 7.
            command.Parameters[@"@ScheduleID"].Value = scheduleID;
            command.Parameters[@"@OldScheduleId"].Value = scheduleIDOld;

            // The affected row count is discarded, so callers cannot tell from this method whether
            // any row changed.
            command.ExecuteNonQuery();
        }

        #endregion

        /// <summary>
        /// Prepare the command that sets the encryption flag of a task
        /// </summary>
        internal static void PrepareUpdateEncryptionCommand(SQLiteCommand command)
        {
            // As with compression, rows are matched by databasename and server, so every task for
            // that pair gets the new encryption flag.
            const string statmentText = @"
                UPDATE
                    databasebackup
                SET
                    encryption = @encryption
                WHERE
                    databasename = @databasename
                    AND server = @server
                ;";

            command.CommandText = statmentText;

            command.Parameters.Add(@"@encryption", DbType.Boolean);
            command.Parameters.Add(@"@targetremotepath", DbType.String);
            command.Parameters.Add(@"@databasename", DbType.String);
            command.Parameters.Add(@"@server", DbType.String);
        }

        /// <summary>
        /// Perform the command that sets the encryption flag of a task
        /// </summary>
        internal static int PerformUpdateEncryptionCommand(SQLiteCommand command, CymeVelVisualRemotePath targetRemotePath, string databaseName,
            string server, bool encryption)
        {
            // The flag is bound as a long produced by BoolToLong, to the parameter names declared
            // in PrepareUpdateEncryptionCommand.
            command.Parameters[@"@encryption"].Value = ConversionHelper.BoolToLong(encryption);
            command.Parameters[@"@targetremotepath"].Value = targetRemotePath.FullPath;
            command.Parameters[@"@databasename"].Value = databaseName;
            command.Parameters[@"@server"].Value = server;

            return command.ExecuteNonQuery();
        }
    }
}
