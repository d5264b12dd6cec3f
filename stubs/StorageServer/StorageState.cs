// Part of the storage server stand-in (see StorageServer.cs): what it keeps.
using System.Collections.Generic;

namespace CymeVel.StorageServerStandIn
{
    /// <summary>
    /// What the storage server stand-in keeps, saved as state.json in its folder.
    /// </summary>
    public sealed class StorageState
    {
        public long NextId { get; set; } = 2;

        /// <summary>
        /// Id of each folder and file by remote path; the root is "/".
        /// </summary>
        public Dictionary<string, long> Elements { get; set; } = new Dictionary<string, long> { { "/", 1 } };

        public List<BackupRecord> Records { get; set; } = new List<BackupRecord>();

        public List<string> Schedules { get; set; } = new List<string>();
    }

    /// <summary>
    /// A database backup record and the remote paths of its backup files, oldest first.
    /// </summary>
    public sealed class BackupRecord
    {
        public long Id { get; set; }

        public string Server { get; set; }

        public string Database { get; set; }

        /// <summary>
        /// Number of newest backup files kept; 0 keeps all.
        /// </summary>
        public uint Kept { get; set; }

        public string Schedule { get; set; }

        public List<string> Files { get; set; } = new List<string>();
    }
}
