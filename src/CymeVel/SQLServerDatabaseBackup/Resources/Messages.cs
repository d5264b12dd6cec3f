namespace CymeVel.SQLServerDatabaseBackup.Resources
{
    /// <summary>
    /// Texts of the SQL Server backup feature.
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// {0}: server; {1}: database.
        /// </summary>
        public const string DatabaseOperationInProgress = "Another operation on database '{1}' of server '{0}' is in progress; the task was not added.";
    }
}
