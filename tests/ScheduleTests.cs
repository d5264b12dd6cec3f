using System;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Whether a database backup schedule allows a backup now.
    /// </summary>
    public class ScheduleTests
    {
        private static readonly DateTime ScheduleTime = new DateTime(2024, 1, 1, 2, 0, 0);

        private static bool CanSynchronize(DateTime time, DateTime? lastFinish, DateTime? lastStart)
        {
            DBBackupScheduleData data = new DBBackupScheduleData(1) { StartTime = ScheduleTime, MinimumIntervalBetweenBackups = TimeSpan.FromHours(1) };
            return new DatabaseBackupSchedule(data).CanSynchronize(time, lastFinish, lastStart);
        }

        [Fact]
        public void NewTaskWaitsForTheScheduleTime()
        {
            Assert.False(CanSynchronize(ScheduleTime.AddMinutes(-1), null, null));
            Assert.True(CanSynchronize(ScheduleTime.AddMinutes(1), null, null));
        }

        /// <summary>
        /// The interval counts from the earlier of the last backup's start and finish.
        /// </summary>
        [Theory]
        [InlineData(30, null, false)]
        [InlineData(90, null, true)]
        [InlineData(30, 90, true)]
        public void NextBackupWaitsForTheMinimumInterval(int finishedMinutesAgo, int? startedMinutesAgo, bool expected)
        {
            DateTime now = ScheduleTime.AddHours(5);
            DateTime? start = startedMinutesAgo == null ? (DateTime?)null : now.AddMinutes(-startedMinutesAgo.Value);
            Assert.Equal(expected, CanSynchronize(now, now.AddMinutes(-finishedMinutesAgo), start));
        }
    }
}
