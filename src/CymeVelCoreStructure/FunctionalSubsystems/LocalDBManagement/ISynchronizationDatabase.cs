namespace CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement
{
    /// <summary>
    /// The synchronization database: schedules and filters of the profile.
    /// </summary>
    public interface ISynchronizationDatabase
    {
        /// <summary>
        /// Returns the name of the schedule with the identifier.
        /// </summary>
        string GetScheduleName(long scheduleId);

        IFileFilter GetDefaultFilter();
    }
}
