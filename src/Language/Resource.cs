namespace Language
{
    /// <summary>
    /// Texts of the storage layer.
    /// </summary>
    public static class Resource
    {
        /// <summary>
        /// {0}: backup id on the server; {1}: details.
        /// </summary>
        public const string SQL_TaskNotFound = "No database backup task has the backup id {0} on the server.{1}";
    }
}
