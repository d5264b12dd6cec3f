using System;
using CymeVel.DatabaseCommon.Schedule;

namespace CymeVel.SQLServerDatabaseBackup.BackupConfiguration
{
    /// <summary>
    /// Represents specific database backup schedule checker which can check additional
    /// conditions for the backup - whether it is permitted to backup the schedule now
    /// or it was already was synchronized since the last synchronization.
    /// </summary>
    public class DatabaseBackupSchedule : Schedule
    {
        private DBBackupScheduleData _scheduleData;

        /// <summary>
        /// Constructs instance of the class with schedule data to check.
        /// </summary>
        public DatabaseBackupSchedule(DBBackupScheduleData data)
            : base(data)
        {
            _scheduleData = data;
        }

        /// <summary>
        /// Checks whether the schedule can be synchronized ot not.
        /// </summary>
        /// <param name="time">the time to check at.</param>
        /// <returns>true if the schedule-time is now or before now, false otherwise.</returns>
        /// <exception cref="InvalidOperationException">if schedule time can be found in two time schedules.
        /// So it is not possible to check the schedule and come to the comprehensive answer.</exception>
        public virtual bool CanSynchronize(DateTime time, DateTime? lastBackupFinishTime, DateTime? lastBackupStartTime)
        {
            // The base schedule check must pass as well; the interval test below only adds a
            // further condition on top of it.
            bool backupPrimaryTimeElapsed = CanSynchronize(time);

            bool backupIntervalElapsed = false;
            DateTime? lastBackupTime = null;
            // With both times known the earlier one counts. For example, start 10:00, finish 10:40
            // and a one-hour minimum interval allow the next backup only after 11:00.
            if (lastBackupStartTime != null && lastBackupFinishTime != null)
            {
                // Gets the earlier of both times.
                lastBackupTime = lastBackupStartTime < lastBackupFinishTime ? lastBackupStartTime : lastBackupFinishTime;
            } 
            else if (lastBackupFinishTime != null)
            {
                lastBackupTime = lastBackupFinishTime;
            }
            else
            {
                // This may still leave null when neither time is known.
                lastBackupTime = lastBackupStartTime;
            }

            // Performs the check whether we should backup the schedule again or not.
            if (lastBackupTime != null)
            {
                // A recorded time later than the check time never holds the backup back.
                if (lastBackupTime > time)
                {
                    backupIntervalElapsed = true;
                }
                else
                {
                    // The comparison is strict, so at exactly the end of the interval the backup
                    // is not yet allowed.
                    backupIntervalElapsed = lastBackupTime.Value.Add(_scheduleData.MinimumIntervalBetweenBackups) < time;                                           
                }
            }
            // The situation when the backup time was not set means that the backup task has been
            // created right now - there were no backup yet. So we must backup the database right now.
            else
            {
                backupIntervalElapsed = true;
            }

            return backupPrimaryTimeElapsed && backupIntervalElapsed;
        }
    }
}
