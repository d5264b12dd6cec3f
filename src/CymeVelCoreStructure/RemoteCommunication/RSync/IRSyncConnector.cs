namespace CymeVelCoreStructure.RemoteCommunication.RSync
{
    /// <summary>
    /// Opens sessions with the storage server.
    /// </summary>
    public interface IRSyncConnector
    {
        /// <summary>
        /// Opens a session for one action.
        /// </summary>
        IActionSession CreateSingleActionSession();
    }
}
