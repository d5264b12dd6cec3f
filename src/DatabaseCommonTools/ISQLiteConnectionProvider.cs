using System.Data.SQLite;

namespace DatabaseCommonTools
{
    /// <summary>
    /// Gives connections to one SQLite database.
    /// </summary>
    public interface ISQLiteConnectionProvider
    {
        /// <summary>
        /// Creates an open connection; the caller disposes it.
        /// </summary>
        SQLiteConnection CreateConnection();
    }
}
