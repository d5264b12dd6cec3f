using System.Data.SQLite;

namespace DatabaseCommonTools
{
    /// <summary>
    /// Code that upgrades a database to a version.
    /// </summary>
    public interface IDatabaseUpgradeModule
    {
        void RunUpgrade(SQLiteConnection connection);
    }
}
