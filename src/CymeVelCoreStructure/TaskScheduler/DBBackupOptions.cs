using System;

namespace CymeVelCoreStructure.TaskScheduler
{
    /// <summary>
    /// Options of one database backup run; the default is a smart backup that falls back to a full backup.
    /// </summary>
    [Serializable]
    public class DBBackupOptions
    {
        /// <summary>
        /// Kind of backup asked for.
        /// </summary>
        public enum DBBackupType
        {
            SMART_BACKUP,
            DIFFERENTIAL,
            FULL,
            LOG,
            DEPRECATED_BACKUP_ONLY_UPLOAD
        }

        /// <summary>
        /// What to do when a differential backup is no longer possible.
        /// </summary>
        public enum DBBackupDifferentialBackupNotPossibleAction
        {
            FORCE_FULL_BACKUP,
            TERMINATE
        }

        /// <summary>
        /// Kind of backup asked for.
        /// </summary>
        public DBBackupType Type { get; set; }

        /// <summary>
        /// What to do when a differential backup is no longer possible.
        /// </summary>
        public DBBackupDifferentialBackupNotPossibleAction DifferentialBackupNotPossibleAction { get; set; }
    }
}
