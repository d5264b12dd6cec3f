namespace CymeVelCoreStructure.TaskScheduler
{
    /// <summary>
    /// Keeps schedules on the storage server.
    /// </summary>
    public interface ISchedulesStore
    {
        /// <summary>
        /// Sends a schedule to the storage server.
        /// </summary>
        void Persist(ScheduleDescriptor schedule);
    }
}
