namespace CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement
{
    /// <summary>
    /// A write lock of a local database, held until released.
    /// </summary>
    public interface IDatabaseLock
    {
        void Release();
    }
}
