namespace CymeVel.SQLServerDatabaseBackup
{
    /// <summary>
    /// The start of the back end.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
