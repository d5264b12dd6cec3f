using System.Data.SQLite;

namespace DatabaseCommonTools
{
    /// <summary>
    /// An action on an open connection.
    /// </summary>
    public delegate void SimpleDatabaseAction(SQLiteConnection connection);
}
