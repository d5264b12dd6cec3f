using System;

namespace CymeVel.DatabaseCommon.Schedule
{
    /// <summary>
    /// Checks whether a schedule allows synchronization at a given time.
    /// </summary>
    public class Schedule
    {
        private readonly ScheduleData _data;

        public Schedule(ScheduleData data)
        {
            _data = data;
        }

        /// <summary>
        /// Returns true if the schedule time is the given time or before it.
        /// </summary>
        public bool CanSynchronize(DateTime time)
        {
            return _data.StartTime <= time;
        }
    }
}
