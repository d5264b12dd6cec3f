using System.Data.SQLite;
using System.IO;
using CymeVel.DatabaseCommon;
using DatabaseCommonTools;

namespace CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement
{
    /// <summary>
    /// Describes a local database file and its lock.
    /// </summary>
    public class LocalDatabaseCreationHandle
    {
        /// <summary>
        /// Describes the database at the path; if the file is missing and a creation script is given,
        /// creates it with the script.
        /// </summary>
        public LocalDatabaseCreationHandle(string pathToDatabase, string creationScript)
        {
            PathToDatabase = pathToDatabase;
            LockableDatabase = new LockableDatabase();
            if (creationScript != null && !File.Exists(pathToDatabase))
            {
                using (SQLiteConnection connection = new SQLiteConnectionProvider(pathToDatabase).CreateConnection())
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    command.CommandText = creationScript;
                    command.ExecuteNonQuery();
                }
            }
        }

        public string PathToDatabase { get; private set; }

        public LockableDatabase LockableDatabase { get; private set; }
    }
}
