namespace CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement
{
    /// <summary>
    /// A write lock of a local database.
    /// </summary>
    public interface IDatabaseLock
    {
    }
}
