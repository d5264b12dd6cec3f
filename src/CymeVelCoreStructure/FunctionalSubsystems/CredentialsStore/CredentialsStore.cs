using System;
using System.Data.SQLite;
using System.IO;
using DatabaseCommonTools;

namespace CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore
{
    /// <summary>
    /// Credentials kept, as plain text, in a table of an SQLite database of the profile that only its owner may read.
    /// </summary>
    public class CredentialsStore : ICredentialsStore
    {
        private readonly SQLiteConnectionProvider _connectionProvider;

        /// <summary>
        /// Opens the store in the database at the path, creating its table if missing, and lets only its owner read and write the file.
        /// </summary>
        public CredentialsStore(string path)
        {
            _connectionProvider = new SQLiteConnectionProvider(path);
            Run("CREATE TABLE IF NOT EXISTS credentials (id INTEGER PRIMARY KEY AUTOINCREMENT, login TEXT, password TEXT);", c => c.ExecuteNonQuery());
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }
        }

        public IStoredCredentials TryFindCredentials(int id)
        {
            return Run("SELECT login, password FROM credentials WHERE id = @p0;", command =>
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    return reader.Read() ? new OrdinaryCredentials(reader.GetString(0), reader.GetString(1)) : null;
                }
            }, id);
        }

        public int SaveCredential(IStoredCredentials credentials)
        {
            OrdinaryCredentials ordinary = (OrdinaryCredentials)credentials;
            return Convert.ToInt32(Run("INSERT INTO credentials (login, password) VALUES (@p0, @p1); SELECT last_insert_rowid();",
                c => c.ExecuteScalar(), ordinary.User, ordinary.Password));
        }

        public void DeleteCredentials(int id)
        {
            Run("DELETE FROM credentials WHERE id = @p0;", c => c.ExecuteNonQuery(), id);
        }

        private T Run<T>(string sql, Func<SQLiteCommand, T> action, params object[] values)
        {
            using (SQLiteConnection connection = _connectionProvider.CreateConnection())
            using (SQLiteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return action(command);
            }
        }
    }
}
