using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;

namespace DatabaseCommonTools
{
    /// <summary>
    /// Upgrades a database: runs, in order, the modules of the versions above the file's version
    /// (PRAGMA user_version) up to the most current one, and records each version reached.
    /// </summary>
    public class SQLiteScriptDatabaseCreator
    {
        private readonly ISQLiteConnectionProvider _connectionProvider;
        private readonly LocalDatabaseCreationHandle _creationHandle;
        private readonly List<KeyValuePair<int, Action<SQLiteConnection>>> _modules = new List<KeyValuePair<int, Action<SQLiteConnection>>>();

        public SQLiteScriptDatabaseCreator(ISQLiteConnectionProvider connectionProvider, LocalDatabaseCreationHandle creationHandle)
        {
            _connectionProvider = connectionProvider;
            _creationHandle = creationHandle;
        }

        public int MostCurrentDatabaseVersion { get; set; }

        /// <summary>
        /// Adds an SQL script that upgrades the database to the version.
        /// </summary>
        public void AddRawUpgradingModule(int version, string script)
        {
            _modules.Add(new KeyValuePair<int, Action<SQLiteConnection>>(version, connection => Execute(connection, script)));
        }

        /// <summary>
        /// Adds a module that upgrades the database to the version.
        /// </summary>
        public void AddRawUpgradingModule(int version, IDatabaseUpgradeModule module)
        {
            _modules.Add(new KeyValuePair<int, Action<SQLiteConnection>>(version, module.RunUpgrade));
        }

        /// <summary>
        /// Upgrades the database under its write lock.
        /// </summary>
        public void PrepareDatabase()
        {
            _creationHandle.LockableDatabase.PerformDBWriteOperation(null, () =>
            {
                using (SQLiteConnection connection = _connectionProvider.CreateConnection())
                {
                    int version;
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "PRAGMA user_version;";
                        version = Convert.ToInt32(command.ExecuteScalar());
                    }
                    foreach (var modules in _modules.Where(m => m.Key > version && m.Key <= MostCurrentDatabaseVersion).GroupBy(m => m.Key).OrderBy(g => g.Key))
                    {
                        using (SQLiteTransaction transaction = connection.BeginTransaction())
                        {
                            foreach (var module in modules)
                            {
                                module.Value(connection);
                            }
                            Execute(connection, "PRAGMA user_version = " + modules.Key + ";");
                            transaction.Commit();
                        }
                    }
                }
            });
        }

        private static void Execute(SQLiteConnection connection, string script)
        {
            using (SQLiteCommand command = connection.CreateCommand())
            {
                command.CommandText = script;
                command.ExecuteNonQuery();
            }
        }
    }
}
