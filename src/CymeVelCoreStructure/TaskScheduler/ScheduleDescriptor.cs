namespace CymeVelCoreStructure.TaskScheduler
{
    /// <summary>
    /// A schedule of the scheduler: the name the storage server knows it by.
    /// </summary>
    public sealed class ScheduleDescriptor
    {
        public ScheduleDescriptor(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Name of the schedule.
        /// </summary>
        public string Name { get; private set; }
    }
}
