namespace CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement
{
    /// <summary>
    /// A filter of names stored in the synchronization database.
    /// </summary>
    public interface IFileFilter
    {
        long Id { get; }

        /// <summary>
        /// Returns true if the filter lets the name through.
        /// </summary>
        bool Allow(string name);
    }
}
