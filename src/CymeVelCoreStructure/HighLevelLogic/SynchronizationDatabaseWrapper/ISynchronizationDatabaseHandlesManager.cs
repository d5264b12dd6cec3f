namespace CymeVelCoreStructure.HighLevelLogic.SynchronizationDatabaseWrapper
{
    /// <summary>
    /// Manages the handles of the synchronization database.
    /// </summary>
    public interface ISynchronizationDatabaseHandlesManager
    {
    }
}
