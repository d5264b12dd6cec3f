namespace CymeVelCoreStructure.TaskScheduler
{
    /// <summary>
    /// Gives the schedules of the synchronization database.
    /// </summary>
    public interface IScheduler
    {
        /// <summary>
        /// Returns the schedule of an id.
        /// </summary>
        ScheduleDescriptor GetSchedule(long scheduleId);
    }
}
