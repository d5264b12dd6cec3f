using System.Collections.Generic;

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// Lists SQL servers and their databases.
    /// </summary>
    public interface ISQLServerInfo
    {
        ICollection<string> GetServers();

        ICollection<DatabaseEntry> GetDatabases(string serverName, string userName, string password);

        ICollection<DatabaseEntry> GetDatabases(string serverName);
    }
}
