using System.Data.SQLite;
using DatabaseCommonTools;

namespace CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement
{
    /// <summary>
    /// The profile's synchronization database in SQLite: schedules and filters, created with a default of each; also its handles manager.
    /// </summary>
    public class SynchronizationDatabase : ISynchronizationDatabase, CymeVelCoreStructure.HighLevelLogic.SynchronizationDatabaseWrapper.ISynchronizationDatabaseHandlesManager
    {
        private const string CreationScript =
            "CREATE TABLE schedules (ID INTEGER PRIMARY KEY, NAME TEXT NOT NULL);"
            + "CREATE TABLE filters (ID INTEGER PRIMARY KEY, PATTERN TEXT NOT NULL);"
            + "INSERT INTO schedules VALUES (0, 'Default');"
            + "INSERT INTO filters VALUES (0, '*');";

        private readonly SQLiteConnectionProvider _connectionProvider;

        /// <summary>
        /// Opens the database at the path, or creates it.
        /// </summary>
        public SynchronizationDatabase(string pathToDatabase)
        {
            new LocalDatabaseCreationHandle(pathToDatabase, CreationScript);
            _connectionProvider = new SQLiteConnectionProvider(pathToDatabase);
        }

        /// <summary>
        /// Returns the name of the schedule, or null; 0 and negative identifiers (no schedule chosen) name the default schedule.
        /// </summary>
        public string GetScheduleName(long scheduleId)
        {
            return (string)Select("SELECT NAME FROM schedules WHERE ID = max(@id, 0);", scheduleId);
        }

        public IFileFilter GetDefaultFilter()
        {
            return new WildcardFileFilter(0, (string)Select("SELECT PATTERN FROM filters WHERE ID = @id;", 0));
        }

        private object Select(string query, long id)
        {
            using (SQLiteConnection connection = _connectionProvider.CreateConnection())
            using (SQLiteCommand command = connection.CreateCommand())
            {
                command.CommandText = query;
                command.Parameters.AddWithValue("@id", id);
                return command.ExecuteScalar();
            }
        }
    }
}
