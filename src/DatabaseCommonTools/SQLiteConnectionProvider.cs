using System.Data.SQLite;

namespace DatabaseCommonTools
{
    /// <summary>
    /// Gives connections to the SQLite database file at a path.
    /// </summary>
    public class SQLiteConnectionProvider : ISQLiteConnectionProvider
    {
        private readonly string _connectionString;

        public SQLiteConnectionProvider(string pathToDatabase)
        {
            _connectionString = new SQLiteConnectionStringBuilder { DataSource = pathToDatabase }.ToString();
        }

        public SQLiteConnection CreateConnection()
        {
            SQLiteConnection connection = new SQLiteConnection(_connectionString);
            try
            {
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }
    }
}
