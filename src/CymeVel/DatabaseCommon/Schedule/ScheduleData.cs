using System;

namespace CymeVel.DatabaseCommon.Schedule
{
    /// <summary>
    /// Data of a schedule stored in the schedules table.
    /// </summary>
    [Serializable]
    public class ScheduleData
    {
        public ScheduleData(long profileId)
        {
            ProfileId = profileId;
        }

        /// <summary>
        /// Identifier of the schedule.
        /// </summary>
        public long ProfileId { get; set; }

        /// <summary>
        /// Name of the schedule, as the storage server knows it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Time from which the schedule allows synchronization.
        /// </summary>
        public DateTime StartTime { get; set; }
    }
}
