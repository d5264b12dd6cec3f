/*
 * Loads every row of one schedule table into a collection and deletes single rows by id, for a
 * schedule type T. Both operations pass a callback to the base helper, which supplies the SQLite
 * connection. Table and column names come from static members of BaseScheduleDBHelper<T>, and the
 * injected helper instance turns each row into an object.
 */
using System.Data;
using System.Data.SQLite;
using DatabaseCommonTools;
using DatabaseCommonTools.CommandBuilders;
using CymeVelCoreStructure.DataElements;

namespace CymeVel.DatabaseCommon.Schedule
{
    /// <summary>
    /// Reads and removes schedules of one kind in the local database.
    /// </summary>
    public class ScheduleActionPerformer<T> : SQLiteActionPerformerHelper where T : ScheduleData
    {
        /// <summary>
        /// Converts the reader's current row into a T; used for every row read.
        /// </summary>
        private readonly BaseScheduleDBHelper<T> _scheduleHelper;

        public ScheduleActionPerformer(ISQLiteConnectionProvider connectionProvider, BaseScheduleDBHelper<T> scheduleHelper)
            : base(connectionProvider)
        {
            _scheduleHelper = scheduleHelper;
        }

        /// <summary>
        /// Gets all schedules stored in the database.
        /// </summary>
        public ProfiledItemsCollection<T> GetAllSchedules()
        {
            return PerformSimpleDatabaseAction(connection =>
            {
                ProfiledItemsCollection<T> schedules = new ProfiledItemsCollection<T>();
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    // No where condition is added, so every row is selected; an empty table yields
                    // an empty collection.
                    new SelectCommandBuilder(BaseScheduleDBHelper<T>.TableName).BuildCommand(command);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Called once per successful reader.Read, so items keep the reader's
                            // row order.
                            schedules.Add(_scheduleHelper.Read(reader));
                        }
                    }
                }
                return schedules;
            });
        }

        /// <summary>
        /// Removes the schedule with the given identifier.
        /// </summary>
        public void RemoveSchedule(long profileId)
        {
            PerfromSimpleVoidDatabaseAction(connection =>
            {
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    DeleteCommandBuilder builder = new DeleteCommandBuilder(BaseScheduleDBHelper<T>.TableName);
                    // The single where component targets the id column, typed Int64 to match
                    // profileId.
                    builder.AddWhereCondition(new WhereConditionBuilder("AND", new[] { new WhereConditionComponent(BaseScheduleDBHelper<T>.IdColumn, DbType.Int64) }));
                    builder.BuildCommand(command);
                    CommandBuilder.GetParameter(command, BaseScheduleDBHelper<T>.IdColumn).Value = profileId;
                    // The affected-row count is not checked, so an id with no matching row passes
                    // silently.
                    command.ExecuteNonQuery();
                }
            });
        }
    }
}
