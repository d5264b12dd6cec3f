using System;
using System.Data.SQLite;

namespace DatabaseCommonTools
{
    /// <summary>
    /// Base of database helpers: runs actions on a connection of their own, with or without a transaction.
    /// </summary>
    public abstract class SQLiteActionPerformerHelper : IDisposable
    {
        private readonly ISQLiteConnectionProvider _connectionProvider;

        protected SQLiteActionPerformerHelper(ISQLiteConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }

        /// <summary>
        /// Runs the action in a transaction, committed if the action returns.
        /// </summary>
        protected T PerformTrasactionDatabaseAction<T>(Func<SQLiteConnection, SQLiteTransaction, T> action)
        {
            using (SQLiteConnection connection = _connectionProvider.CreateConnection())
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                T result = action(connection, transaction);
                transaction.Commit();
                return result;
            }
        }

        protected T PerformSimpleDatabaseAction<T>(Func<SQLiteConnection, T> action)
        {
            using (SQLiteConnection connection = _connectionProvider.CreateConnection())
            {
                return action(connection);
            }
        }

        protected void PerfromSimpleVoidDatabaseAction(SimpleDatabaseAction action)
        {
            using (SQLiteConnection connection = _connectionProvider.CreateConnection())
            {
                action(connection);
            }
        }

        /// <summary>
        /// Nothing is held between actions.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
