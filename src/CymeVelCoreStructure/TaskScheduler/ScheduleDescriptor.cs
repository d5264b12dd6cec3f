namespace CymeVelCoreStructure.TaskScheduler
{
    /// <summary>
    /// A schedule of the scheduler: its local id and the name the storage server knows it by.
    /// </summary>
    public sealed class ScheduleDescriptor
    {
        public ScheduleDescriptor(long id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Local id of the schedule.
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// Name of the schedule.
        /// </summary>
        public string Name { get; private set; }
    }
}
