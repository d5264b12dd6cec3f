namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// A database of a SQL server.
    /// </summary>
    public class DatabaseEntry
    {
        public DatabaseEntry(string databaseName)
        {
            DatabaseName = databaseName;
        }

        public string DatabaseName { get; private set; }
    }
}
