using System;
using CymeVel.DatabaseCommon.Schedule;

namespace CymeVel.SQLServerDatabaseBackup.BackupConfiguration
{
    /// <summary>
    /// Schedule of database backups: a schedule with a minimum interval between two backups.
    /// </summary>
    [Serializable]
    public class DBBackupScheduleData : ScheduleData
    {
        /// <summary>
        /// Identifier meaning "no schedule".
        /// </summary>
        public const long DefaultId = -1;

        public DBBackupScheduleData(long profileId)
            : base(profileId)
        {
        }

        /// <summary>
        /// Minimum time between the start of two backups.
        /// </summary>
        public TimeSpan MinimumIntervalBetweenBackups { get; set; }

        /// <summary>
        /// Converts a stored interval (seconds) to a time span.
        /// </summary>
        public static TimeSpan Int64ToInterval(long seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }
    }
}
